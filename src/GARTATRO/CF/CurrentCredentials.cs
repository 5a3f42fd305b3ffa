using System;
using System.Data;
using System.Linq;
using System.Web;
using GARTATRO.Enums;

namespace GARTATRO.CF
{
    /// <summary>The stored scanning credentials (Scanning/Credentials/CurrentCredentials.aspx).</summary>
    public static class CurrentCredentials
    {
        /// <summary>
        /// Fills the credentials and the global credentials, how many credentials there are, and whether any
        /// password was encoded with another key than the site's (it cannot be read back).
        /// </summary>
        public static void Load(object sender, EventArgs e, ref DataTable credentials, ref DataTable globalcredentials, ref bool hasherror, ref int amount)
        {
            User.Current().CheckRoleRedirect(Permission.Sysadmin);
            const string query = @"SELECT c.CredID, c.Credname, c.Username, c.CredType, c.KeyHash,
                (SELECT COUNT(*) FROM tsysCredentialMapping m WHERE m.CredID = c.CredID) + (SELECT COUNT(*) FROM tsysO365ScanningTargetCredential o WHERE o.CredId = c.CredID) AS Mappings
                FROM tsysCredentials c WHERE c.IsGlobal = @global ORDER BY c.Credname";
            credentials = DB.ExecuteDataset(query, DB.NewDBParameter("@global", false));
            globalcredentials = DB.ExecuteDataset(query, DB.NewDBParameter("@global", true));
            string hash = ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash.ToString();
            hasherror = credentials.Rows.Cast<DataRow>().Concat(globalcredentials.Rows.Cast<DataRow>())
                .Any(r => r["KeyHash"] != DBNull.Value && r["KeyHash"].ToString() != hash);
            amount = credentials.Rows.Count + globalcredentials.Rows.Count;
        }
    }
}
