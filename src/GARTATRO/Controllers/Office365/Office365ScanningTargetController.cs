/*
 * Reads and writes Office 365 scanning targets in tsysO365ScanningTarget, with their schedules
 * kept through ScanScheduleRepository and their credential links kept in
 * tsysO365ScanningTargetCredential. Adding stores the schedule first and the target row with that
 * ScheduleId after it. Deleting runs the other way: it removes the schedule, then the credential
 * links, then the target row. ScanNow is a flag on the target row that these methods only ever set
 * to 1.
 */
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.Office365;

namespace GARTATRO.Controllers.Office365
{
    /// <summary>The Office 365 scanning targets of the scanning servers and their credentials (tsysO365ScanningTargetCredential).</summary>
    public static class Office365ScanningTargetController
    {
        /// <summary>The targets of every server.</summary>
        public static List<Office365ScanningTarget> GetAllScanningTargets()
        {
            // This list is in Servername order. The overload below filters on one server and has
            // no ORDER BY, so its rows come in whatever order the database returns.
            return Utils.DataTableToList<Office365ScanningTarget>(DB.ExecuteDataset("SELECT * FROM tsysO365ScanningTarget ORDER BY Servername"));
        }

        public static List<Office365ScanningTarget> GetAllScanningTargets(string servername)
        {
            return Utils.DataTableToList<Office365ScanningTarget>(DB.ExecuteDataset(
                "SELECT * FROM tsysO365ScanningTarget WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>Adds the target with its schedule; returns the new ScanningTargetId.</summary>
        public static int AddScanningTarget(Office365ScanningTarget target)
        {
            // The schedule row has to exist before the target row, because the insert needs the
            // schedule's new id for ScheduleId. A null Description is stored as an empty string.
            int scheduleId = ScanScheduleRepository.AddSchedule(target.Schedule);
            int id;
            DB.ExecuteInsert(@"INSERT INTO tsysO365ScanningTarget (Servername, Description, Enabled, ScheduleId, ScanNow)
                VALUES (@servername, @description, @enabled, @scheduleid, @scannow)", out id,
                DB.NewDBParameter("@servername", target.Servername), DB.NewDBParameter("@description", target.Description ?? ""),
                DB.NewDBParameter("@enabled", target.Enabled), DB.NewDBParameter("@scheduleid", scheduleId),
                DB.NewDBParameter("@scannow", target.ScanNow));
            return id;
        }

        /// <summary>Links the credential to the target; order is its place among the target's credentials.</summary>
        public static void AddCredential(int scanningTargetId, int credId, int order)
        {
            // Nothing here checks for an existing link, so linking the same credential twice adds
            // a second row.
            DB.ExecuteNonQuery("INSERT INTO tsysO365ScanningTargetCredential (ScanningTargetId, CredId, OrderNr) VALUES (@id, @credid, @order)",
                DB.NewDBParameter("@id", scanningTargetId), DB.NewDBParameter("@credid", credId), DB.NewDBParameter("@order", order));
        }

        public static void UpdateScanningTarget(Office365ScanningTarget target)
        {
            // The WHERE clause matches on Servername as well as the id. A target whose Servername
            // differs from the stored one is therefore not updated, and Servername itself is never
            // changed here. ScanNow is left as it is.
            DB.ExecuteNonQuery("UPDATE tsysO365ScanningTarget SET Description = @description, Enabled = @enabled WHERE ScanningTargetId = @id AND Servername = @servername",
                DB.NewDBParameter("@description", target.Description ?? ""), DB.NewDBParameter("@enabled", target.Enabled),
                DB.NewDBParameter("@id", target.ScanningTargetId), DB.NewDBParameter("@servername", target.Servername));
            // The schedule is found through the target's table, key column and id, not through a
            // schedule id.
            ScanScheduleRepository.UpdateSchedule(target.Schedule, "tsysO365ScanningTarget", "ScanningTargetId", target.ScanningTargetId);
        }

        public static void DeleteScanningTarget(int scanningTargetId)
        {
            // The schedule goes first, while the target row it is found through still exists. The
            // credential links are removed before the target row they refer to.
            ScanScheduleRepository.DeleteSchedule("tsysO365ScanningTarget", "ScanningTargetId", scanningTargetId);
            DB.ExecuteNonQuery("DELETE FROM tsysO365ScanningTargetCredential WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
            DB.ExecuteNonQuery("DELETE FROM tsysO365ScanningTarget WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public static void EnableDisableScanningTarget(int scanningTargetId, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tsysO365ScanningTarget SET Enabled = @enabled WHERE ScanningTargetId = @id",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@id", scanningTargetId));
        }

        public static void SetScanNow(int scanningTargetId)
        {
            // Only sets the flag to 1; nothing in these methods clears it.
            DB.ExecuteNonQuery("UPDATE tsysO365ScanningTarget SET ScanNow = 1 WHERE ScanningTargetId = @id", DB.NewDBParameter("@id", scanningTargetId));
        }

        public static void SetScanNowOnAllTargets(string servername)
        {
            // Flags every target of the one server at once, whether it is enabled or not.
            DB.ExecuteNonQuery("UPDATE tsysO365ScanningTarget SET ScanNow = 1 WHERE Servername = @servername", DB.NewDBParameter("@servername", servername));
        }
    }
}
