/*
 * Loads the data a scanning-server settings page binds to: the list of scanning servers, the
 * chosen server, and that server's settings, filter and exclusion tables. Both methods pick the
 * server the same way, from the Server request value or else the first server by name. Every
 * result is handed back through ref parameters. Load fills its per-server tables only on the first
 * request of a page, while LoadExclusions reloads all of its tables on every call.
 */
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

namespace GARTATRO.CF
{
    public static class ScanningMethods
    {
        public static void Load(ref string scanserver, ref DataTable serverDetails, ref DataTable oUfilter,
            ref DataTable sitefilter, ref DataTable servers, ref DataTable reportScan, ref int licensedAssets, ref DataTable DomainControllers)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            servers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");
            scanserver = context.Request["Server"];

            // With no Server value the first server in name order is used, so tsysASServers needs
            // at least one row or Rows[0] throws.
            if (scanserver == null)
                scanserver = servers.Rows[0]["Servername"].ToString();
            // TryParse leaves licensedAssets at 0 if the count can't be parsed.
            int.TryParse(DB.ExecuteScalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208").ToString(), out licensedAssets);

            // On postback the per-server ref tables are not touched and keep whatever the caller
            // passed in.
            if (!page.IsPostBack)
            {
                serverDetails = DB.ExecuteDataset("SELECT * FROM tsysASServers WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));
                oUfilter = DB.ExecuteDataset("SELECT * FROM tsysASOU WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));
                sitefilter = DB.ExecuteDataset("SELECT * FROM tsysASSites WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));
                DomainControllers = DB.ExecuteDataset("SELECT * FROM tsysDomainControllers WHERE ServerName=@p1", DB.NewDBParameter("@p1", scanserver));
            }
        }

        public static void LoadExclusions(ref string scanserver, ref DataTable servers, ref DataTable ipExclude,
            ref DataTable Donotscan, ref DataTable ExcludeType, ref DataTable EventIgnore, ref DataTable ExcludeDomain)
        {
            HttpContext context = HttpContext.Current;

            servers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");
            scanserver = context.Request["Server"];
            if (scanserver == null)
                scanserver = servers.Rows[0]["Servername"].ToString();

            ipExclude = DB.ExecuteDataset("SELECT * FROM tsysIPExclude WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));

            ExcludeType = DB.ExecuteDataset
                ("select b.AssetTypename, b.AssetTypeIcon16, b.AssetType, Comment, a.ServerName from tsysAssetTypeExclude a, tsysAssetTypes b where a.AssetType = b.AssetType AND ServerName=@ServerName order by AssetTypename",
                   DB.NewDBParameter("@ServerName", scanserver));

            ExcludeDomain = DB.ExecuteDataset("SELECT * FROM tsysDomainExclude WHERE ServerName=@ServerName ORDER BY DomainName", DB.NewDBParameter("@ServerName", scanserver));

            Donotscan = DB.ExecuteDataset("SELECT * FROM TsysDonotscan WHERE ServerName=@ServerName ORDER BY AssetName", DB.NewDBParameter("@ServerName", scanserver));

            // Unlike the other exclusion tables, this one is not filtered by server.
            EventIgnore = DB.ExecuteDataset("SELECT * FROM tsyseventignore");
        }
    }
}
