/*
 * Stores scanning credentials and the links that assign them to scan targets. Ordinary targets
 * keep their links in tsysCredentialMapping as a MappingType, a TargetId held as text, and an
 * OrderNr. Office 365 targets keep theirs in their own table, and GetMappings merges both into one
 * list. Deleting a credential here touches only tsysCredentials; its links are removed by
 * RemoveMappingsOfCredential.
 */
using System;
using System.Data;
using GARTATRO.Enums;

namespace GARTATRO.DAL
{
    /// <summary>The scanning credentials (tsysCredentials) and their mappings to targets (tsysCredentialMapping; Office 365 targets keep theirs in tsysO365ScanningTargetCredential).</summary>
    public class CredentialRepository
    {
        /// <summary>
        /// Null keyHash and applicationId are stored as NULL; the id of the new row is handed back
        /// through ExecuteInsert's out parameter.
        /// </summary>
        public int AddCredential(string name, string username, string password, bool blank, CredentialType type, bool isGlobal, int? keyHash, string applicationId)
        {
            int credId;
            DB.ExecuteInsert(@"INSERT INTO tsysCredentials (Credname, Username, Password, Blank, CredType, IsGlobal, KeyHash, ApplicationId)
                VALUES (@name, @username, @password, @blank, @type, @global, @hash, @applicationid)", out credId,
                DB.NewDBParameter("@name", name), DB.NewDBParameter("@username", username), DB.NewDBParameter("@password", password),
                DB.NewDBParameter("@blank", blank), DB.NewDBParameter("@type", (int)type), DB.NewDBParameter("@global", isGlobal),
                DB.NewDBParameter("@hash", keyHash.HasValue ? (object)keyHash.Value : DBNull.Value),
                DB.NewDBParameter("@applicationid", (object)applicationId ?? DBNull.Value));
            return credId;
        }

        public void DeleteCredential(int credId)
        {
            // Removes the credential row only; its mappings are left to
            // RemoveMappingsOfCredential.
            DB.ExecuteNonQuery("DELETE FROM tsysCredentials WHERE CredID = @credid", DB.NewDBParameter("@credid", credId));
        }

        /// <summary>Every mapping row with its credential's name: MappingType, TargetId, CredID, OrderNr, Credname, Username.</summary>
        public DataTable GetMappings()
        {
            // The Office 365 rows get the Office365 mapping type as a constant, and their target
            // id is cast to NVARCHAR(20) to match the text TargetId of the first half. ORDER BY 1,
            // 2, 4 sorts by type, target and OrderNr. TargetId sorts as text, so target "10" comes
            // before "9".
            return DB.ExecuteDataset(@"SELECT m.MappingType, m.TargetId, m.CredID, m.OrderNr, c.Credname, c.Username FROM tsysCredentialMapping m
                INNER JOIN tsysCredentials c ON c.CredID = m.CredID
                UNION ALL SELECT @o365, CAST(o.ScanningTargetId AS NVARCHAR(20)), o.CredId, o.OrderNr, c.Credname, c.Username FROM tsysO365ScanningTargetCredential o
                INNER JOIN tsysCredentials c ON c.CredID = o.CredId
                ORDER BY 1, 2, 4", DB.NewDBParameter("@o365", (int)CredentialMappingType.Office365));
        }

        public void AddMapping(CredentialMappingType type, string targetId, int credId, int order)
        {
            // The enum is stored as its int value; the statement does not check whether the same
            // target and credential are already mapped.
            DB.ExecuteNonQuery("INSERT INTO tsysCredentialMapping (MappingType, TargetId, CredID, OrderNr) VALUES (@type, @targetid, @credid, @order)",
                DB.NewDBParameter("@type", (int)type), DB.NewDBParameter("@targetid", targetId), DB.NewDBParameter("@credid", credId), DB.NewDBParameter("@order", order));
        }

        public void RemoveMapping(CredentialMappingType type, string targetId)
        {
            // Removes every credential mapped to the target, whatever its order, and never touches
            // Office 365 links.
            DB.ExecuteNonQuery("DELETE FROM tsysCredentialMapping WHERE MappingType = @type AND TargetId = @targetid",
                DB.NewDBParameter("@type", (int)type), DB.NewDBParameter("@targetid", targetId));
        }

        public void RemoveMappingsOfCredential(int credId)
        {
            // Clears both link tables so the credential is left unmapped everywhere.
            DB.ExecuteNonQuery("DELETE FROM tsysCredentialMapping WHERE CredID = @credid", DB.NewDBParameter("@credid", credId));
            DB.ExecuteNonQuery("DELETE FROM tsysO365ScanningTargetCredential WHERE CredId = @credid", DB.NewDBParameter("@credid", credId));
        }

        /// <summary>Removes the mappings of the IP ranges and cloud targets of the scanning server.</summary>
        public void RemoveScanserverMappings(string servername)
        {
            // Each scan target id is cast to NVARCHAR(20) to compare with the text TargetId, and
            // the four target kinds are matched by their own mapping type. Office 365 links are
            // not part of this statement.
            DB.ExecuteNonQuery(@"DELETE FROM tsysCredentialMapping WHERE
                (MappingType = @iprange AND TargetId IN (SELECT CAST(IprangeID AS NVARCHAR(20)) FROM tsysIPScanRanges WHERE Servername = @servername))
                OR (MappingType = @aws AND TargetId IN (SELECT CAST(ScanningRegionId AS NVARCHAR(20)) FROM tsysAWSScanningRegion WHERE Servername = @servername))
                OR (MappingType = @azure AND TargetId IN (SELECT CAST(ScanningTargetId AS NVARCHAR(20)) FROM tsysAzureScanningTarget WHERE Servername = @servername))
                OR (MappingType = @intune AND TargetId IN (SELECT CAST(Id AS NVARCHAR(20)) FROM tsysIntuneScanningTarget WHERE Servername = @servername))",
                DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@iprange", (int)CredentialMappingType.IPRange),
                DB.NewDBParameter("@aws", (int)CredentialMappingType.Aws), DB.NewDBParameter("@azure", (int)CredentialMappingType.Azure),
                DB.NewDBParameter("@intune", (int)CredentialMappingType.Intune));
        }
    }
}
