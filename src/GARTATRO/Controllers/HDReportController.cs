/*
 * Keeps the help desk's report list in a cache entry as a map from report id to report, each with
 * its title and query text. LoadHDReports reads either every report or one. The update and delete
 * methods build a changed copy of the cached map and store it back rather than editing the cached
 * one.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached reports of the help desk's main page (CacheItem.HDReport), keyed by reportid.</summary>
    public static class HDReportController
    {
        public static Dictionary<int, HDReport> GetCachedHDReports()
        {
            return (Dictionary<int, HDReport>)CacheController.GetFromCache(CacheItem.HDReport) ?? new Dictionary<int, HDReport>();
        }

        internal static Dictionary<int, HDReport> LoadHDReports(int? reportId = null)
        {
            var reports = new Dictionary<int, HDReport>();
            // A null reportId reads every report ordered by title; otherwise only the row with
            // that id is read, giving an empty map when the row is gone.
            using (DataTable rows = reportId == null
                ? DB.ExecuteDataset("SELECT reportid, title, [query] FROM htblreports ORDER BY title")
                : DB.ExecuteDataset("SELECT reportid, title, [query] FROM htblreports WHERE reportid = @p1", DB.NewDBParameter("@p1", reportId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["reportid"]);
                    reports[id] = new HDReport { ReportID = id, Title = Utils.FixDbNull<string>(row["title"]), Query = Utils.FixDbNull<string>(row["query"]) };
                }
            }
            return reports;
        }

        /// <summary>Reads the report's row again into the cache; a report whose row is gone leaves the cache.</summary>
        public static void UpdateHDReport(int reportId)
        {
            var reports = new Dictionary<int, HDReport>(GetCachedHDReports());
            reports.Remove(reportId);
            // The fresh load holds zero or one report, so after the Remove above a deleted row
            // simply stays out.
            foreach (var loaded in LoadHDReports(reportId))
            {
                reports[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.HDReport, reports);
        }

        public static void DeleteHDReport(int reportId)
        {
            var reports = new Dictionary<int, HDReport>(GetCachedHDReports());
            reports.Remove(reportId);
            CacheController.SetCacheItem(CacheItem.HDReport, reports);
        }
    }
}
