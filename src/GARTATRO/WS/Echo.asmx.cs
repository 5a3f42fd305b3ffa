/*
 * Serves a paged, filtered and sorted list of asset records, driven by request parameters.
 * GetAllAssets reads sort, top, page and the filters s1 to s15. It builds LIKE parameters and a
 * WHERE clause and adds the ORDER BY text from BuildOrderBy. It runs the query once for the
 * requested page and once in full to count the rows. A date filter is applied in memory to the
 * full result, which is then paged. Errors are returned through message, together with whatever
 * list and total were reached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.DataVisualization;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.Models.AssetEcho;
using GARTATRO.Utility;
using GARTATRO.WS.Exclude;
using ag.O;
using Lucene.Net.Search;

namespace GARTATRO.WS
{
    public class Echo
    {
        /// <summary>
        /// Maps the numeric sort request to an ORDER BY expression. Keys 2 to 12 match the filter
        /// parameters s2 to s12: 2 is status, 3 is computer, 6 is the last-scan date, and so on.
        /// </summary>
        private static readonly Dictionary<int, string> GroupOrderList = new Dictionary<int, string>()
        {
            {2, "tblDalteLorAsset.Status"},
            {3, "Computer"},
            {4, "tblDalteLorGroup.Name"},
            {5, "ComputerUnique"},
            {6, "LastDalteLor"},
            {7, "Domain"},
            {8, "Username"},
            {9, "LastknownIP"},
            {10, "OScode"},
            {11, "SP"},
            {12, "Description"}
        };


        public static DalteLorAssetList GetAllAssets(out string message)
        {
            var context = HttpContext.Current;

            string[] filters;
            int rPP, i, total = 0, page;
            DataTable dsLsAssets;
            string order = context.Request["order"];
            // Missing parameters default to sort 3 (Computer), 100 rows per page and page 1;
            // int.Parse throws on text that is not a number, and the catch below handles it.
            int sort = int.Parse(string.IsNullOrEmpty(context.Request["sort"]) ? "3" : context.Request["sort"]);
            rPP = int.Parse(string.IsNullOrEmpty(context.Request["top"]) ? "100" : context.Request["top"]);
            page = int.Parse(string.IsNullOrEmpty(context.Request["page"]) ? "1" : context.Request["page"]);
            var hasFilters = false;

            var lsAssets = new List<DalteLorAsset>();
            message = string.Empty;

            try
            {
                filters = new string[15];
                // Parameter s3 fills filters[2], up to s15, which fills filters[14]. Each % and _
                // is wrapped in brackets so LIKE matches it literally; for example "a_b" becomes
                // "a[_]b".
                for (i = 3; i < 16; i++)
                {
                    filters[i - 1] = (context.Request["s" + i] ?? "").Replace("%", "[%]").Replace("_", "[_]");
                    if (!string.IsNullOrEmpty(context.Request["s" + i]))
                    {
                        hasFilters = true;
                    }
                }
                

                var sqlStat = "";
                
                // s1 and s2 are parsed to int before being placed in the SQL text; "-1" or an
                // empty value means no filter.
                if (!string.IsNullOrEmpty(context.Request["s1"]) && context.Request["s1"] != "-1")
                {
                    sqlStat = " AND tblDalteLorAsset.PartofDomain = " + int.Parse(context.Request["s1"]);
                    hasFilters = true;
                }
                if (!string.IsNullOrEmpty(context.Request["s2"]) && context.Request["s2"] != "-1")
                {
                    sqlStat += " AND tblDalteLorAsset.Status = " + int.Parse(context.Request["s2"]);
                    hasFilters = true;
                }
                
                // Each text filter is wrapped in % for a contains match, so an empty filter
                // becomes "%%" and matches everything. COALESCE in the WHERE clause lets NULL
                // columns match that too.
                var dbParameters = new[]
                {
                    DB.NewDBParameter("@computer", "%" + filters[2] + "%"),
                    DB.NewDBParameter("@group", "%" + filters[3] + "%"),
                    DB.NewDBParameter("@computerUnique", "%" + filters[4] + "%"),
                    DB.NewDBParameter("@domain", "%" + filters[6] + "%"),
                    DB.NewDBParameter("@userName", "%" + filters[7] + "%"),
                    DB.NewDBParameter("@lastKnownIP", "%" + filters[8] + "%"),
                    DB.NewDBParameter("@oscode", "%" + filters[9] + "%"),
                    DB.NewDBParameter("@sp", "%" + filters[10] + "%"),
                    DB.NewDBParameter("@description", "%" + filters[11] + "%")
                };

                // Rows with Status 2 are always excluded, whatever the filters are.
                var filterString = @" WHERE 
                                        COALESCE(tblDalteLorGroup.Name,'') LIKE @group AND
                                        COALESCE(tblDalteLorAsset.ComputerUnique,'') LIKE @computerUnique AND
                                        COALESCE(tblAssets.AssetName,'') LIKE @computer AND 
                                        COALESCE(tblAssets.Domain,'') LIKE @domain AND 
                                        COALESCE(tblAssets.UserName,'') LIKE @userName  AND 
                                        COALESCE(tblAssets.IPAddress,'') LIKE @lastKnownIP AND                                         
                                        COALESCE(tblOperatingsystem.Caption,'') LIKE @oscode AND 
                                        COALESCE(Cast(tblAssets.SP as nvarchar),'') LIKE @sp AND 
                                        COALESCE(tblAssets.Description,'') LIKE @description" + sqlStat +
                                    @" AND tblDalteLorAsset.Status <> " + 2;
                var sqlQuery = @"SELECT tblDalteLorAsset.DalteLorAssetID,
                                        tblDalteLorAsset.AssetID,
                                        tblDalteLorAsset.DalteLorGroupID,
                                        tblDalteLorAsset.Status, 
                                        tblAssets.AssetName AS Computer,
                                        tblDalteLorGroup.Name AS DalteLorGroupName,
                                        tblDalteLorAsset.ComputerUnique AS ComputerUnique,
                                        tblAssets.Domain,
                                        tblAssets.UserName,
                                        tblAssets.IPAddress AS LastknownIP,
                                        tblOperatingsystem.Caption AS OScode,
                                        tblAssets.SP,
                                        tblAssets.Description,
                                        tblAssets.LastDalteLor
                            FROM tblDalteLorAsset 
                                LEFT OUTER JOIN tblDalteLorGroup ON tblDalteLorGroup.DalteLorGroupID = tblDalteLorAsset.DalteLorGroupID 
                                LEFT JOIN tblAssets on tblAssets.AssetID = tblDalteLorAsset.AssetID 
                                LEFT OUTER JOIN tblOperatingsystem ON tblDalteLorAsset.AssetID = tblOperatingsystem.AssetID " + filterString +
                                @" ORDER BY ";



                  sqlQuery += BuildOrderBy(sort, order);

                // The offset is page*rPP - rPP; for example, page 3 with 100 rows per page skips
                // 200 rows and takes 100.
                dsLsAssets = DB.ExecuteDataset(sqlQuery, page*rPP - rPP, rPP, dbParameters);
                 
                // The unpaged run supplies the total row count and the rows for the in-memory date
                // filter.
                var dt = DB.ExecuteDataset(sqlQuery, dbParameters);
                total = dt.Rows.Count;
                //filter on date
                if (!string.IsNullOrEmpty(filters[5]))
                {
                    // filters[5] comes from s6 and holds the LastDalteLor date condition. The
                    // condition is applied to the full result, and the total then counts only
                    // matching rows.
                    var rows = dt.Select(SqlUtils.GetSqlDateCondition(filters[5], "LastDalteLor"));
                    total = rows.Length;

                    var pageRows = rows.Skip(page*rPP - rPP).Take(rPP).ToArray();
                    // The date-filtered page replaces the SQL page; with no matching rows, an
                    // empty table with the same columns is used.
                    dsLsAssets = Optimized.ArrayAny(pageRows) ? pageRows.CopyToDataTable() : dsLsAssets.Clone();
                }

                if (dsLsAssets.Rows.Count > 0)
                {
                    lsAssets = Utils.DataTableToList<DalteLorAsset>(dsLsAssets);
                }
                else if (!hasFilters)
                {
                    // With no rows and no filters at all, one placeholder asset with an empty Guid
                    // id is returned instead of an empty list.
                    lsAssets.Add(new DalteLorAsset
                    {
                        DalteLorAssetID = Guid.Empty
                    });
                }
            }
            catch (Exception ex)
            {
                var ret = new JsReturnObject();

                // CustomException is not logged, but every exception's message is passed back
                // through message.
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                message = ex.Message;
            }

            // The list is returned even after an error: it is empty, or the placeholder or
            // converted rows if they were reached, and total is whatever was counted before the
            // failure.
            return new DalteLorAssetList(lsAssets, total, sort, order, page);
        }
    
    private static string BuildOrderBy(int sort, string order)
        {
            // A sort key missing from the map falls back to key 0.
            var query = GroupOrderList.ContainsKey(sort) ? GroupOrderList[sort] : GroupOrderList[0];
            string sortingOrder;
            // Only "asc" and "desc" are recognised after trimming, and anything else sorts
            // ascending. For example, sort 3 with "desc" gives "Computer DESC, dalteLorAssetID
            // DESC".
            switch ((order ?? "").Trim())
            {
                case "asc": sortingOrder = "ASC";
                    break;
                case "desc": sortingOrder = "DESC";
                    break;
                default: sortingOrder = "ASC";
                    break;
            }

            // The asset id is added as a tie-breaker in the same direction, so rows with equal
            // sort values keep a stable order from one page to the next.
            query += " " + sortingOrder;

            //Make sure there is a constant sort (always include id's sort at least)
            if (!query.Contains("dalteLorAssetID"))
                query += ", dalteLorAssetID " + sortingOrder;

            return query;
        }
    }
}
