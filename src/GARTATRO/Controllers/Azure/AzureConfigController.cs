/*
 * Reads and writes the Azure scanning targets of each scanning server through the static DB helper
 * with parameterised SQL. A target row in tsysAzureScanningTarget points to a tsysScanSchedule row
 * by ScheduleId, and its filters live as one row per value in tsysAzureScanningTargetFilter, typed
 * by the integer value of AzureFilterType. Adding creates the schedule first so that its id can go
 * into the target row. Updating and deleting reach the schedule through ScanScheduleRepository
 * with the target's table, key column and id, and SaveFilters always rewrites the filters as a
 * whole.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models.Azure;

namespace GARTATRO.Controllers.Azure
{
    /// <summary>The Azure scanning targets of the scanning servers, their filters (tsysAzureScanningTargetFilter) and schedules.</summary>
    public class AzureConfigController
    {
        /// <summary>The schedule row of a target; throws when there is none.</summary>
        public DataRow GetScheduleForAzureScanningTarget(int scanningTargetId)
        {
            return DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysAzureScanningTarget
                ON tsysAzureScanningTarget.ScheduleId = tsysScanSchedule.ScheduleId WHERE ScanningTargetId = @scanningtargetid",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId)).Rows[0];
        }

        /// <summary>The target's row joined with its schedule; throws when there is none.</summary>
        public DataRow GetScanningTargetWithSchedule(int scanningTargetId, string servername)
        {
            // Both the id and the server name must match, so asking with another server's name
            // finds no row and fails like an unknown id.
            return DB.ExecuteDataset(@"SELECT tsysAzureScanningTarget.*, tsysScanSchedule.* FROM tsysAzureScanningTarget
                INNER JOIN tsysScanSchedule ON tsysScanSchedule.ScheduleId = tsysAzureScanningTarget.ScheduleId
                WHERE ScanningTargetId = @scanningtargetid AND Servername = @servername",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId), DB.NewDBParameter("@servername", servername)).Rows[0];
        }

        /// <summary>The targets of every server.</summary>
        public List<AzureScanningTarget> GetAllScanningTargets()
        {
            // Ordered by server name, so the targets of one server come together; the overload
            // below, for one server, has no ORDER BY.
            return Utils.DataTableToList<AzureScanningTarget>(DB.ExecuteDataset("SELECT * FROM tsysAzureScanningTarget ORDER BY Servername"));
        }

        public List<AzureScanningTarget> GetAllScanningTargets(string servername)
        {
            return Utils.DataTableToList<AzureScanningTarget>(DB.ExecuteDataset(
                "SELECT * FROM tsysAzureScanningTarget WHERE Servername = @servername", DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>One row per filter value of the target (FilterType, Filter).</summary>
        public DataTable GetAzureScanningTargetFilters(int scanningTargetId)
        {
            return DB.ExecuteDataset("SELECT ScanningTargetId, FilterType, Filter FROM tsysAzureScanningTargetFilter WHERE ScanningTargetId = @id",
                DB.NewDBParameter("@id", scanningTargetId));
        }

        /// <summary>The target's filter of that type; its list is empty when it has none.</summary>
        public AzureFilter GetSpecificAzureScanningTargetFilter(int scanningTargetId, AzureFilterType filterType)
        {
            var values = DB.ExecuteDataset("SELECT Filter FROM tsysAzureScanningTargetFilter WHERE ScanningTargetId = @id AND FilterType = @type",
                DB.NewDBParameter("@id", scanningTargetId), DB.NewDBParameter("@type", (int)filterType));
            // Each row's Filter column becomes one string of the list, in the order the database
            // returns the rows, and the FilterType echoes the one asked for.
            return new AzureFilter { FilterType = filterType, Filters = values.Rows.Cast<DataRow>().Select(r => r["Filter"].ToString()).ToList() };
        }

        /// <summary>Adds the target with its schedule and filters; returns the new ScanningTargetId.</summary>
        public int AddScanningTarget(AzureScanningTarget target)
        {
            // The schedule is inserted before the target because its new ScheduleId is a column of
            // the target row.
            int scheduleId = ScanScheduleRepository.AddSchedule(target.Schedule);
            int id;
            // The target's new identity comes back through id, and a null Description is stored as
            // an empty string, as in UpdateScanningTarget.
            DB.ExecuteInsert(@"INSERT INTO tsysAzureScanningTarget (Servername, Name, Description, Enabled, ScheduleId, ScanNow)
                VALUES (@servername, @name, @description, @enabled, @scheduleid, @scannow)", out id,
                DB.NewDBParameter("@servername", target.Servername), DB.NewDBParameter("@name", target.Name),
                DB.NewDBParameter("@description", target.Description ?? ""), DB.NewDBParameter("@enabled", target.Enabled),
                DB.NewDBParameter("@scheduleid", scheduleId), DB.NewDBParameter("@scannow", target.ScanNow));
            // SaveFilters first deletes the rows for this id, which for a new target finds none,
            // and then inserts one row per filter value.
            SaveFilters(id, target.Filters);
            return id;
        }

        public void UpdateScanningTarget(AzureScanningTarget target)
        {
            // Name, Description and Enabled change only when the id and server name both match,
            // and ScanNow is left as it is. The schedule and filters below are saved by
            // ScanningTargetId alone.
            DB.ExecuteNonQuery("UPDATE tsysAzureScanningTarget SET Name = @name, Description = @description, Enabled = @enabled WHERE ScanningTargetId = @id AND Servername = @servername",
                DB.NewDBParameter("@name", target.Name), DB.NewDBParameter("@description", target.Description ?? ""),
                DB.NewDBParameter("@enabled", target.Enabled), DB.NewDBParameter("@id", target.ScanningTargetId),
                DB.NewDBParameter("@servername", target.Servername));
            ScanScheduleRepository.UpdateSchedule(target.Schedule, "tsysAzureScanningTarget", "ScanningTargetId", target.ScanningTargetId);
            // The filter list passed in replaces every stored filter, so a target saved with an
            // empty or null Filters list ends up with none.
            SaveFilters(target.ScanningTargetId, target.Filters);
        }

        public void DeleteScanningTarget(int scanningTargetId)
        {
            // The schedule is reached through the target's table, key column and id, and it is
            // removed before the filter rows and the target row itself.
            ScanScheduleRepository.DeleteSchedule("tsysAzureScanningTarget", "ScanningTargetId", scanningTargetId);
            DB.ExecuteNonQuery("DELETE FROM tsysAzureScanningTargetFilter WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
            DB.ExecuteNonQuery("DELETE FROM tsysAzureScanningTarget WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public void EnableDisableScanningTarget(int scanningTargetId, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tsysAzureScanningTarget SET Enabled = @enabled WHERE ScanningTargetId = @id",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@id", scanningTargetId));
        }

        /// <summary>Every target of the server.</summary>
        public void EnableDisableScanningTarget(string servername, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tsysAzureScanningTarget SET Enabled = @enabled WHERE Servername = @servername",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@servername", servername));
        }

        public void EnableScanNowOnScanningTarget(int scanningTargetId)
        {
            // ScanNow is only ever set to 1 in this class; nothing here clears it.
            DB.ExecuteNonQuery("UPDATE tsysAzureScanningTarget SET ScanNow = 1 WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public void EnableScanNowOnAllScanningTargets(string servername)
        {
            DB.ExecuteNonQuery("UPDATE tsysAzureScanningTarget SET ScanNow = 1 WHERE Servername = @servername", DB.NewDBParameter("@servername", servername));
        }

        /// <summary>
        /// Works as replace-all: the delete runs first, then one insert per value, with the value
        /// trimmed. For example, a filter of type X with values " a" and "b " saved for target 5
        /// leaves the two rows "a" and "b", whatever was stored before. A null list counts as
        /// empty, and duplicate values become duplicate rows.
        /// </summary>
        private static void SaveFilters(int scanningTargetId, List<AzureFilter> filters)
        {
            DB.ExecuteNonQuery("DELETE FROM tsysAzureScanningTargetFilter WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
            foreach (var filter in filters ?? new List<AzureFilter>())
                foreach (var value in filter.Filters)
                    DB.ExecuteNonQuery("INSERT INTO tsysAzureScanningTargetFilter (ScanningTargetId, FilterType, Filter) VALUES (@id, @type, @filter)",
                        DB.NewDBParameter("@id", scanningTargetId), DB.NewDBParameter("@type", (int)filter.FilterType), DB.NewDBParameter("@filter", value.Trim()));
        }
    }
}
