/*
 * Reads and writes the AWS region tables: tsysAWSRegion lists the regions, and
 * tsysAWSScanningRegion records which region each scanning server scans, with description, enabled
 * flag, scan-now flag and schedule. Each scanning region has a schedule handled by
 * ScanScheduleRepository; adding creates the schedule before the row that references it, while
 * updating and deleting pass the table, key column and id to the repository. All queries go
 * through DB and map rows to models with Utils.DataTableToList.
 */
using System.Collections.Generic;
using System.Linq;
using GARTATRO.DAL;
using GARTATRO.Models.AWS;

namespace GARTATRO.Controllers.Aws
{
    /// <summary>The AWS regions and the regions each scanning server scans.</summary>
    public static class AwsConfigController
    {
        /// <summary>Every region.</summary>
        public static List<AwsRegion> GetAllRegions()
        {
            return Utils.DataTableToList<AwsRegion>(DB.ExecuteDataset("SELECT RegionId, Name, Icon FROM tsysAWSRegion ORDER BY Name"));
        }

        /// <summary>The regions a scanning server does not scan yet.</summary>
        public static List<AwsRegion> GetAllRegions(string servername)
        {
            // Regions this server already scans are left out, so offering only this list gives a
            // server each region at most once.
            return Utils.DataTableToList<AwsRegion>(DB.ExecuteDataset(
                @"SELECT RegionId, Name FROM tsysAWSRegion WHERE RegionId NOT IN
                  (SELECT RegionId FROM tsysAWSScanningRegion WHERE Servername = @servername) ORDER BY Name",
                DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>The regions a scanning server does not scan yet, and the region of the scanning region being edited.</summary>
        public static List<AwsRegion> GetAllRegions(string servername, int scanningRegionId)
        {
            // The row being edited is not excluded, so its current region stays in the list.
            return Utils.DataTableToList<AwsRegion>(DB.ExecuteDataset(
                @"SELECT RegionId, Name FROM tsysAWSRegion WHERE RegionId NOT IN
                  (SELECT RegionId FROM tsysAWSScanningRegion WHERE Servername = @servername AND ScanningRegionId <> @scanningregionid) ORDER BY Name",
                DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@scanningregionid", scanningRegionId)));
        }

        /// <summary>
        /// Returns the region with this id, or the type's default when no row matches.
        /// </summary>
        public static AwsRegion GetAwsRegionForRegionId(int regionId)
        {
            return Utils.DataTableToList<AwsRegion>(DB.ExecuteDataset(
                "SELECT RegionId, Name, Icon FROM tsysAWSRegion WHERE RegionId = @regionid", DB.NewDBParameter("@regionid", regionId))).FirstOrDefault();
        }

        /// <summary>The scanning regions of every server.</summary>
        public static List<AwsScanningRegion> GetAllScanningRegions()
        {
            // Rows are ordered by server name, so the rows of one server sit together.
            return Utils.DataTableToList<AwsScanningRegion>(DB.ExecuteDataset("SELECT * FROM tsysAWSScanningRegion ORDER BY Servername"));
        }

        public static List<AwsScanningRegion> GetAllScanningRegions(string servername)
        {
            return Utils.DataTableToList<AwsScanningRegion>(DB.ExecuteDataset(
                "SELECT * FROM tsysAWSScanningRegion WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>Adds the region with its schedule; returns the new ScanningRegionId.</summary>
        public static int AddScanningRegion(AwsScanningRegion region)
        {
            // The schedule is stored first because the new row keeps its ScheduleId.
            int scheduleId = ScanScheduleRepository.AddSchedule(region.Schedule);
            int id;
            // A null description is stored as an empty string; 'id' receives the new
            // ScanningRegionId.
            DB.ExecuteInsert(@"INSERT INTO tsysAWSScanningRegion (RegionId, Servername, Description, Enabled, ScheduleId, ScanNow)
                VALUES (@regionid, @servername, @description, @enabled, @scheduleid, @scannow)", out id,
                DB.NewDBParameter("@regionid", region.RegionId), DB.NewDBParameter("@servername", region.Servername),
                DB.NewDBParameter("@description", region.Description ?? ""), DB.NewDBParameter("@enabled", region.Enabled),
                DB.NewDBParameter("@scheduleid", scheduleId), DB.NewDBParameter("@scannow", region.ScanNow));
            return id;
        }

        public static void UpdateScanningRegion(AwsScanningRegion region)
        {
            // Servername is in the WHERE clause and is not updated, so an id belonging to another
            // server changes no row here; the schedule update below still runs.
            DB.ExecuteNonQuery(@"UPDATE tsysAWSScanningRegion SET RegionId = @regionid, Description = @description, Enabled = @enabled
                WHERE ScanningRegionId = @id AND Servername = @servername",
                DB.NewDBParameter("@regionid", region.RegionId), DB.NewDBParameter("@description", region.Description ?? ""),
                DB.NewDBParameter("@enabled", region.Enabled), DB.NewDBParameter("@id", region.ScanningRegionId),
                DB.NewDBParameter("@servername", region.Servername));
            ScanScheduleRepository.UpdateSchedule(region.Schedule, "tsysAWSScanningRegion", "ScanningRegionId", region.ScanningRegionId);
        }

        public static void DeleteScanningRegion(int scanningRegionId)
        {
            // The schedule is removed before the region row, found through this table and its
            // ScanningRegionId.
            ScanScheduleRepository.DeleteSchedule("tsysAWSScanningRegion", "ScanningRegionId", scanningRegionId);
            DB.ExecuteNonQuery("DELETE FROM tsysAWSScanningRegion WHERE ScanningRegionId = @id", DB.NewDBParameter("@id", scanningRegionId));
        }

        public static void EnableDisableScanningRegion(int scanningRegionId, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tsysAWSScanningRegion SET Enabled = @enabled WHERE ScanningRegionId = @id",
                DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@id", scanningRegionId));
        }

        public static void SetScanNow(int scanningRegionId)
        {
            // Sets the flag without checking the server or whether the region is enabled.
            DB.ExecuteNonQuery("UPDATE tsysAWSScanningRegion SET ScanNow = 1 WHERE ScanningRegionId = @id", DB.NewDBParameter("@id", scanningRegionId));
        }

        public static void EnableScanNowOnAllAwsScanningTargets(string servername)
        {
            // Sets the same flag on every scanning region of one server, enabled or not.
            DB.ExecuteNonQuery("UPDATE tsysAWSScanningRegion SET ScanNow = 1 WHERE Servername = @servername", DB.NewDBParameter("@servername", servername));
        }
    }
}
