using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO
{
    /// <summary>Checks the Windows accounts that users type in (package share credentials).</summary>
    public static class UserValidator
    {
        /// <summary>
        /// Checks "DOMAIN\user" (or a bare user name) and its password with the site's Windows sign-in
        /// check; message tells why it failed.
        /// </summary>
        public static CredentialStatus ValidateCredentials(string username, string password, out string message)
        {
            string name = username ?? "";
            int slash = name.IndexOf('\\');
            string domain = slash < 0 ? "" : name.Substring(0, slash);
            if (WebUser.CredentialCheck == null || !WebUser.CredentialCheck.IsValid(domain, name.Substring(slash + 1), password))
            {
                message = WebUser.BadCredentials;
                return CredentialStatus.LoginFailure;
            }

            message = "";
            return CredentialStatus.Valid;
        }
    }
}
