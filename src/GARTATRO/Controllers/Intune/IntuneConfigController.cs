/*
 * Reads and writes the Intune scanning targets of scanning servers. Each target is tied to one row
 * in the shared scan schedule table, and to credentials through the credential mapping table under
 * the Intune mapping type. Adding a target inserts its schedule first and stores the new
 * ScheduleId on the target row. Updates and deletes pass the target table, its Id column and the
 * target id to ScanScheduleRepository. Enabled and ScanNow are set by target id or for every
 * target of one server, and a further lookup maps asset ids to Intune container ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARTATRO.DAL;
using GARTATRO.Enums;
using System.Linq;
using GARTATRO.Models.Intune;

namespace GARTATRO.Controllers.Intune
{
    /// <summary>The Intune scanning targets of the scanning servers, their schedules and credentials.</summary>
    public class IntuneConfigController
    {
        /// <summary>The targets of every server.</summary>
        public List<IntuneScanningTarget> GetAllScanningTargets()
        {
            // Maps each row to an IntuneScanningTarget through Utils.DataTableToList, sorted by
            // server name.
            return Utils.DataTableToList<IntuneScanningTarget>(DB.ExecuteDataset("SELECT * FROM tsysIntuneScanningTarget ORDER BY Servername"));
        }

        public List<IntuneScanningTarget> GetAllScanningTargets(string servername)
        {
            return Utils.DataTableToList<IntuneScanningTarget>(DB.ExecuteDataset(
                "SELECT * FROM tsysIntuneScanningTarget WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>The schedule row of a target; throws when there is none.</summary>
        public DataRow GetScheduleForScanningTarget(int scanningTargetId)
        {
            return DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysIntuneScanningTarget
                ON tsysIntuneScanningTarget.ScheduleId = tsysScanSchedule.ScheduleId WHERE tsysIntuneScanningTarget.Id = @scanningtargetid",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId)).Rows[0];
        }

        /// <summary>The target's row joined with its schedule; throws when there is none.</summary>
        public DataRow GetScanningTargetWithSchedule(int scanningTargetId, string servername)
        {
            // Both the id and the server name must match, so a target asked for under the wrong
            // server throws like a missing one.
            return DB.ExecuteDataset(@"SELECT tsysIntuneScanningTarget.*, tsysScanSchedule.* FROM tsysIntuneScanningTarget
                INNER JOIN tsysScanSchedule ON tsysScanSchedule.ScheduleId = tsysIntuneScanningTarget.ScheduleId
                WHERE tsysIntuneScanningTarget.Id = @scanningtargetid AND Servername = @servername",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId), DB.NewDBParameter("@servername", servername)).Rows[0];
        }

        /// <summary>Adds the target with its schedule; returns the new Id.</summary>
        public int AddScanningTarget(IntuneScanningTarget target)
        {
            // The schedule is inserted first because the target row stores its ScheduleId.
            int scheduleId = ScanScheduleRepository.AddSchedule(target.Schedule);
            int id;
            // A null Description is stored as an empty string; the new row's id comes back through
            // the out argument.
            DB.ExecuteInsert(@"INSERT INTO tsysIntuneScanningTarget (Servername, Description, Enabled, ScheduleId, ScanNow)
                VALUES (@servername, @description, @enabled, @scheduleid, @scannow)", out id,
                DB.NewDBParameter("@servername", target.Servername), DB.NewDBParameter("@description", target.Description ?? ""),
                DB.NewDBParameter("@enabled", target.Enabled), DB.NewDBParameter("@scheduleid", scheduleId),
                DB.NewDBParameter("@scannow", target.ScanNow));
            return id;
        }

        /// <summary>Links the credential to the target; order is its place among the target's credentials.</summary>
        public void AddCredentialToScanningTarget(int scanningTargetId, int credId, int order)
        {
            // The target id is stored as text in the mapping, which is why
            // GetCredentialNameFromLinkedCredential also passes it as a string.
            CredentialMappingsController.AddCredentialToMapping(CredentialMappingType.Intune, scanningTargetId.ToString(), credId, order);
        }

        /// <summary>The name of the target's first credential, or "" when it has none.</summary>
        public string GetCredentialNameFromLinkedCredential(int scanningTargetId)
        {
            // TOP 1 with ORDER BY OrderNr picks the credential with the lowest order number. When
            // no mapping exists the scalar is null, and the ?? turns it into an empty string.
            return (DB.ExecuteScalar(@"SELECT TOP 1 tsysCredentials.Credname FROM tsysCredentialMapping
                INNER JOIN tsysCredentials ON tsysCredentials.CredID = tsysCredentialMapping.CredID
                WHERE MappingType = @type AND TargetId = @id ORDER BY OrderNr",
                DB.NewDBParameter("@type", (int)CredentialMappingType.Intune), DB.NewDBParameter("@id", scanningTargetId.ToString())) ?? "").ToString();
        }

        public void UpdateScanningTarget(IntuneScanningTarget target)
        {
            // Only Description and Enabled change here, and only on the row whose Id and
            // Servername both match; ScanNow and ScheduleId stay as they were.
            DB.ExecuteNonQuery("UPDATE tsysIntuneScanningTarget SET Description = @description, Enabled = @enabled WHERE Id = @id AND Servername = @servername",
                DB.NewDBParameter("@description", target.Description ?? ""), DB.NewDBParameter("@enabled", target.Enabled),
                DB.NewDBParameter("@id", target.Id), DB.NewDBParameter("@servername", target.Servername));
            ScanScheduleRepository.UpdateSchedule(target.Schedule, "tsysIntuneScanningTarget", "Id", target.Id);
        }

        public void DeleteScanningTarget(int scanningTargetId)
        {
            // The schedule is removed before the target row, using the same table, key column and
            // id that UpdateSchedule receives.
            ScanScheduleRepository.DeleteSchedule("tsysIntuneScanningTarget", "Id", scanningTargetId);
            DB.ExecuteNonQuery("DELETE FROM tsysIntuneScanningTarget WHERE Id = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public void EnableDisableScanningTarget(int scanningTargetId, bool enabled)
        {
            // Matches on Id alone, unlike UpdateScanningTarget, which also checks the server name.
            DB.ExecuteNonQuery("UPDATE tsysIntuneScanningTarget SET Enabled = @enabled WHERE Id = @id",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@id", scanningTargetId));
        }

        /// <summary>Every target of the server.</summary>
        public void EnableDisableScanningTarget(string servername, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tsysIntuneScanningTarget SET Enabled = @enabled WHERE Servername = @servername",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@servername", servername));
        }

        public void EnableScanNowOnScanningTarget(int scanningTargetId)
        {
            // Sets ScanNow on one target; EnableScanNowOnAllScanningTargets below sets it for
            // every target of one server.
            DB.ExecuteNonQuery("UPDATE tsysIntuneScanningTarget SET ScanNow = 1 WHERE Id = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public void EnableScanNowOnAllScanningTargets(string servername)
        {
            DB.ExecuteNonQuery("UPDATE tsysIntuneScanningTarget SET ScanNow = 1 WHERE Servername = @servername", DB.NewDBParameter("@servername", servername));
        }

        /// <summary>For each of these assets that is an Intune device, its container: asset id to container id.</summary>
        public Dictionary<int, int> GetContainerIdsFromAssetIds(List<int> assetIds)
        {
            var containers = new Dictionary<int, int>();
            // Null or empty input returns an empty map without touching the database.
            if (assetIds == null || assetIds.Count == 0)
            {
                return containers;
            }

            // Creates one numbered parameter per id, so [5, 9] gives @a0 = 5, @a1 = 9 and the
            // clause AssetId IN (@a0, @a1).
            var parameters = assetIds.Select((id, i) => DB.NewDBParameter("@a" + i, id)).ToArray();
            string sql = "SELECT AssetId, IntuneContainerId FROM tblIntuneDevice WHERE IntuneContainerId IS NOT NULL AND AssetId IN ("
                         + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")";
            foreach (DataRow row in DB.ExecuteDataset(sql, parameters).Rows)
            {
                // Rows with no container were filtered out in SQL, so both columns convert to int.
                // Asset ids with no Intune device row are simply absent from the result.
                containers[Convert.ToInt32(row["AssetId"])] = Convert.ToInt32(row["IntuneContainerId"]);
            }

            return containers;
        }
    }
}
