/*
 * Builds and runs the SQL that lists the assets of a dynamic asset group. Each filter row of the
 * group becomes one condition, and the conditions are joined with AND; a group with no filters
 * returns every asset. Filter values are always bound as parameters @f0, @f1 and so on, numbered
 * by the current parameter count. Columns and operators come only from the fixed tables in this
 * class. Software filters (Compare 3) become an IN or NOT IN subquery over installed software.
 * Other filters compare one asset column, and a LEFT OUTER JOIN is added once for each table other
 * than tblAssets and tblAssetCustom.
 */
using System.Collections.Generic;
using System.Data;

namespace GARTATRO
{
    /// <summary>The assets of a dynamic asset group: those that meet every filter of the group (tsysAssetGroupFilter).</summary>
    public static class DynamicGroup
    {
        /// <summary>The column each filter type (tsysAssetGroupFilter.Compare, as AssetgroupsActions names them) compares.</summary>
        private static readonly Dictionary<int, string> Columns = new Dictionary<int, string>
        {
            {1, "tblAssets.AssetName"}, {2, "tblAssets.Domain"}, {5, "tblAssets.IPLocation"}, {6, "tblADComputers.OU"},
            {7, "tblAssets.Assettype"}, {8, "tblAssets.OScode"}, {9, "tblAssets.SP"}, {10, "tblAssets.Scanserver"},
            {11, "tblComputersystem.SystemType"}, {12, "tblAssetCustom.State"}, {13, "tblAssets.Memory"}, {14, "tblComputersystem.Domainrole"},
            {15, "tblAssetCustom.Location"}, {16, "tblAssetCustom.Model"}, {17, "tblAssetCustom.Manufacturer"},
            {18, "tblSystemEnclosure.ChassisTypes"}
        };

        /// <summary>Operators 1 to 6: Equal To, Not Equal To, Like, Not Like, &gt;=, &lt;=.</summary>
        private static readonly string[] Operators = { "", "=", "<>", "LIKE", "NOT LIKE", ">=", "<=" };

        public static DataTable Querybuilder(string assetgroupid)
        {
            var conditions = new List<string>();
            var parameters = new List<IDbDataParameter>();
            var joins = new HashSet<string>();

            // The group id is bound as a parameter, in the string form in which it arrives.
            DataTable filters = DB.ExecuteDataset("SELECT Compare, Operator, CompareValue, VersionCompareValue FROM tsysAssetGroupFilter WHERE AssetGroupID = @assetgroupid", DB.NewDBParameter("@assetgroupid", assetgroupid));
            foreach (DataRow filter in filters.Rows)
            {
                int compare = Utils.FixDbNull<int>(filter["Compare"]);
                int op = Utils.FixDbNull<int>(filter["Operator"]);
                // Operator values of 0 or out of range fall back to "=". For example, 7 gives "=".
                string sqlOperator = op >= 1 && op < Operators.Length ? Operators[op] : "=";
                string value = "@f" + parameters.Count;
                string compareValue = Utils.FixDbNull<string>(filter["CompareValue"]);
                // Like and Not Like wrap the value in wildcards, so "win" is bound as "%win%".
                // Other operators bind the value unchanged.
                parameters.Add(DB.NewDBParameter(value, op == 3 || op == 4 ? "%" + compareValue + "%" : compareValue));

                if (compare == 3)
                {
                    // Not Equal To and Not Like: assets without such software.
                    bool without = op == 2 || op == 4;
                    // For the "without" operators the subquery uses the positive form: op 2
                    // becomes "=" and op 4 becomes "LIKE". The NOT IN below then excludes the
                    // assets that match.
                    string condition = "tblSoftwareUni.softwareName " + (without ? Operators[op - 1] : sqlOperator) + " " + value;
                    string version = Utils.FixDbNull<string>(filter["VersionCompareValue"]);
                    if (!string.IsNullOrEmpty(version))
                    {
                        // The name is taken from Count before the Add, so it is the next free
                        // index. The value is @f0 and the version is @f1.
                        condition += " AND tblSoftware.softwareVersion = @f" + parameters.Count;
                        parameters.Add(DB.NewDBParameter("@f" + parameters.Count, version));
                    }
                    conditions.Add("tblAssets.AssetID " + (without ? "NOT IN" : "IN") + " (SELECT tblSoftware.AssetID FROM tblSoftware INNER JOIN tblSoftwareUni ON tblSoftware.softID = tblSoftwareUni.SoftID WHERE " + condition + ")");
                    continue;
                }

                string column;
                if (!Columns.TryGetValue(compare, out column))
                {
                    // Compare values missing from Columns map to a custom field numbered compare −
                    // 18. For example, 19 gives tblAssetCustom.Custom1 and 20 gives Custom2.
                    column = "tblAssetCustom.Custom" + (compare - 18);
                }
                // The table name is the text before the dot. tblAssets and tblAssetCustom are
                // already in the FROM clause.
                string table = column.Substring(0, column.IndexOf('.'));
                if (table != "tblAssets" && table != "tblAssetCustom")
                {
                    // The HashSet keeps a single join per table. Two filters on tblComputersystem
                    // therefore add only one join.
                    joins.Add(" LEFT OUTER JOIN " + table + " ON tblAssets.AssetID = " + table + ".AssetID");
                }
                conditions.Add(column + " " + sqlOperator + " " + value);
            }

            // The base query inner-joins tblAssetCustom and tsysAssetTypes, so assets without a
            // row in either table never appear.
            string query = "SELECT tsysAssetTypes.AssetTypeIcon10 AS icon, tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypename, tblAssets.IPAddress, tblAssets.Lastseen" +
                           " FROM tblAssets INNER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID INNER JOIN tsysAssetTypes ON tsysAssetTypes.AssetType = tblAssets.Assettype" +
                           string.Concat(joins) +
                           (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "") +
                           " ORDER BY tblAssets.AssetName";
            return DB.ExecuteDataset(query, true, parameters.ToArray());
        }
    }
}
