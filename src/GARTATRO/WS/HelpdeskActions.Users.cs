using System.Collections.Generic;
using System.Data;
using GARTATRO.Models;

namespace GARTATRO.WS
{
    /// <summary>The part of HelpdeskActions that the web users' and help desk users' pages use.</summary>
    public partial class HelpdeskActions
    {
        /// <summary>
        /// Reads the accounts of the sign-in check's directory (its domains and users) into
        /// tblADusers, where adding help desk users from the domain finds them; accounts already
        /// there stay as they are. The built-in admin (..\Unauthenticated) is no directory account.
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
                if (domain == ".." && username == "Unauthenticated")
                {
                    continue;
                }
                if (DB.ExecuteDataset("SELECT Username FROM tblADusers WHERE Username = @username AND Userdomain = @userdomain",
                    DB.NewDBParameter("@username", username), DB.NewDBParameter("@userdomain", domain)).Rows.Count == 0)
                {
                    DB.ExecuteNonQuery("INSERT INTO tblADusers (Name, Username, Userdomain, Displayname) VALUES (@username, @username, @userdomain, @username)",
                        DB.NewDBParameter("@username", username), DB.NewDBParameter("@userdomain", domain));
                }
            }
        }

        /// <summary>
        /// Adds to fieldlist the custom fields that the ticket overview shows (showinoverview), of
        /// the given ticket type or, with 0, of every type; fields already listed stay once.
        /// </summary>
        public static void ReviewShownFields(ref List<string> fieldlist, int tickettypeid)
        {
            using (DataTable rows = tickettypeid == 0
                ? DB.ExecuteDataset("SELECT fieldid FROM htblcustomfields WHERE showinoverview = 1 ORDER BY fieldid")
                : DB.ExecuteDataset("SELECT htblcustomfields.fieldid FROM htblcustomfields INNER JOIN htbltickettypecustomfield ON htbltickettypecustomfield.fieldid = htblcustomfields.fieldid WHERE htblcustomfields.showinoverview = 1 AND htbltickettypecustomfield.tickettypeid = @tickettypeid ORDER BY htbltickettypecustomfield.orderindex",
                    DB.NewDBParameter("@tickettypeid", tickettypeid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    string field = row["fieldid"].ToString();
                    if (!fieldlist.Contains(field))
                    {
                        fieldlist.Add(field);
                    }
                }
            }
        }
    }
}
