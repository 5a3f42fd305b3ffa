using GARTATRO.Models;

namespace GARTATRO.WS
{
    /// <summary>The half of HelpdeskActions that reads the directory of Windows users.</summary>
    public partial class HelpdeskActions
    {
        /// <summary>
        /// Reads the accounts of the sign-in check's directory (its domains and users) into
        /// tblADusers, where adding help desk users from the domain finds them; accounts already
        /// there stay as they are.
        /// </summary>
        public static void SetADDomains()
        {
            if (WebUser.CredentialCheck == null)
            {
                return;
            }
            foreach (string account in WebUser.CredentialCheck.GetAccounts())
            {
                string domain = account.Substring(0, account.IndexOf('\\'));
                string username = account.Substring(account.IndexOf('\\') + 1);
                if (DB.ExecuteDataset("SELECT Username FROM tblADusers WHERE Username = @username AND Userdomain = @userdomain",
                    DB.NewDBParameter("@username", username), DB.NewDBParameter("@userdomain", domain)).Rows.Count == 0)
                {
                    DB.ExecuteNonQuery("INSERT INTO tblADusers (Username, Userdomain, Displayname) VALUES (@username, @userdomain, @displayname)",
                        DB.NewDBParameter("@username", username), DB.NewDBParameter("@userdomain", domain), DB.NewDBParameter("@displayname", username));
                }
            }
        }
    }
}
