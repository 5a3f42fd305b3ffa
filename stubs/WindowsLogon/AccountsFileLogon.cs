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

        public List<string> GetAccounts()
        {
            return Lines().Select(fields => fields[0]).Where(name => name.Contains("\\")).ToList();
        }

        /// <summary>The account's line split at ':' (name, hash, groups), or null.</summary>
        private static string[] Find(string domain, string username)
        {
            string account = domain + "\\" + username;
            return Lines().FirstOrDefault(fields => string.Equals(fields[0], account, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The accounts file's lines with at least a name and a hash, split at ':'.</summary>
        private static IEnumerable<string[]> Lines()
        {
            string file = ConfigurationManager.AppSettings["AccountsFile"];
            if (string.IsNullOrEmpty(file))
                return new string[0][];
            string path = Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(path))
                return new string[0][];
            return File.ReadAllLines(path).Select(line => line.Trim().Split(':')).Where(fields => fields.Length >= 2).ToList();
        }
    }
}
