/*
 * Serves a report viewer in two steps. Report_Load fills the page's values through ref arguments:
 * title, report name, the "@" query parameters, a read-only flag, the change-table list and an
 * asset count. JSON_Load answers the grid's data requests. It resolves the report named by det
 * into a DataTable from one of several sources, normalizes some column names, filters rows by
 * posted form fields, and sorts them by the orderby/order query values. It then slices out one
 * page and turns every visible cell into HTML text. The column-hiding rules appear twice, once for
 * headers and once for cells, and must stay identical so each row has as many cells as there are
 * headers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using HtmlAgilityPack;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Utility;
using GARTATRO.WS.Exclude;

namespace GARTATRO.WS
{
    /// <summary>
    /// Holds no state; both handlers read HttpContext.Current, so they only work while a request is
    /// being processed.
    /// </summary>
    public static class Reportaspx
    {
        /// <summary>
        /// Writes all results into its ref arguments rather than returning them. sender and e are
        /// passed through from the page event unchanged.
        /// </summary>
        public static void Report_Load(System.Object sender, System.EventArgs e, ref string url, ref string title, ref string reportname, ref string dbparams, ref bool isreadonly, ref System.Data.DataTable dschanges, ref int licensedAssets)
        {
            var context = HttpContext.Current;

            // The encoded query string is handed back to the page as url.
            url = Utils.GetEncodedQueryString();
            // Reset first so the flag is only true when one of the rules below sets it.
            isreadonly = false;
            title = context.Request["title"];

            // A case-insensitive match on this one title value is replaced with its fixed casing;
            // any other title is kept as sent.
            if (title != null && title.ToLower().Equals("activesyncdevices"))
            {
                title = "ActiveSyncDevices";
            }

            // det names the report or object to show, and is URL-decoded before it is compared or
            // looked up.
            reportname = context.Server.UrlDecode(context.Request["det"]);
            // Carries every "@" query parameter forward as "&@key=value" text, built by getparams
            // below.
            dbparams = getparams(context.Request);

            // Two det values are pseudo-reports that rewrite the title and report name; any other
            // value passes through unchanged.
            switch (reportname)
            {
                case "all":
                    title = "All reports";
                    isreadonly = true;
                    break;
                case "changes":
                    // The page value, defaulting to Software, is put into the title, and every
                    // character outside the pattern's allowed set is removed. For example,
                    // page=Hard<b> gives "Recent Hardb Changes".
                    title = (Regex.Replace(
                        $"Recent {context.Request["page"] ?? "Software"} Changes", @"[^a-zA-Z0-9-_ ]", ""));
                    // The report name is built from the unfiltered page value, e.g. page=Hardware
                    // gives web50histHardware.
                    reportname = "web50hist" + (context.Request["page"] ?? "Software");
                    isreadonly = true;
                    // Only this branch fills dschanges; for every other det the caller's table is
                    // left as it was.
                    dschanges = DB.ExecuteDataset("SELECT * FROM tsyshisttables ORDER BY Display", true);
                    break;
            }

            // Runs after the switch, so a stored title found here replaces both the request title
            // and the titles set above.
            if (!string.IsNullOrEmpty(reportname))
            {
                // Names that General.IsReport rejects are shown read-only.
                if (!General.IsReport(reportname))
                {
                    isreadonly = true;
                }

                var reportData = DB.ExecuteObject("web50GetReportTitle", true, DB.NewDBParameter("@p1", reportname));

                // When the lookup returns no rows, the title chosen above is kept.
                if (reportData.Rows.Count > 0)
                {
                    title = reportData.Rows[0]["reporttitle"].ToString();
                }
            }
            // Counts assets whose Assettype differs from 208. If the scalar's text is not an
            // integer, int.TryParse sets licensedAssets to 0.
            int.TryParse(DB.ExecuteScalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208", true).ToString(), out licensedAssets);
        }

        /// <summary>
        /// Answers one grid request. The query string supplies det, top (page size), page (1-based
        /// page number), orderby, order and "@" parameters, and the form supplies per-column
        /// filters. It always ends by writing JsReturnObject as JSON: on success Columns, AddedRows
        /// and Emsg hold the header names, page cells and filtered row count; on failure Error is
        /// set and Emsg holds the message.
        /// </summary>
        public static void JSON_Load(System.Object sender, System.EventArgs e)
        {
            DataRow[] rows;
            int i;
            string hyperlink;
            DataTable dt;
            var context = HttpContext.Current;
            bool permission;
            string reportquery;
            var returnobject = new JsReturnObject();
            // The current handler is kept so the JSON can be written to its Response at the end,
            // after any exception has been handled.
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                reportquery = context.Server.UrlDecode(context.Request.QueryString["det"]);
                // A missing or non-numeric top or page makes int.Parse throw. The outer catch then
                // turns that into an error response.
                int pagesize = int.Parse(context.Request.QueryString["top"]);
                int currentpage = int.Parse(context.Request.QueryString["page"]);
                string orderby = "";
                string error = "";
                string where;
                // The "all" listing shares one cache entry. Other reports are keyed by det plus
                // the values of their "@" parameters, appended below.
                string cachekey = (reportquery == "all" ? "dsreports" : reportquery);
                var dbparams = new List<IDbDataParameter>();

                // Collects the "@" parameters for the report query and extends the cache key with
                // their values.
                foreach (string k in context.Request.QueryString.Keys)
                {
                    try
                    {
                        // A key that arrives as "amp;@domain", because the query string held a
                        // literal "&amp;", is treated as "@domain".
                        string key2 = k.Replace("amp;", "");

                        // An empty or null key makes Substring or Replace throw; the empty catch
                        // simply skips that key.
                        if (key2.Substring(0, 1) == "@")
                        {
                            dbparams.Add(DB.NewDBParameter(key2, context.Request.QueryString[k]));
                            // Only the values are appended. For example, det=web50x with @a=1 and
                            // @b=23 gives the key "web50x123".
                            cachekey += context.Request.QueryString[k];
                        }
                    }
                    catch
                    {
                    }
                }

                dt = new DataTable();

                // hd=1 selects a stored helpdesk report query. That path never reads or writes the
                // cache.
                if (context.Request["hd"] != null && context.Request["hd"] == "1")
                {
                    // The SQL text comes from htblreports by report id. If no row is found,
                    // ExecuteScalar's result is null and ToString throws into the outer catch.
                    string query = DB.ExecuteScalar("SELECT query FROM htblreports WHERE reportid = @p1", true, DB.NewDBParameter("@p1", reportquery)).ToString();
                    // Query-string "@" parameters are dropped on this path; only the parameters
                    // added below are sent.
                    dbparams = new List<IDbDataParameter>();

                    // Agents without the AccessAllTickets permission get a team restriction
                    // spliced into any query that touches htblticket columns.
                    if (query.Contains("htblticket.") && User.Current().IsAgent() && !User.Current().IsInRole(Permission.AccessAllTickets))
                    {
                        int teamLimit = 0;
                        // res[0] is the SQL fragment to insert and res[1] is the list of
                        // parameters it needs.
                        object[] res = HelpdeskActions.GetTeamLimitation(ref teamLimit);
                        // Positions are searched in a lowercase copy so that "GROUP BY" and "Order
                        // By" match as well.
                        int groupByIndex = query.ToLower().IndexOf("group by");
                        int orderByIndex = query.ToLower().IndexOf("order by");
                        
                        // The fragment goes before GROUP BY if present, otherwise before ORDER BY,
                        // otherwise at the end. For example, "SELECT … WHERE x GROUP BY y" becomes
                        // "SELECT … WHERE x<fragment> GROUP BY y". A match at position 0 counts as
                        // absent.
                        if (groupByIndex > 0)
                        {
                            query = query.Substring(0, groupByIndex) + res[0].ToString() + " " + query.Substring(groupByIndex, (query.Length - groupByIndex));
                        }
                        else if (orderByIndex > 0)
                        {
                            query = query.Substring(0, orderByIndex) + res[0].ToString() + " " + query.Substring(orderByIndex, (query.Length - orderByIndex));
                        }
                        else
                        {
                            query = query + res[0].ToString();
                        }

                        // The limitation's parameter list replaces the empty list, so the
                        // fragment's parameters are sent along with the user and agent ids.
                        dbparams = (List<IDbDataParameter>) res[1];
                        dbparams.Add(DB.NewDBParameter("@uid", User.Current().UserID));
                        dbparams.Add(DB.NewDBParameter("@aid", User.Current().AgentID));
                    }

                    // Every helpdesk query receives the current user and agent ids, whether or not
                    // the team limitation was applied.
                    dbparams.Add(DB.NewDBParameter("@userid", User.Current().UserID));
                    dbparams.Add(DB.NewDBParameter("@agentid", User.Current().AgentID));

                    // Called with the final SQL text, including any spliced fragment, before it is
                    // executed.
                    DB.CheckIfReportIsAllowed(query);

                    if (error == "")
                    {
                        dt = DB.ExecuteDataset(query, true, dbparams.ToArray());
                    }
                }
                else
                {
                    // Only the dynamicGroup and "all" branches reuse a cached table. Ordinary
                    // reports are run again on every request, even when an entry exists.
                    dt = HttpContext.Current.Cache[cachekey] as DataTable;
                    // A dynamicGroup request without @assetgroupid falls through to the
                    // report/object branch below.
                    if (reportquery == "dynamicGroup" && context.Request.QueryString["@assetgroupid"] != null)
                    {
                        // The table is rebuilt when nothing is cached, the cached table has no
                        // columns, or cache=0 forces a refresh.
                        if (dt == null || dt.Columns.Count == 0 || context.Request.QueryString["cache"] == "0")
                        {
                            dt = DynamicGroup.Querybuilder(context.Request.QueryString["@assetgroupid"]);
                        }
                    }
                    else if (reportquery == "all")
                    {
                        // Same rebuild rule as above, applied to the list of all reports.
                        if (dt == null || dt.Columns.Count == 0 || context.Request.QueryString["cache"] == "0")
                        {
                            dt = DB.ExecuteDataset("SELECT Reporttitle, Reportquery, Total, created, CreatedBy, LastChanged, ChangedBy FROM tsysreports order by reporttitle asc", true);
                        }
                    }
                    else
                    {
                        // General.IsReport decides whether det is run as a report or as an object.
                        // Each path first passes its own stored query text to
                        // CheckIfReportIsAllowed.
                        if (General.IsReport(reportquery))
                        {
                            DB.CheckIfReportIsAllowed(DB.GetReportQuery(reportquery));
                            dt = DB.ExecuteReport(reportquery, out error, true, dbparams.ToArray());
                        }
                        else
                        {
                            DB.CheckIfReportIsAllowed(DB.GetObjectQuery(reportquery));
                            dt = DB.ExecuteObject(reportquery, out error, true, dbparams.ToArray());
                        }
                    }

                    // A non-empty error text from the report or object call becomes a
                    // CustomException. The outer catch sends that message to the client without
                    // logging it.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        throw new CustomException(error, "");
                    }

                    // Stores the table for five minutes with absolute expiry, overwriting any
                    // earlier entry under the same key.
                    HttpContext.Current.Cache.Insert(cachekey, dt, null, System.DateTime.Now.AddMinutes(5), System.Web.Caching.Cache.NoSlidingExpiration);
                }

                // dt.DefaultView.Table is dt itself. Moving icon to ordinal 0 makes it the first
                // header and the first cell of every row.
                if (dt.DefaultView.Table.Columns["icon"] != null) dt.Columns["icon"].SetOrdinal(0);
                if (dt.DefaultView.Table.Columns["computername"] != null)
                {
                    try
                    {
                        // Later code reads rows[i]["AssetID"] to build asset links, so this column
                        // is renamed to match. If the table already has an AssetID column the
                        // rename throws and is ignored, keeping both columns as they are.
                        dt.DefaultView.Table.Columns["computername"].ColumnName = "AssetID";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["computerunique"] != null)
                {
                    try
                    {
                        // Renamed so the "assetname" case and the sort check below recognize it.
                        dt.DefaultView.Table.Columns["computerunique"].ColumnName = "Assetname";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["assetunique"] != null)
                {
                    try
                    {
                        dt.DefaultView.Table.Columns["assetunique"].ColumnName = "AssetName";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["OSname"] != null)
                {
                    try
                    {
                        // DataTable column lookups fall back to a case-insensitive match, so this
                        // and the following renames only change the casing shown in the header
                        // text.
                        dt.DefaultView.Table.Columns["OSname"].ColumnName = "OSName";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["Lastchanged"] != null)
                {
                    try
                    {
                        dt.DefaultView.Table.Columns["Lastchanged"].ColumnName = "LastChanged";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["DeviceOs"] != null)
                {
                    try
                    {
                        dt.DefaultView.Table.Columns["DeviceOs"].ColumnName = "DeviceOS";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["Username"] != null)
                {
                    try
                    {
                        dt.DefaultView.Table.Columns["Username"].ColumnName = "UserName";
                    }
                    catch
                    {
                    }
                }
                if (dt.DefaultView.Table.Columns["Userdomain"] != null)
                {
                    try
                    {
                        dt.DefaultView.Table.Columns["Userdomain"].ColumnName = "UserDomain";
                    }
                    catch
                    {
                    }
                }

                // check for report total
                DB.UpdateReportTotal(reportquery, dt.Rows.Count);

                where = "";
                // Each entry is one DataTable.Select condition. They are joined with AND, so a row
                // must match every posted filter.
                var filters = new List<string>();

                // Header pass: for each visible column it publishes the header, detects the sort
                // column and collects its filter.
                foreach (DataColumn c in dt.Columns)
                {
                    // These id and label columns only feed links in other columns, so they get
                    // neither a header nor a filter.
                    if (c.ColumnName.ToLower() == "ticketid" || c.ColumnName.ToLower() == "oiddataid" || c.ColumnName.ToLower() == "oid label" || c.ColumnName.ToLower() == "esxiclusterid" || c.ColumnName.ToLower() == "datacenterid")
                    {
                        continue;
                    }
                    // groupid and licenseid are hidden only when tenantid or serverassetid is also
                    // present. The displayname links then use them.
                    if (c.ColumnName.ToLower() == "groupid" && dt.Columns.Contains("tenantid"))
                    {
                        continue;
                    }
                    if (c.ColumnName.ToLower() == "licenseid" && dt.Columns.Contains("tenantid"))
                    {
                        continue;
                    }
                    if (c.ColumnName.ToLower() == "tenantid")
                    {
                        continue;
                    }
                    if (c.ColumnName.ToLower() == "serverassetid")
                    {
                        continue;
                    }
                    if (c.ColumnName.ToLower() == "groupid" && dt.Columns.Contains("serverassetid"))
                    {
                        continue;
                    }
                    if (c.ColumnName.ToLower() == "licenseid" && dt.Columns.Contains("serverassetid"))
                    {
                        continue;
                    }
                    // hyperlink_name_ columns only hold link text for their hyperlink_ partner and
                    // get no header of their own.
                    if (c.ColumnName.ToLower().IndexOf("hyperlink_name") != 0)
                    {
                        // The 10-character "hyperlink_" prefix is removed, so "hyperlink_Ticket"
                        // is shown as "Ticket". image_ columns keep their full name as header.
                        returnobject.Columns.Add(HttpUtility.HtmlEncode(c.ColumnName.ToLower().IndexOf("hyperlink_") == 0 ? c.ColumnName.Substring(10) : c.ColumnName));
                    }

                    // The client sends the header text, so orderby matches the raw value, its
                    // URL-decoded form, or either form with the hyperlink_ or image_ prefix. If
                    // several columns match, the last one wins. Hidden columns are skipped before
                    // this point and can never be chosen.
                    if(context.Request.QueryString["orderby"] == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }
                    else if(context.Server.UrlDecode(context.Request.QueryString["orderby"]) == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }
                    else if("hyperlink_" + context.Request.QueryString["orderby"] == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }
                    else if("hyperlink_" + context.Server.UrlDecode(context.Request.QueryString["orderby"]) == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }
                    else if("image_" + context.Request.QueryString["orderby"] == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }
                    else if("image_" + context.Server.UrlDecode(context.Request.QueryString["orderby"]) == c.ColumnName)
                    {
                        orderby = c.ColumnName;
                    }

                    // Filters arrive as form fields named after the column; an absent field means
                    // no filter on that column.
                    string filter = context.Request.Form[c.ColumnName];

                    // A hyperlink_name_X column also takes the filter posted under X, the header
                    // the user saw. The Substring(15) removes "hyperlink_name_".
                    if (filter == null && c.ColumnName.ToLower().IndexOf("hyperlink_name_") == 0)
                    {
                        filter = context.Request.Form[c.ColumnName.Substring(15)];
                    }

                    if (filter != null)
                    {
                        // Date columns get their condition from SqlUtils.GetSqlDateCondition
                        // instead of a text match.
                        if (c.DataType == System.Type.GetType("System.DateTime"))
                        {
                            string condition = SqlUtils.GetSqlDateCondition(filter, c.ColumnName);
                            filters.Add(condition);
                        }
                        else
                        {
                            // Other columns are compared as text with LIKE. "[" is escaped first
                            // so the brackets added for ', * and % are not escaped again. For
                            // example, "50%" becomes "Convert([Col], System.String) LIKE
                            // '%50[%]%'".
                            filters.Add("Convert([" + c.ColumnName + "], System.String) LIKE '%" + filter.Replace("[", "[[]").Replace("'", "''").Replace("*", "[*]").Replace("%", "[%]") + "%'");
                        }
                    }
                }

                where = string.Join(" AND ", filters.ToArray());
                // Reused for every row to collect that row's cell strings.
                var selectedrows = new List<string>();

                // These column names are sorted with IPAddressComparer instead of as text.
                bool isIP = orderby.ToUpper() == "IP" || orderby.ToLower() == "ip address" || orderby.ToLower() == "ipaddress" || orderby.ToLower() == "ipstart" || orderby.ToLower() == "ipend" || orderby.ToLower() == "ipv4" || orderby.ToLower() == "subnetmask" || orderby.ToLower() == "broadcast" || orderby.ToLower() == "defaultipgateway" || orderby.ToLower() == "dhcpserver" || orderby.ToLower() == "ifipaddress" || orderby.ToLower() == "ifmask" || orderby.ToLower() == "subnet";
                bool isAssetname = orderby.ToLower() == "assetname";

                // With no filters, where is empty and Select returns every row. The order value
                // must be exactly "desc" or "asc" for any sorting to happen.
                if (context.Request.QueryString["order"] == "desc")
                {
                    if (isIP)
                        rows = dt.Select(where).OrderByDescending(row => row[orderby], new IPAddressComparer()).ToArray();
                    else if (isAssetname)
                        rows = dt.Select(where).OrderByDescending(row => row[orderby].ToString(), new AssetuniqueComparer()).ToArray();
                    else
                        rows = dt.Select(where, orderby + " desc");
                }
                else if (context.Request.QueryString["order"] == "asc")
                {
                    // Ascending IP order is produced by reversing the descending order.
                    if (isIP)
                        rows = dt.Select(where).OrderByDescending(row => row[orderby], new IPAddressComparer()).Reverse().ToArray();
                    else if (isAssetname)
                        rows = dt.Select(where).OrderBy(row => row[orderby].ToString(), new AssetuniqueComparer()).ToArray();
                    else
                        rows = dt.Select(where, orderby + " asc");
                }
                else
                {
                    // Without a recognized order value, rows keep the table's own order.
                    rows = dt.Select(where);
                }

                // Counted after filtering, so paging and the total shown reflect only matching
                // rows.
                int totalrows = rows.Length;
                // On success Emsg carries the filtered row count rather than a message.
                returnobject.Emsg = totalrows.ToString();

                // End index, exclusive, capped at the row count. For example, top=25, page=3 and
                // 60 matching rows give a window from 50 to 60 instead of 75.
                int to = (currentpage * pagesize);
                if (to > totalrows)
                    to = totalrows;

                // Checked once per request. Without AccessAssetManagement, most drill-down columns
                // are written as plain encoded text.
                permission = User.Current().IsInRole(Permission.AccessAssetManagement);

                // Continuing the example, i runs 50..59. A page beyond the last row gives a start
                // index at or above to, so no rows are added.
                for (i = (currentpage * pagesize) - pagesize; i <= to - 1; i++)
                {
                    selectedrows.Clear();

                    foreach (DataColumn c in dt.Columns)
                    {
                        // Must skip exactly the columns the header pass skipped, plus
                        // hyperlink_name_ columns, so cells stay aligned with headers.
                        if (c.ColumnName.ToLower() == "ticketid" || c.ColumnName.ToLower().IndexOf("hyperlink_name_") == 0 || c.ColumnName.ToLower() == "oiddataid" || c.ColumnName.ToLower() == "oid label" || c.ColumnName.ToLower() == "esxiclusterid" || c.ColumnName.ToLower() == "datacenterid" || (c.ColumnName.ToLower() == "groupid" && dt.Columns.Contains("tenantid")) || (c.ColumnName.ToLower() == "licenseid" && dt.Columns.Contains("tenantid")) || c.ColumnName.ToLower() == "tenantid" || c.ColumnName.ToLower() == "serverassetid" || (c.ColumnName.ToLower() == "groupid" && dt.Columns.Contains("serverassetid")) || (c.ColumnName.ToLower() == "licenseid" && dt.Columns.Contains("serverassetid")))
                        {
                            continue;
                        }

                        // Cleared per cell. Cases that only break, or that fail their column
                        // checks, leave an empty cell rather than a missing one.
                        hyperlink = "";

                        try
                        {
                            if (c.ColumnName.ToLower().IndexOf("hyperlink_") == 0)
                            {
                                //link
                                string name = "undefined";
                                try
                                {
                                    // Link text comes from the matching hyperlink_name_ column. If
                                    // that column is missing, the text stays "undefined".
                                    name = rows[i]["hyperlink_name_" + c.ColumnName.Substring(10)].ToString();
                                }
                                catch
                                {
                                }
                                // A leading "/" is replaced by General.PathPrefix(). An empty
                                // value makes Substring throw, and the catch below then shows the
                                // raw, encoded value.
                                string link = (rows[i][c.ColumnName].ToString().Substring(0, 1) == "/" ? General.PathPrefix() + rows[i][c.ColumnName].ToString().Substring(1) : rows[i][c.ColumnName].ToString());

                                // Each value after "=" is URL-encoded up to the next "&". For
                                // example, "P/x.aspx?det=a b&title=t" becomes
                                // "P/x.aspx?det=a+b&title=t".
                                string[] v = link.Split('=');
                                link = v[0];

                                for (int j = 1; j < v.Length; j++)
                                {
                                    string[] d = v[j].Split('&');
                                    link += "=" + HttpUtility.UrlEncode(d[0]);
                                    if (d.Length > 1) link += "&" + d[1];
                                }

                                hyperlink = "<a target=\"_blanc\" href=\"" + link + "\">" + HttpUtility.HtmlEncode(name) + "</a>";
                            }
                            else if (c.ColumnName.ToLower().IndexOf("image_") == 0)
                            {
                                //image
                                hyperlink = "<img alt=\"" + HttpUtility.HtmlEncode(rows[i][c.ColumnName]) + "\" width=\"16\" height=\"16\" src=\"" + (rows[i][c.ColumnName].ToString().Contains("http://") || rows[i][c.ColumnName].ToString().Contains("https://") ? "" : General.PathPrefix() + "images/") + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "\" align=\"absbottom\" class=\"center\"/>";
                            }
                            else
                            {
                                // Columns are matched by lowercase name, so the column-name casing
                                // from the query does not matter here.
                                switch (c.ColumnName.ToLower())
                                {
                                    // These id columns only supply ids to the deviceassetname and
                                    // vpcid links and render as empty cells.
                                    case "deviceassetid":
                                        break;
                                    case "assetidvpc":
                                        break;
                                    case "picture":
                                        // Picture values are written without encoding.
                                        hyperlink = rows[i][c.ColumnName].ToString();
                                        break;
                                    case "icon":
                                    case "icon2":
                                        // An empty icon value gives an empty cell instead of an
                                        // img tag pointing at the images folder itself.
                                        if (rows[i][c.ColumnName].ToString() != "")
                                        {
                                            hyperlink = "<img width='10' height='10' valign='top' style='margin-top:2px;margin-bottom:2px' src='" + General.PathPrefix() + "images/" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "' />";
                                        }
                                        else
                                        {
                                            hyperlink = "";
                                        }
                                        break;
                                    case "deviceassetname":
                                        // Links to the asset page using the separate deviceassetid
                                        // column. The shown text is General.GetAssetID applied to
                                        // this cell.
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "asset.aspx?AssetID=" + HttpUtility.UrlEncode(rows[i]["deviceassetid"].ToString()) + "' class='popup' rel='" + HttpUtility.UrlEncode(rows[i]["deviceassetid"].ToString()) + "'>" + context.Server.HtmlEncode(General.GetAssetID(rows[i][c.ColumnName].ToString())) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(General.GetAssetID(rows[i][c.ColumnName].ToString()));
                                        }
                                        break;
                                    case "assetname":
                                    case "assetunique":
                                        // The display text is General.GetAssetID of the cell. If
                                        // that returns "1", the text falls back to the assetname
                                        // column, or to this cell when that column is absent.
                                        string assetname = General.GetAssetID(rows[i][c.ColumnName].ToString());
                                        if (assetname == "1")
                                        {
                                            assetname = dt.Columns.Contains("assetname") ? rows[i]["assetname"].ToString() : rows[i][c.ColumnName].ToString();
                                        }

                                        // Needs an AssetID column, for example one renamed from
                                        // computername above. Without it the lookup throws and the
                                        // cell falls back to plain encoded text.
                                        hyperlink = "<a href='" + General.PathPrefix() + "asset.aspx?AssetID=" + HttpUtility.UrlEncode(rows[i]["AssetID"].ToString()) + "' class='popup' rel='" + HttpUtility.UrlEncode(rows[i]["AssetID"].ToString()) + "'>" + context.Server.HtmlEncode(assetname) + "</a>";
                                        break;
                                    case "not scanned":
                                        // The cell's own value is ignored; every row shows the
                                        // same label.
                                        hyperlink = "<span class='lred'>Not scanned</span>";
                                        break;
                                    case "domain":
                                        // Same pattern as in most cases below: with permission, a
                                        // drill-down link to report.aspx with det, an "@"
                                        // parameter and a title; without it, HTML-encoded text.
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50getdomain&title=Computers%20in%20domain%20" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;@domain=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "'> " + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "software":
                                        if (permission)
                                        {
                                            // The link also reads the version column, so a table
                                            // with software but no version column falls back to
                                            // plain text through the catch.
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindSoftwareFull&amp;@soft=" + HttpUtility.UrlEncode(rows[i]["software"].ToString()) + "&amp;@v=" + HttpUtility.UrlEncode(rows[i]["version"].ToString()) + "&amp;title=Software+report+for+" + HttpUtility.UrlEncode(rows[i]["software"].ToString()) + "'>" + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "linux software":
                                        // These two OS-specific software columns link even without
                                        // asset-management permission.
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindSoftwareFullLinux&amp;@soft=" + HttpUtility.UrlEncode(rows[i]["linux software"].ToString()) + "&amp;title=Software+report+for+" + HttpUtility.UrlEncode(rows[i]["linux software"].ToString()) + "'>" + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        break;
                                    case "mac software":
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindSoftwareFullMac&amp;@soft=" + HttpUtility.UrlEncode(rows[i]["mac software"].ToString()) + "&amp;title=Software+report+for+" + HttpUtility.UrlEncode(rows[i]["mac software"].ToString()) + "'>" + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        break;
                                    case "version":
                                        if (permission)
                                        {
                                            // The report name and the @soft source are picked by
                                            // which software column exists: the first of the two
                                            // OS-specific columns found, otherwise Software. The
                                            // version is appended to the title after a "+".
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindSoftwareFull" + (dt.Columns.Contains("Linux Software") ? "Linux" : (dt.Columns.Contains("Mac Software") ? "Mac" : "")) + "Version&amp;@soft=" + HttpUtility.UrlEncode(rows[i][(dt.Columns.Contains("Linux Software") ? "Linux Software" : (dt.Columns.Contains("Mac Software") ? "Mac Software" : "Software"))].ToString()) + "&amp;@v=" + HttpUtility.UrlEncode(rows[i]["version"].ToString()) + "&amp;title=Software+report+for+" + HttpUtility.UrlEncode(rows[i][(dt.Columns.Contains("Linux Software") ? "Linux Software" : (dt.Columns.Contains("Mac Software") ? "Mac Software" : "Software"))].ToString()) + "+" + HttpUtility.UrlEncode(rows[i]["version"].ToString()) + "'>" + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "username":
                                        // Shown as text only; the user link is built from the
                                        // displayname column instead.
                                        hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        break;
                                    case "userdomain":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50findusersbydomain&amp;@domain=" + HttpUtility.UrlEncode(rows[i]["userdomain"].ToString()) + "&amp;title=Users+in+domain+" + HttpUtility.UrlEncode(rows[i]["userdomain"].ToString()) + "'> " + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "displayname":
                                        // The user popup link is used only when both username and
                                        // userdomain are filled in and are not the
                                        // Unauthenticated/".." pair.
                                        if (permission && dt.Columns.Contains("userdomain") && dt.Columns.Contains("username") && !string.IsNullOrEmpty(rows[i]["userdomain"].ToString()) && !string.IsNullOrEmpty(rows[i]["username"].ToString()) && !(rows[i]["username"].ToString() == "Unauthenticated" && rows[i]["userdomain"].ToString() == ".."))
                                        {
                                            hyperlink = $"<a class='popup' style='color: #0084B4;' rel='u||{ HttpUtility.UrlEncode(rows[i]["userdomain"].ToString()) }||{ HttpUtility.UrlEncode(rows[i]["username"].ToString()) }' href='{General.PathPrefix()}user.aspx?username={HttpUtility.UrlEncode(rows[i]["username"].ToString())}&amp;userdomain={HttpUtility.UrlEncode( rows[i]["userdomain"].ToString())}'> { context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) }</a>";
                                            break;
                                        }

                                        // Otherwise the first group or license link whose id
                                        // column pair exists is used. These links do not check
                                        // permission.
                                        if (dt.Columns.Contains("groupid") && dt.Columns.Contains("tenantid"))
                                        {
                                            hyperlink = "<a href=\"" + General.PathPrefix() + "Report/report.aspx?det=web50Office365Group&title=Office365%20Group:%20" + HttpUtility.UrlEncode(rows[i]["displayname"].ToString()) + "&@groupid=" + HttpUtility.UrlEncode(rows[i]["groupid"].ToString()) + "\" title=\"" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "</a>";
                                            break;
                                        }

                                        if (dt.Columns.Contains("licenseid") && dt.Columns.Contains("tenantid"))
                                        {
                                            hyperlink = "<a href=\"" + General.PathPrefix() + "Report/report.aspx?det=web50Office365LicenseUsers&title=Users%20With%20License:%20" + HttpUtility.UrlEncode(rows[i]["displayname"].ToString()) + "&@id=" + HttpUtility.UrlEncode(rows[i]["licenseid"].ToString()) + "\" title=\"" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "</a>";
                                            break;
                                        }

                                        if (dt.Columns.Contains("groupid") && dt.Columns.Contains("serverassetid"))
                                        {
                                            hyperlink = "<a href=\"" + General.PathPrefix() + "Report/report.aspx?det=web50ExchangeGroup&title=Exchange%20Group:%20" + HttpUtility.UrlEncode(rows[i]["displayname"].ToString()) + "&@groupid=" + HttpUtility.UrlEncode(rows[i]["groupid"].ToString()) + "\" title=\"" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "</a>";
                                            break;
                                        }

                                        if (dt.Columns.Contains("licenseid") && dt.Columns.Contains("serverassetid"))
                                        {
                                            hyperlink = "<a href=\"" + General.PathPrefix() + "Report/report.aspx?det=web50ExchangeLicense&title=Exchange%20License:%20" + HttpUtility.UrlEncode(rows[i]["displayname"].ToString()) + "&@id=" + HttpUtility.UrlEncode(rows[i]["licenseid"].ToString()) + "\" title=\"" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["displayname"].ToString()) + "</a>";
                                            break;
                                        }
                                        // No link applies, so the display name is shown as encoded
                                        // text.
                                        hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        break;
                                    case "publisher":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindSoftwareByPublisher&amp;@publisher=" + HttpUtility.UrlEncode(rows[i]["publisher"].ToString()) + "&amp;title=Software+by+publisher+" + HttpUtility.UrlEncode(rows[i]["publisher"].ToString()) + "'> " + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "message":
                                        // Line breaks are turned into <br> after encoding, so the
                                        // inserted tags are kept. A blank line pair becomes one
                                        // tag: "a\r\n\r\nb\nc" gives "a<br>b<br>c".
                                        hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()).Replace("\r\n\r\n", "<br>").Replace("\n", "<br>");
                                        break;
                                    case "source":
                                        // Removes the fixed prefix wherever it occurs before
                                        // encoding, shortening the source names.
                                        hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString().Replace("Microsoft-Windows-", ""));
                                        break;
                                    case "ou":
                                        // Adds a space after each comma so long OU paths can wrap
                                        // in the grid.
                                        hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString().Replace(",", ", "));
                                        break;
                                    case "vendor":
                                        if (permission)
                                        {
                                            // The link takes its value from the Manufacturer
                                            // column, not from vendor. A table without
                                            // Manufacturer falls back to plain text.
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50findallbyvendor&amp;@vendor=" + HttpUtility.UrlEncode(rows[i]["Manufacturer"].ToString()) + "&amp;title=Computer+vendor+" + HttpUtility.UrlEncode(rows[i]["Manufacturer"].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "iplocation":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50get1iplocation&amp;@iplocation=" + HttpUtility.UrlEncode(rows[i]["iplocation"].ToString()) + "&amp;title=IP+Location+" + HttpUtility.UrlEncode(rows[i]["iplocation"].ToString()) + "'> " + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "model":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50findbymodel&amp;@model=" + HttpUtility.UrlEncode(rows[i]["model"].ToString()) + "&amp;title=Computer+model+" + HttpUtility.UrlEncode(rows[i]["model"].ToString()) + "'>" + context.Server.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "manufacturer":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50findallbyvendor&amp;@vendor=" + HttpUtility.UrlEncode(rows[i]["Manufacturer"].ToString()) + "&amp;title=Computer+vendor+" + HttpUtility.UrlEncode(rows[i]["Manufacturer"].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "reporttitle":
                                        // Used by the "all" listing. A row with an empty
                                        // reportquery shows only its title as text.
                                        if (permission && rows[i]["reportquery"].ToString() != "")
                                        {
                                            hyperlink = "<a class='replink' href='" + General.PathPrefix() + "Report/report.aspx?det=" + HttpUtility.UrlEncode(rows[i]["reportquery"].ToString()) + "&amp;title=" + context.Server.HtmlEncode(HttpUtility.UrlEncode(rows[i]["Reporttitle"].ToString())) + "' id='name" + HttpUtility.HtmlEncode(rows[i]["reportquery"].ToString()) + "' >" + HttpUtility.HtmlEncode(rows[i]["Reporttitle"]) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "total":
                                        // In the "all" listing, a stored total of -1 is shown as
                                        // the word "error".
                                        if (context.Request.QueryString["det"] == "all" && rows[i]["total"].ToString() == "-1")
                                        {
                                            hyperlink = "error";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i]["total"].ToString());
                                        }
                                        break;
                                    case "package":
                                        // The link id comes from the PackageID column, while the
                                        // text is this column's value.
                                        hyperlink = "<a class='darkBlueText' href='" + General.PathPrefix() + "deployment/default.aspx?packageID=" + HttpUtility.UrlEncode(rows[i]["PackageID"].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName]) + "</a>";
                                        break;
                                    case "ticket":
                                        // Needs the hidden ticketid column for both the popup rel
                                        // and the link.
                                        hyperlink = "<a class='popup' style='color: #0084B4;' rel='hdi||" + HttpUtility.HtmlEncode(rows[i]["ticketid"].ToString()) + "' href='" + General.PathPrefix() + "helpdesk/Ticket.aspx?tid=" + HttpUtility.UrlEncode(rows[i]["ticketid"].ToString()) + "'>" + context.Server.HtmlEncode(General.GetAssetID(rows[i][c.ColumnName].ToString())) + "</a>";
                                        break;
                                    case "email":
                                        // The address is HTML-encoded into a mailto link, and the
                                        // text goes through General.GetAssetID.
                                        hyperlink = "<a style='color: #1D72AA;' href='mailto:" + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "'>" + context.Server.HtmlEncode(General.GetAssetID(rows[i][c.ColumnName].ToString())) + "</a>";
                                        break;
                                    case "licensed product":
                                        if (permission)
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50scannedlicensekeysproduct&amp;@product=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;title=Scanned+License+Keys:+" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "osname":
                                    case "os":
                                        if (permission)
                                        {
                                            // The value "not scanned", in any casing, links to a
                                            // fixed report with no parameter. Any other value
                                            // links to the by-OS report.
                                            string q = (rows[i][c.ColumnName].ToString().ToLower() == "not scanned" ? "web50neverscannedOS&amp;title=Never+scanned+OS" : "Web50getdevicebyos&amp;@os=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;title=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "+assets");

                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=" + q + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "sql server edition":
                                        if (permission)
                                        {
                                            // The title is built from the encoded edition after a
                                            // literal "edition: ".
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50scannedqlserversedition&amp;@edition=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;title=Scanned+SQL+Servers,+edition: " + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName]) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "sql server license":
                                        // The license link also needs the edition column; without
                                        // it the license is plain text.
                                        if (permission && dt.Columns.Contains("sql server edition"))
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50scannedqlserverslicense&amp;@edition=" + HttpUtility.UrlEncode(rows[i]["sql server edition"].ToString()) + "&amp;@license=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;title=Scanned+SQL+Servers,+edition: " + HttpUtility.UrlEncode(rows[i]["sql server edition"].ToString()) + ",+license: " + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i][c.ColumnName]) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "build":
                                        // The OS text comes from the os column, or else osname. If
                                        // neither exists, the lookup throws and the cell falls
                                        // back to plain text.
                                        string os = (rows[i].Table.Columns.Contains("os") ? rows[i]["os"].ToString() : rows[i]["osname"].ToString());
                                        if (!string.IsNullOrEmpty(os) && !string.IsNullOrEmpty(rows[i]["build"].ToString()))
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50GetOSBuild&amp;@OS=" + HttpUtility.UrlEncode(os) + "&amp;@build=" + HttpUtility.UrlEncode(rows[i]["build"].ToString()) + "&amp;title=" + HttpUtility.UrlEncode(os) + "+computers+with+build+" + HttpUtility.UrlEncode(rows[i]["build"].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i]["build"]) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "os version":
                                        // Unlike build, a table without either OS column gives an
                                        // empty OS text here instead of throwing.
                                        string os2 = rows[i].Table.Columns.Contains("os") ? rows[i]["os"]?.ToString() : (rows[i].Table.Columns.Contains("osname") ? rows[i]["osname"]?.ToString() : string.Empty);

                                        // With OS text and a version, the link is an OS-version
                                        // report. Without OS text, a filled "os name" column with
                                        // permission selects the mobile OS-version report. The &
                                        // evaluates both sides, so a missing "os name" column
                                        // throws into the catch below.
                                        if (!string.IsNullOrEmpty(os2) && !string.IsNullOrEmpty(rows[i]["os version"].ToString()))
                                        {
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50GetOSVersion&amp;@OS=" + HttpUtility.UrlEncode(os2) + "&amp;@version=" + HttpUtility.UrlEncode(rows[i]["os version"].ToString()) + "&amp;title=" + HttpUtility.UrlEncode(os2) + "+computers+with+OS+version+" + HttpUtility.UrlEncode(rows[i]["os version"].ToString()) + "'>" + HttpUtility.HtmlEncode(rows[i]["os version"]) + "</a>";
                                        }
                                        else if (!string.IsNullOrWhiteSpace(rows[i]["os name"]?.ToString()) & permission)
                                        {
                                            string osname = rows[i]["os name"].ToString();
                                            string osversion = rows[i]["os version"].ToString();
                                            hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindAndroidOsVersion&amp;@osname=" + HttpUtility.UrlEncode(osname) + "&amp;@osversion=" + HttpUtility.UrlEncode(osversion) + "&amp;title=Os%20name%20report%20for%20" + HttpUtility.UrlEncode(osname) + "%20with%20version%20" + HttpUtility.UrlEncode(osversion) + "'>" + HttpUtility.UrlEncode(osversion) + "</a>";
                                        }
                                        else
                                        {
                                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        }
                                        break;
                                    case "oid":
                                        // With label L and value V the text is "L (V)". Without a
                                        // label the text is just V, and @label is sent empty.
                                        string label = rows[i].Table.Columns.Contains("oid label") ? rows[i]["oid label"].ToString() : "";
                                        string key2 = string.IsNullOrEmpty(label) ? rows[i][c.ColumnName].ToString() : label + " (" + rows[i][c.ColumnName].ToString() + ")";
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=web50OIDAssets&amp;@label=" + HttpUtility.UrlEncode(label) + "&amp;@key=" + HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) + "&amp;title=OID%20Data%20of:%20" + HttpUtility.UrlEncode(key2) + "' title='OID&nbsp;Data&nbsp;of:&nbsp;" + HttpUtility.HtmlEncode(key2) + "'>" + HttpUtility.HtmlEncode(key2) + "</a>";
                                        break;
                                    case "esxicluster":
                                        // The cluster link is used only when the hidden
                                        // esxiclusterid column has a value; otherwise the name is
                                        // shown as text.
                                        string esxiclusterid = rows[i]["esxiclusterid"].ToString();
                                        hyperlink =
                                            string.IsNullOrEmpty(esxiclusterid)
                                                ? HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString())
                                                : "<a href='" + General.PathPrefix() +
                                                  "Report/report.aspx?det=web50clusteresxis&amp;@clusterid=" +
                                                  HttpUtility.UrlEncode(esxiclusterid) +
                                                  "&amp;title=ESXi%20hosts%20in%20cluster:%20" +
                                                  HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) +
                                                  "'>" +
                                                  HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        break;
                                    case "datacenter":
                                        // Same rule as the cluster column, using the hidden
                                        // datacenterid.
                                        string datacenterid = rows[i]["datacenterid"].ToString();
                                        hyperlink =
                                            string.IsNullOrEmpty(datacenterid)
                                                ? HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString())
                                                : "<a href='" + General.PathPrefix() +
                                                  "Report/report.aspx?det=web50datacenteresxis&amp;@datacenterid=" +
                                                  HttpUtility.UrlEncode(datacenterid) +
                                                  "&amp;title=ESXi%20hosts%20in%20datacenter:%20" +
                                                  HttpUtility.UrlEncode(rows[i][c.ColumnName].ToString()) +
                                                  "'>" +
                                                  HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString()) + "</a>";
                                        break;
                                    case "organization":
                                        // Without a tenantid column the cell stays empty.
                                        if (!dt.Columns.Contains("tenantid"))
                                        {
                                            break;
                                        }
                                        hyperlink = "<a href=\"" + General.PathPrefix() + "Software/OrganizationOffice365.aspx?tenantid=" + HttpUtility.UrlEncode(rows[i]["tenantid"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["organization"].ToString()) + "</a>";
                                        break;
                                    case "app name":
                                        // Without permission these mobile app and OS columns stay
                                        // empty instead of falling back to text.
                                        if (!permission)
                                        {
                                            break;
                                        }
                                        string appname = rows[i]["app name"].ToString();
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindAndroidSoftwareFull&amp;@displayname=" + HttpUtility.UrlEncode(appname) + "&amp;title=Application%20report%20for%20" + HttpUtility.UrlEncode(appname) + "'>" + HttpUtility.UrlEncode(appname) + "</a>";
                                        break;
                                    case "app version":
                                        if (!permission)
                                        {
                                            break;
                                        }
                                        // Needs the "app name" column as well; if it is missing
                                        // the lookup throws and the cell shows the plain version
                                        // text.
                                        string version = rows[i]["app version"].ToString();
                                        string name = rows[i]["app name"].ToString();
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindAndroidSoftwareVersionFull&amp;@displayname=" + HttpUtility.UrlEncode(name) + "&amp;@version=" + HttpUtility.UrlEncode(version) + "&amp;title=Application%20report%20for%20" + HttpUtility.UrlEncode(name) + "%20with version%20" + HttpUtility.UrlEncode(version) + "'>" + HttpUtility.UrlEncode(version) + "</a>";
                                        break;
                                    case "os name":
                                        if (!permission)
                                        {
                                            break;
                                        }
                                        string osname2 = rows[i]["os name"].ToString();
                                        hyperlink = "<a href='" + General.PathPrefix() + "Report/report.aspx?det=Web50FindAndroidOsName&amp;@osname=" + HttpUtility.UrlEncode(osname2) + "&amp;title=Os%20name%20report%20for%20" + HttpUtility.UrlEncode(osname2) + "'>" + HttpUtility.UrlEncode(osname2) + "</a>";
                                        break;
                                    case "exchangeserver":
                                        // Without serverassetid the cell stays empty; with it, the
                                        // text links to the server's asset page as a popup.
                                        if (!dt.Columns.Contains("serverassetid"))
                                        {
                                            break;
                                        }
                                        hyperlink = "<a href=\"" + General.PathPrefix() + "AssetExchange.aspx?assetid=" + HttpUtility.UrlEncode(rows[i]["serverassetid"].ToString()) + "&amp;subdet=server\" class=\"popup\" rel=\"" + HttpUtility.UrlEncode(rows[i]["serverassetid"].ToString()) + "\">" + HttpUtility.HtmlEncode(rows[i]["exchangeserver"].ToString()) + "</a>";
                                        break;
                                    case "vpcid":
                                        // The target comes from the hidden AssetIDVPC column, and
                                        // the text from the VpcId column.
                                        hyperlink = "<a href='" +
                                                    General.PathPrefix() +
                                                    "asset.aspx?AssetID=" +
                                                    HttpUtility.UrlEncode(rows[i]["AssetIDVPC"].ToString()) +
                                                    "' class='popup' rel='" +
                                                    HttpUtility.UrlEncode(rows[i]["AssetIDVPC"].ToString()) +
                                                    "'>" +
                                                    HttpUtility.UrlEncode(rows[i]["VpcId"].ToString()) + "</a>";

                                        break;
                                    default:
                                        // Any other column is HTML-encoded text.
                                        hyperlink = context.Server.HtmlEncode(rows[i][c.ColumnName].ToString());
                                        break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure while building a cell, such as a missing partner column
                            // or an empty link value, falls back to the encoded raw value. If this
                            // lookup also fails, the whole request becomes an error response.
                            hyperlink = HttpUtility.HtmlEncode(rows[i][c.ColumnName].ToString());
                        }

                        // Dates replace whatever the switch produced, including links, with the
                        // value formatted by the user's DateTimeFormat. DBNull values keep the
                        // switch result.
                        if (c.DataType == System.Type.GetType("System.DateTime") && rows[i][c.ColumnName] != DBNull.Value)
                        {
                            hyperlink = ((DateTime)rows[i][c.ColumnName]).ToString(User.Current().DateTimeFormat);
                        }

                        // Exactly one string per visible column, in table column order, matching
                        // Columns.
                        selectedrows.Add(hyperlink);
                    }
                    // The array is copied from selectedrows before that list is cleared for the
                    // next row.
                    returnobject.AddedRows.Add(selectedrows.ToArray());
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // CustomException carries report errors meant for the user, so only other
                // exceptions are written to the error log.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                // Emsg now holds the encoded message instead of the row count, and Error tells the
                // client which one it is.
                returnobject.Error = true;
                returnobject.Emsg = HttpUtility.HtmlEncode(ex.Message);
            }

            // Written in every case except a thread abort, whether or not an error occurred.
            page.Response.Write(returnobject.GetJson());
        }

        private static string getparams(HttpRequest c)
        {
            string tmp = "";

            foreach (string k in c.QueryString.Keys)
            {
                try
                {
                    // An empty or null key throws here and is skipped by the empty catch. Unlike
                    // JSON_Load, an "amp;" prefix is not removed, so such keys are not passed on.
                    if (k.Substring(0, 1) == "@")
                    {
                        tmp += "&" + k + "=" + HttpUtility.UrlEncode(c.QueryString[k]);
                    }
                }
                catch
                {
                }
            }
            // Returns an empty string when the query has no "@" keys.
            return tmp;
        }
    }
}
