using System;
using System.Net;
using System.Security;
using Ralvorix.Service.Utilities.Strings;

namespace Ralvorix.PowerShell
{
    /// <summary>
    /// A user name and a password kept as a SecureString for a PowerShell logon; disposing clears
    /// the password.
    /// </summary>
    public class SecureCredentials : IDisposable
    {
        public SecureCredentials(SecureString username, SecureString password)
            : this(new NetworkCredential(string.Empty, username).Password, password)
        {
        }

        public SecureCredentials(string username, string password)
            : this(username, password.StringToSecureString())
        {
        }

        private SecureCredentials(string username, SecureString password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }

        public SecureString Password { get; }

        public void Dispose()
        {
            Password.Dispose();
        }
    }
}
