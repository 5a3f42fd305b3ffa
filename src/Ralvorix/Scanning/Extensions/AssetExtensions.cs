/*
 * Gates and records per-section scans of an asset. Each section name maps through TblWaitTime to a
 * wait-time entry whose ID keys SectionLastScannedTimes. OkToScan compares that entry's last scan
 * time with its wait days. UpdateLastScan writes a new time into the same dictionary and then into
 * tblLastSectionScan. After an update, OkToScan returns false for that section until the wait days
 * pass, unless a rescan is forced.
 */
using System;
using System.Data;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.Data;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Scanning.Extensions
{
    public static class AssetExtensions
    {
        public static Boolean OkToScan(this IAsset myAsset, String section)
        {
            try
            {
                // The section is lowercased here, the same as in UpdateLastScan, so both methods
                // look up the same entry.
                var sectionField = myAsset.TblWaitTime[section.ToLowerInvariant()];
                var waitDays = sectionField.Waitdays;
                // A negative wait disables the section entirely, and because this test runs first
                // it overrides a forced full rescan.
                if (waitDays < 0)
                {
                    return false;
                }

                if (myAsset.ForceFullRescan)
                {
                    return true;
                }

				Boolean containsKey = false;
				// A failure while reading the dictionary is only logged, so the section is treated
				// as never scanned and gets scanned.
				try
				{
					containsKey = (myAsset.SectionLastScannedTimes?.ContainsKey( sectionField.ID )) ?? false;
				}
				catch (Exception ex)
				{
					Logging.DBG( ex, "Error accessing myAsset.SectionLastScannedTimes" );
				}

				// Example: with waitDays 7, a section last scanned 3 days ago fails the comparison
				// and is skipped, while one scanned 8 days ago passes. With waitDays 0, any past
				// scan passes.
				return !containsKey
                       || myAsset.SectionLastScannedTimes[sectionField.ID].lastScan <= DateTime.Now.AddDays(-waitDays);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing section entry, skips the section rather
                // than scanning it.
                Logging.Info(myAsset, ex, "OkToScan: Unable to check scan times for section: " + section);
                return false;
            }
        }

        public static void UpdateLastScan(this IAsset myAsset, String section, DateTime startDate, IDbConnection sqlcon,
            IDB db)
        {
            try
            {
                // "appsCmd" shares the "apps" wait-time entry and database row.
                if (section == "appsCmd")
                {
                    section = "apps";
                }

                // Sections without a wait-time entry are not recorded at all.
                if (!myAsset.TblWaitTime.TryGetValue(section.ToLowerInvariant(), out WaitTimeField waitTimeField))
                {
                    return;
                }

                int tableId = waitTimeField.ID;

                // Choosing UPDATE or INSERT relies on the in-memory dictionary mirroring the table
                // rows for this asset. A null dictionary lands in the outer catch.
                var update = myAsset.SectionLastScannedTimes.ContainsKey(tableId);
                var sql = update
                    ? "update tblLastSectionScan set lastscan = @date,scandurationseconds = @scantime where AssetID = @assetid AND sectionid = @sectionid"
                    : "insert into tblLastSectionScan (assetid, sectionid, lastscan, scandurationseconds) values (@assetid, @sectionid, @date, @scantime)";

                // Memory is updated before the database write, so it keeps the new time even if
                // the write fails. Example: a start 90 seconds ago stores 90.0 seconds.
                myAsset.SectionLastScannedTimes[tableId] =
                    new LastScannedField(DateTime.Now, (DateTime.Now.Subtract(startDate).TotalSeconds));

                try
                {
                    db.OpenConn(sqlcon);
                    using (var cmd = db.NewDbCommand(sql, sqlcon))
                    {
                        db.AddParameterWithValue(cmd, "@date", DateTime.Now);
                        db.AddParameterWithValue(cmd, "@assetid", myAsset.AssetIdNumeric);
                        db.AddParameterWithValue(cmd, "@sectionid", tableId);
                        db.AddParameterWithValue(cmd, "@scantime", myAsset.SectionLastScannedTimes[tableId].scanTime);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Database errors are only logged and never rethrown to the caller.
                    Logging.DBG(ex, "Failed to update value in tblLastSectionScan. Column probably does not exist");
                }
            }
            catch (Exception ex)
            {
                Logging.Info(myAsset, ex, "Unable to update scantimes for section");
            }
        }

    }
}
