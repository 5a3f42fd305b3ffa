using System;
using System.Data;
using System.Web;

namespace GARTATRO.CF
{
    /// <summary>
    /// The scanning targets of one scanning server, of every kind, in one list: its type (as the
    /// scantargetnow action numbers them), target, description and whether it is enabled, filtered by
    /// the posted type, target, description and enabled state, one page at a time.
    /// </summary>
    public static class ScanningTargets
    {
        private const string TargetsQuery = @"SELECT * FROM (
            SELECT 1 AS Type, Domainname AS Target, Description, Enabled, Domainname AS UniqueInfo FROM tsysASDomains WHERE Servername = @servername
            UNION ALL SELECT 2, Workgroup, Description, Enabled, Workgroup FROM tsysASWorkgroups WHERE Servername = @servername
            UNION ALL SELECT 3, Ipstart + '-' + Ipend, Description, Enabled, CAST(IprangeID AS NVARCHAR(20)) FROM tsysIPScanRanges WHERE Servername = @servername
            UNION ALL SELECT 3 + s.Type, COALESCE(g.AssetGroup, t.AssetTypename, r.Reporttitle, s.Report), s.Description, s.Enabled, CAST(s.AssetGroupScanID AS NVARCHAR(20))
                FROM tsysAssetGroupScan s LEFT JOIN tblAssetGroups g ON g.AssetGroupID = s.AssetGroupID LEFT JOIN tsysAssetTypes t ON t.AssetType = s.AssetType
                LEFT JOIN tsysreports r ON r.Reportquery = s.Report WHERE s.Servername = @servername
            UNION ALL SELECT 6 + Scantype, Scantarget, Description, Enabled, CAST(ScheduleID AS NVARCHAR(20)) FROM tsysAdsischedule WHERE Servername = @servername
            UNION ALL SELECT 9, Scantarget, Description, Enabled, CAST(ScheduleID AS NVARCHAR(20)) FROM tsysUserSchedule WHERE Servername = @servername
            UNION ALL SELECT 9 + Scantype, Scantarget, Description, Enabled, CAST(ScheduleID AS NVARCHAR(20)) FROM tsysLogSchedule WHERE Servername = @servername
            ) AS targets WHERE (@type = 0 OR Type = @type) AND (@enabled = -1 OR Enabled = @enabled)
            AND Target LIKE @target AND COALESCE(Description, '') LIKE @description";

        /// <summary>
        /// Fills the server (the posted Servername, else the first server), one page of its targets
        /// (amount rows of page, from 1) and the filters as posted; type 0 and enabled -1 mean all.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref string scanserver, ref DataTable targets, ref int enabled, ref int type,
            ref string target, ref string description, ref int selected, ref int page, ref int amount)
        {
            HttpContext context = HttpContext.Current;
            scanserver = context.Request["Servername"];
            if (string.IsNullOrEmpty(scanserver))
                scanserver = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername").Rows[0]["Servername"].ToString();

            type = ParseOr(context.Request["type"], 0);
            enabled = ParseOr(context.Request["enabled"], -1);
            selected = ParseOr(context.Request["selected"], 0);
            page = Math.Max(1, ParseOr(context.Request["page"], 1));
            amount = Math.Max(1, ParseOr(context.Request["amount"], 50));
            target = context.Request["target"] ?? "";
            description = context.Request["description"] ?? "";

            IDbDataParameter[] parameters =
            {
                DB.NewDBParameter("@servername", scanserver), DB.NewDBParameter("@type", type), DB.NewDBParameter("@enabled", enabled),
                DB.NewDBParameter("@target", "%" + target + "%"), DB.NewDBParameter("@description", "%" + description + "%")
            };
            targets = DB.ExecuteDataset(TargetsQuery + " ORDER BY Type, Target", (page - 1) * amount, amount, parameters);
        }

        private static int ParseOr(string value, int fallback)
        {
            int parsed;
            return int.TryParse(value, out parsed) ? parsed : fallback;
        }
    }
}
