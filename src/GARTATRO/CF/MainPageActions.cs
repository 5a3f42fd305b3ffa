/*
 * Handles the configuration page's news and report requests. Load checks the EditConfiguration
 * permission, then picks a handler from the request's action value. Each handler reads its inputs
 * from the current request, changes htblnews or htblreports, and tells NewsController or
 * HDReportController about the changed row. It then writes a JsReturnObject as JSON to the
 * response, with Error and Emsg set on failure. The add and edit cases only change data on
 * postback; a non-postback edit instead loads the row's text or query into the caller's data
 * table, and an unknown action does nothing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using System.Web.UI;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Extensions;
using GARTATRO.WS.Exclude;
using Vereyon.Web;

namespace GARTATRO.CF
{
    public class MainPageActions
    {
        public MainPageActions()
        {
        }

        /// <summary>
        /// Load assigns data only in the non-postback editnews and editreport cases, so for every
        /// other action the caller's table is left as it was. The permission check runs before any
        /// action is dispatched.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref DataTable data)
        {
            HttpContext context = HttpContext.Current;
            // The page is taken from the current handler, so these methods only work while an
            // ASP.NET Page is handling the request; each handler writes its reply through it.
            Page page = (Page)HttpContext.Current.Handler;

            User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            // The action is read through the Request indexer, which searches the query string,
            // form, cookies and server variables in turn.
            string returnValue = context.Request["action"];
            switch (returnValue)
            {
                case "tblnews":
                    NewsDescription();
                    break;

                case "SELECTtblnews":
                    TblnewsIconChange();
                    break;

                case "deletenews":
                    DeleteNews();
                    break;

                case "addnews":
                    // Only a postback inserts; a plain page load with action addnews falls through
                    // without writing any reply.
                    if (page.IsPostBack)
                        AddNews();
                    break;

                case "editnews":
                    if (page.IsPostBack)
                    {
                        EditNews();
                    }
                    else
                    {
                        // On a first load, the stored news text for row id is fetched so the page
                        // can fill its editor. The id is passed as the raw request string.
                        data = DB.ExecuteDataset("SELECT [text] FROM htblnews WHERE newsid = @p1", DB.NewDBParameter("@p1", context.Request["id"]));
                    }
                    break;

                case "CHKtblnews":
                    NewsEnabling();
                    break;

                case "newssort":
                    NewsSort();
                    break;

                case "addreport":
                    if (page.IsPostBack)
                        AddReport();
                    break;

                case "editreport":
                    if (page.IsPostBack)
                    {
                        EditReport();
                    }
                    else
                    {
                        // Same pattern as editnews: the query and title of report id are loaded
                        // for the editor when the page is first shown.
                        data = DB.ExecuteDataset("SELECT [query], title FROM htblreports WHERE reportid = @p1", DB.NewDBParameter("@p1", context.Request["id"]));
                    }

                    break;

                case "deletereport":
                    DeleteReport();
                    break;
            }
        }

        /// <summary>
        /// Sets the numeric type of one news row, the value AddNews maps to an icon. It then
        /// refreshes that row in NewsController and logs the change, naming the row by the
        /// description the client sent.
        /// </summary>
        private static void TblnewsIconChange()
        {
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            JsReturnObject returnObj = new JsReturnObject();
            try
            {
                // int.Parse throws on a missing or non-numeric value; the catch turns that into an
                // error reply before the database is touched.
                int type = int.Parse(context.Request["type"]);
                int newsid = int.Parse(context.Request["newsid"]);

                DB.ExecuteNonQuery("UPDATE htblnews SET [type] = @p1 WHERE newsid = @p2", DB.NewDBParameter("@p1", type), DB.NewDBParameter("@p2", newsid));

                NewsController.UpdateNews(newsid);
                LoggingController.InsertLogItem(1,
            "Changed 'Type' of news row '" + context.Request["description"] + "' (News).", User.Current());
            }
            catch (Exception e)
            {
                // The type check is exact, so only exceptions of exactly CustomException skip the
                // file log; a subclass of it is still logged.
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                returnObj.Error = true;
                returnObj.Emsg = e.Message;
            }

            // The reply is written whether or not the update succeeded; the client tells the two
            // apart by Error and Emsg.
            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Replaces one news row's description with the sanitized value and echoes it back as a
        /// single-cell row. On failure, the client's original value is echoed instead.
        /// </summary>
        private static void NewsDescription()
        {
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            try
            {
                int newsid = int.Parse(context.Request["newsid"]);
                string value = HtmlSanitizer.SanitizeHtml(context.Request["value"]);
                // The old description is read before the update, because the log entry records
                // both the previous and the new value.
                string previousValue = (string)DB.ExecuteScalar("Select description from htblnews where newsid = @p2", DB.NewDBParameter("@p2", newsid));
                DB.ExecuteNonQuery("UPDATE htblnews SET description = @p1 WHERE newsid = @p2",
                    DB.NewDBParameter("@p1", value), DB.NewDBParameter("@p2", newsid));

                // The sanitized text is returned rather than the raw input, so the client shows
                // what was actually stored.
                returnObj.AddedRows.Add(new[] { value });

                NewsController.UpdateNews(newsid);

                LoggingController.InsertLogItem(1, "Altered 'news table' row '" + value + "'. (News)", previousValue, value, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;

                //Put the old value back in the table
                returnObj.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// The log names the deleted row by the client-sent description, not by a value read from
        /// the table.
        /// </summary>
        private static void DeleteNews()
        {
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                int newsid = int.Parse(HttpContext.Current.Request["newsid"]);

                DB.ExecuteNonQuery("DELETE FROM htblnews WHERE newsid = @p1", DB.NewDBParameter("@p1", newsid));

                NewsController.DeleteNews(newsid);

                LoggingController.InsertLogItem(3, "Deleted '" + context.Request["description"] + "' row in news table.", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Inserts a news row at the end of the sort order and returns the HTML cells for the new
        /// table row.
        /// </summary>
        private static void AddNews()
        {
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            JsReturnObject returnObj = new JsReturnObject();
            try
            {
                var description = HtmlSanitizer.SanitizeHtml(context.Request["description"]);
                var newstext = HtmlSanitizer.SanitizeHtml(context.Request["addnewstext"]);

                int type = int.Parse(context.Request["type"]);
                // An HTML checkbox posts "on" when ticked and nothing otherwise, so any other
                // value stores 0.
                int enabled = context.Request["enabled"] == "on" ? 1 : 0;

                // A null description, or one whose checksum against chksm fails, skips the insert
                // without raising an error, so the reply is an empty success object.
                if (description != null && General.ValidChecksum(context.Request["chksm"], description))
                {

                    // The new row goes last: its sort is the current maximum plus one, or 1 when
                    // the table is empty. For example, a maximum of 7 gives 8.
                    var sortout = DB.ExecuteDataset("SELECT TOP 1 sort FROM htblnews ORDER BY sort DESC");

                    int insertedId;
                    DB.ExecuteInsert("INSERT htblnews (type, description, text, enabled, sort) VALUES (@p1, @p2, @p3, @p4, @p5)",
                        out insertedId, DB.NewDBParameter("@p1", type), DB.NewDBParameter("@p2", description), DB.NewDBParameter("@p3", newstext),
                        DB.NewDBParameter("@p4", enabled), DB.NewDBParameter("@p5", sortout.Rows.Count > 0 ? int.Parse(sortout.Rows[0][0].ToString()) + 1 : 1));

                    // Builds the type drop-down with the new row's type preselected; it offers
                    // only the values 1, 2, 4 and 5.
                    string interlink = "<select class=\"newstypechange\" title=\"type\">";
                    interlink += "<option value=\"1\" " + (type == 1 ? "selected=\"selected\"" : "") + ">Error</option>";
                    interlink += "<option value=\"2\" " + (type == 2 ? "selected=\"selected\"" : "") + ">Warning</option>";
                    interlink += "<option value=\"4\" " + (type == 4 ? "selected=\"selected\"" : "") + ">Information</option>";
                    interlink += "<option value=\"5\" " + (type == 5 ? "selected=\"selected\"" : "") + ">Other</option></select>";

                    // The cells follow display order: icon, type select, id, description, move
                    // arrows, enabled checkbox, edit link and language link. The icon is chosen by
                    // type: 5 gives blank.png, 2 gives error2.gif, 1 gives bugsmall.gif, and any
                    // other value gives evinformation.png.
                    returnObj.AddedRows.Add(new[] { "<img alt=\"\" src=\"" + General.PathPrefix() + "images/" + (type == 5 ? "blank.png" : (type == 2 ? "error2.gif" : (type == 1 ? "bugsmall.gif" : "evinformation.png"))) + "\"/>", interlink, insertedId.ToString(), description,
                        "<a href=\"#\" class=\"down\" style=\"float: left;\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_down.png\" width=\"16\" height=\"16\"/></a><a href=\"#\" class=\"up\" style=\"float: left;\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_up.png\" width=\"16\" height=\"16\"/></a>",
                        "<input type=\"checkbox\" name=\"newsenabling\" title=\"newsenabling\" " + (enabled == 1 ? "checked=\"checked\"" : "") + "/>",
                        "<a href=\"#\" class=\"editnews\" rel=\"" + insertedId + "\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/edit.png\"/></a>",
                        "<a href=\"#\" class=\"altertextlanguages\" data-type=\"news\" data-id=\"" + insertedId + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>"});

                    NewsController.UpdateNews(insertedId);
                    LoggingController.InsertLogItem(2, "Added '" + description + "' row in news table. (News)", description, User.Current());
                }
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                returnObj.Error = true;
                returnObj.Emsg = e.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Replaces the sanitized text body, not the description. The description is read only so
        /// the log entry can name the row.
        /// </summary>
        private static void EditNews()
        {
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                var text = HtmlSanitizer.SanitizeHtml(context.Request["editnewstext"]);
                int newsid = int.Parse(context.Request["newsid"]);

                string oldValue = (string)DB.ExecuteScalar("Select description from htblnews where newsid = @p2", DB.NewDBParameter("@p2", newsid));

                DB.ExecuteNonQuery("UPDATE htblnews SET text = @p1 WHERE newsid = @p2",
                    DB.NewDBParameter("@p1", text), DB.NewDBParameter("@p2", newsid));

                NewsController.UpdateNews(newsid);
                LoggingController.InsertLogItem(1, "Altered row with description '" + oldValue + "' in news table.", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Stores the posted integer as the enabled value. For the log, Convert.ToBoolean maps 0 to
        /// false and any other value to true.
        /// </summary>
        private static void NewsEnabling()
        {
            int newsid;
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                newsid = int.Parse(context.Request["newsid"]);
                int value = int.Parse(context.Request["newsenabling"]);

                // The old enabled flag and the description are read before the update, so the log
                // entry can show old and new values and name the row.
                bool oldValue = (bool)DB.ExecuteScalar("Select enabled from htblnews where newsid = @p2", DB.NewDBParameter("@p2", newsid));
                string description = (string)DB.ExecuteScalar("Select description from htblnews where newsid = @p2", DB.NewDBParameter("@p2", newsid));

                DB.ExecuteNonQuery("UPDATE htblnews SET enabled = @p1 WHERE newsid = @p2",
                    DB.NewDBParameter("@p1", value), DB.NewDBParameter("@p2", newsid));

                NewsController.UpdateNews(newsid);

                LoggingController.InsertLogItem(1, "Altered 'Enabled' checkbox in news table '" + description + "' row.", oldValue, Convert.ToBoolean(value), User.Current(), "checkbox");
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Inserts a report with its title and query as posted, and returns the cells title, id,
        /// edit link and language link. No log entry is written for reports.
        /// </summary>
        private static void AddReport()
        {
            JsReturnObject returnObj = new JsReturnObject();
            string title;
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                title = context.Request["reporttitle"];
                var newstext = context.Request["text"];

                // This uses the same title and checksum gate as AddNews; on a failed check, the
                // reply is an empty success object.
                if (title != null && General.ValidChecksum(context.Request["chksm"], title))
                {
                    int insertedId;
                    DB.ExecuteInsert("INSERT htblreports (title, [query]) VALUES (@p1, @p2)",
                        out insertedId, DB.NewDBParameter("@p1", title), DB.NewDBParameter("@p2", newstext));

                    returnObj.AddedRows.Add(new[] { title, insertedId.ToString(), "<a href=\"#\" class=\"editreport\" rel=\"" + insertedId + "\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/edit.png\"/></a>",
                        "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"report\" data-id=\"" + insertedId + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>"});
                    HDReportController.UpdateHDReport(insertedId);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Updates the query and title of report id together, then refreshes that report in
        /// HDReportController.
        /// </summary>
        private static void EditReport()
        {
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                var text = context.Request["text"];
                var title = context.Request["title"];
                int id = int.Parse(context.Request["id"]);

                DB.ExecuteNonQuery("UPDATE htblreports SET [query] = @p1, title = @p3 WHERE reportid = @p2",
                    DB.NewDBParameter("@p1", text), DB.NewDBParameter("@p2", id), DB.NewDBParameter("@p3", title));

                // The title is echoed back so the client can update the row's caption.
                returnObj.AddedRows.Add(new[] { title });
                HDReportController.UpdateHDReport(id);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                returnObj.Error = true;
                returnObj.Emsg = ex.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// Deletes the report row, then tells HDReportController to drop its copy.
        /// </summary>
        private static void DeleteReport()
        {
            Page page = (Page)HttpContext.Current.Handler;
            JsReturnObject returnObj = new JsReturnObject();
            try
            {
                int reportid = int.Parse(HttpContext.Current.Request["reportid"]);
                DB.ExecuteNonQuery("DELETE FROM htblreports WHERE reportid = @p1", DB.NewDBParameter("@p1", reportid));
                HDReportController.DeleteHDReport(reportid);
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                returnObj.Error = true;
                returnObj.Emsg = e.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }

        /// <summary>
        /// The ids value is a comma-separated list in the new display order, and each id's sort
        /// becomes its 1-based position. For example, "9,4,6" gives 9 sort 1, 4 sort 2 and 6 sort
        /// 3. Ids not in the list keep their old sort value.
        /// </summary>
        private static void NewsSort()
        {
            JsReturnObject returnObj = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            try
            {
                if (!string.IsNullOrEmpty(context.Request["ids"]))
                {
                    string[] idsplit = context.Request["ids"].Split(',');
                    int count = 1;
                    foreach (var id in idsplit)
                    {
                        // There is one UPDATE per id. A failure midway jumps to the catch, so rows
                        // already updated keep their new sort and UpdateAllNews is not reached.
                        DB.ExecuteNonQuery("UPDATE htblnews SET sort = @p1 WHERE newsid = @p2", DB.NewDBParameter("@p1", count), DB.NewDBParameter("@p2", id));
                        count++;
                    }
                    // All news rows are refreshed once after the loop rather than once per id.
                    NewsController.UpdateAllNews();

                }
                // This is logged even when ids is empty and nothing was changed.
                LoggingController.InsertLogItem(1, "Altered news position (News).", User.Current());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                returnObj.Error = true;
                returnObj.Emsg = e.Message;
            }

            page.Response.Write(returnObj.GetJson());
        }
    }
}
