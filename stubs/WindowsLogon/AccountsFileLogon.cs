// Stand-in for the Windows sign-in check (IIS Windows authentication, domain logon), which does not
// exist under Mono: a domain, user and password are checked against the accounts file that the
// appSetting "AccountsFile" names (relative to the site root). Each line is
// DOMAIN\user:<SHA-256 of the password, hex>[:GROUP1,GROUP2], the optional third field being the
// account's Windows groups; domain and user compare case-insensitively.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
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
            string[] account = Find(domain, username);
            if (account == null)
                return false;
            string hash;
            using (var sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "");
            return string.Equals(account[1], hash, StringComparison.OrdinalIgnoreCase);
        }

        public List<string> GetGroups(string domain, string username)
        {
            string[] account = Find(domain, username);
            return account == null || account.Length < 3 ? new List<string>()
                : account[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(g => g.Trim()).ToList();
        }

        /// <summary>The account's line split at ':' (name, hash, groups), or null.</summary>
        private static string[] Find(string domain, string username)
        {
            string file = ConfigurationManager.AppSettings["AccountsFile"];
            if (string.IsNullOrEmpty(file))
                return null;
            string path = Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(path))
                return null;

            string account = domain + "\\" + username;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Trim().Split(':');
                if (fields.Length >= 2 && string.Equals(fields[0], account, StringComparison.OrdinalIgnoreCase))
                    return fields;
            }
            return null;
        }
    }
}
