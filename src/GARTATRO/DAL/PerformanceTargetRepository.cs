/*
 * Stores and loads performance scanning targets, each aimed at an asset group, a report or a
 * hand-picked list of assets according to its TargetGroupType. Every read goes through one shared
 * SELECT that joins in the group name and report title, and Read then fetches each target's chosen
 * assets with one more query per target. Inserts and updates share one parameter builder that
 * fills the group column or the report column only when the type uses it. Asset rows are written
 * only for AssetSelection targets and always after the target row, so the target id is known.
 * Updates and removals clear a target's asset rows before rewriting it or deleting the target row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The performance scanning targets (tblPerformanceTargets) and their chosen assets (tblPerformanceTargetAssets).</summary>
    public class PerformanceTargetRepository
    {
        /// <summary>
        /// The LEFT JOINs keep targets that have no group or report; GroupName and ReportTitle are
        /// then null. The aliases give the column names that Read maps onto PerformanceTarget and
        /// reads by name.
        /// </summary>
        private const string Select = @"SELECT t.TargetID AS Id, t.Name, t.TargetGroupType, t.Interval, t.AssetGroupID AS AssetGroupId,
            t.ReportQuery, t.Enabled, t.Lastscanned, t.Errortext AS ErrorText, g.AssetGroup AS GroupName, r.Reporttitle AS ReportTitle
            FROM tblPerformanceTargets t LEFT JOIN tblAssetGroups g ON g.AssetGroupID = t.AssetGroupID
            LEFT JOIN tsysreports r ON r.Reportquery = t.ReportQuery";

        public List<PerformanceTarget> GetPerformanceTargets()
        {
            return Read(DB.ExecuteDataset(Select + " ORDER BY t.Name"));
        }

        /// <summary>Null when no target has this id.</summary>
        public PerformanceTarget GetPerformanceTarget(int id)
        {
            return Read(DB.ExecuteDataset(Select + " WHERE t.TargetID = @id", DB.NewDBParameter("@id", id))).FirstOrDefault();
        }

        public void AddPerformanceTarget(PerformanceTarget target)
        {
            int id;
            // ExecuteInsert returns the new TargetID through id. It is stored in target.Id before
            // SaveAssets runs, because every asset row needs it.
            DB.ExecuteInsert("INSERT INTO tblPerformanceTargets (Name, TargetGroupType, Interval, AssetGroupID, ReportQuery, Enabled) VALUES (@name, @type, @interval, @group, @report, @enabled)",
                out id, Parameters(target));
            target.Id = id;
            SaveAssets(target);
        }

        public void UpdatePerformanceTarget(PerformanceTarget target)
        {
            // The shared name, type, interval, group, report and enabled parameters are extended
            // with @id for the WHERE clause.
            DB.ExecuteNonQuery("UPDATE tblPerformanceTargets SET Name = @name, TargetGroupType = @type, Interval = @interval, AssetGroupID = @group, ReportQuery = @report, Enabled = @enabled WHERE TargetID = @id",
                Parameters(target).Concat(new IDbDataParameter[] { DB.NewDBParameter("@id", target.Id) }).ToArray());
            // All asset rows of the target are dropped and SaveAssets writes the current list
            // again. A target switched away from AssetSelection therefore ends with no asset rows.
            DB.ExecuteNonQuery("DELETE FROM tblPerformanceTargetAssets WHERE TargetID = @id", DB.NewDBParameter("@id", target.Id));
            SaveAssets(target);
        }

        public void RemovePerformanceTarget(int id)
        {
            // The target's asset rows go first, then the target row itself.
            DB.ExecuteNonQuery("DELETE FROM tblPerformanceTargetAssets WHERE TargetID = @id", DB.NewDBParameter("@id", id));
            DB.ExecuteNonQuery("DELETE FROM tblPerformanceTargets WHERE TargetID = @id", DB.NewDBParameter("@id", id));
        }

        public void TogglePerformanceTarget(int id, bool enabled)
        {
            DB.ExecuteNonQuery("UPDATE tblPerformanceTargets SET Enabled = @enabled WHERE TargetID = @id", DB.NewDBParameter("@enabled", enabled), DB.NewDBParameter("@id", id));
        }

        public void UpdatePerformanceTargetName(int id, string name)
        {
            // A null name is stored as an empty string, the same as in Parameters.
            DB.ExecuteNonQuery("UPDATE tblPerformanceTargets SET Name = @name WHERE TargetID = @id", DB.NewDBParameter("@name", name ?? ""), DB.NewDBParameter("@id", id));
        }

        private static IDbDataParameter[] Parameters(PerformanceTarget target)
        {
            return new IDbDataParameter[]
            {
                DB.NewDBParameter("@name", target.Name ?? ""),
                DB.NewDBParameter("@type", (int)target.TargetGroupType),
                DB.NewDBParameter("@interval", target.Interval),
                DB.NewDBParameter("@group", target.TargetGroupType == TargetGroupType.AssetGroup ? (object)target.AssetGroupId : null),
                DB.NewDBParameter("@report", target.TargetGroupType == TargetGroupType.Report ? target.ReportQuery : null),
                DB.NewDBParameter("@enabled", target.Enabled)
            };
        }

        private static void SaveAssets(PerformanceTarget target)
        {
            // Only AssetSelection targets keep asset rows. For other types target.Assets is
            // ignored.
            if (target.TargetGroupType != TargetGroupType.AssetSelection)
                return;
            foreach (var asset in target.Assets)
            {
                // One INSERT is run per asset, pairing the target id with that asset's AssetId.
                DB.ExecuteNonQuery("INSERT INTO tblPerformanceTargetAssets (TargetID, AssetID) VALUES (@id, @assetid)",
                    DB.NewDBParameter("@id", target.Id), DB.NewDBParameter("@assetid", asset.AssetId));
            }
        }

        private static List<PerformanceTarget> Read(DataTable table)
        {
            var targets = new List<PerformanceTarget>();
            foreach (DataRow row in table.Rows)
            {
                var target = Utils.DataRowToObject<PerformanceTarget>(row);
                // The AssetGroup and Report objects are built only when the row names a group or
                // report query. Their name and title come from the joined columns and may be null
                // when no matching row was joined.
                if (target.AssetGroupId != null)
                    target.AssetGroup = new AssetGroup { AssetGroupId = target.AssetGroupId.Value, Name = Utils.FixDbNull<string>(row["GroupName"]) };
                if (target.ReportQuery != null)
                    target.Report = new Report { Reportquery = target.ReportQuery, ReportTitle = Utils.FixDbNull<string>(row["ReportTitle"]) };
                // This runs once per target row and fills Assets with the target's chosen assets,
                // sorted by asset name.
                target.Assets = Utils.DataTableToList<Asset>(DB.ExecuteDataset(@"SELECT a.AssetID AS AssetId, a.AssetName FROM tblPerformanceTargetAssets p
                    INNER JOIN tblAssets a ON a.AssetID = p.AssetID WHERE p.TargetID = @id ORDER BY a.AssetName", DB.NewDBParameter("@id", target.Id)));
                targets.Add(target);
            }
            return targets;
        }
    }
}
