// Stand-in for the Windows sign-in check (IIS Windows authentication, domain logon), which does not
// exist under Mono: a domain, user and password are checked against the accounts file that the
// appSetting "AccountsFile" names (relative to the site root). Each line is
// DOMAIN\user:<SHA-256 of the password, hex>; domain and user compare case-insensitively.
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Hosting;
using GARTATRO.Models;

namespace WindowsLogon
{
    public class AccountsFileLogon : IWindowsCredentialCheck
    {
        public bool IsValid(string domain, string username, string password)
        {
            string file = ConfigurationManager.AppSettings["AccountsFile"];
            if (string.IsNullOrEmpty(file))
                return false;
            string path = Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(path))
                return false;

            string hash;
            using (var sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "");
            string account = domain + "\\" + username + ":";
            foreach (string line in File.ReadAllLines(path))
            {
                string l = line.Trim();
                if (l.StartsWith(account, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(l.Substring(account.Length), hash, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
