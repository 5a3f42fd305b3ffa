/*
 * Handles the report editor's AJAX save: Load checks site access and the EditReports permission,
 * then routes the "savereport" action to SaveQuery and writes the JsReturnObject as JSON.
 * SaveQuery validates the title and SQL, caps the row count with Addtop, test-runs the query, then
 * either updates an existing report or creates a new one. Depending on the Application flag
 * "IsSqlServer", a report's SQL is stored as a database view or as a row in tsysDBObjects. Any
 * exception becomes an HTML-encoded error message in the response rather than an HTTP failure.
 */
using ActiveQueryBuilder.Core;
using ActiveQueryBuilder.Web.Server;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using System;
using System.Data;
using System.Web;
using System.Data.SqlServerCe;
using GARTATRO.WS.Exclude;

namespace GARTATRO.WS
{
    public static class EditReportActions
    {
        public static void Load(object sender, EventArgs e)
        {
            // Both checks run before the action is read, so no action is reachable without access
            // and the EditReports role.
            General.CheckWebsiteAccess();
            User.Current().CheckRoleRedirect(Permission.EditReports);
            var page = (System.Web.UI.Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();

            var action = context.Request["action"];
            switch (action)
            {
                case "savereport":
                    SaveQuery(context,page,ref r);
                    break;
            }
            // The response is written for every request; an unknown or missing action returns the
            // JSON of an untouched JsReturnObject.
            page.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Results and errors travel back only through r. When isnew is true, any det sent by the
        /// client is ignored and a new report is always created; Load never passes it, so it stays
        /// false there.
        /// </summary>
        public static void SaveQuery(HttpContext c,System.Web.UI.Page p,ref JsReturnObject r, bool isnew = false)
        {
            var title = HttpUtility.UrlDecode(c.Request["title"]);
            var text = c.Request["query"];
            var det = HttpUtility.UrlDecode(c.Request["det"] ?? "");
            try
            {
                if (string.IsNullOrEmpty(title))
                {
                    throw new Exception("Title not filled in.");
                }
                if (string.IsNullOrEmpty(text))
                {
                    throw new Exception("Query not filled in.");
                }
                // Row-capping runs before the test execution below, so the query that is checked
                // and the one that is stored are the same text.
                text = Addtop(text);

                if (title == "")
                    throw new Exception("Report title is required...");

                DB.CheckIfReportIsAllowed(text);
                // Runs the query once and discards the result; if it fails, the exception skips
                // every write below.
                DB.ExecuteDataset(text, new IDbDataParameter[] { });


                var username = User.Current().Displayname;

                // A non-empty det names the report's existing view or object, so the update path
                // is taken.
                if (!string.IsNullOrEmpty(det) && !isnew)
                {
                
                    // When this is false, only the stored query in tsysDBObjects is updated, and
                    // neither the title nor a view is touched.
                    if (General.IsReport(det))
                    {

                        DB.ExecuteNonQuery("UPDATE tsysreports SET Reporttitle=@p2,Lastchanged=getdate(),ChangedBy=@p3 WHERE Reportquery=@p1", DB.NewDBParameter("@p1", det), DB.NewDBParameter("@p2", title), DB.NewDBParameter("@p3", username));

                        r.ReturnValues["LastSaved"] = DB.GetDBDate().ToString(User.Current().DateFormat + " hh:mm");
                        r.ReturnValues["LastSavedBy"] = HttpUtility.HtmlEncode(username);
                        r.ReturnValues["Title"] = HttpUtility.HtmlEncode(title);
                        r.ReturnValues["Det"] = det;



                        if ((bool)(HttpContext.Current.Application["IsSqlServer"]))
                        {
                            // Apostrophes are doubled because det and text sit inside the
                            // EXEC('...') literals; the sysobjects lookup on @p1 chooses between
                            // ALTER VIEW and CREATE VIEW.
                            DB.ExecuteNonQuery("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE name = @p1) EXEC('ALTER VIEW dbo." + det.Replace("'", "''") + " AS " + text.Replace("'", "''") + "')" + "ELSE EXEC('CREATE VIEW dbo." + det.Replace("'", "''") + " AS " + text.Replace("'", "''") + "')", DB.NewDBParameter("@p1", det));
                        }
                        else
                        {
                            DB.ExecuteNonQuery("UPDATE tsysDBObjects SET Query=@p3 WHERE DBobjName=@p1", DB.NewDBParameter("@p1", det), DB.NewDBParameter("@p3", text));
                        }

                    }
                    else
                    {
                        DB.ExecuteNonQuery("UPDATE tsysDBObjects SET Query=@p3 WHERE DBobjName=@p1", DB.NewDBParameter("@p1", det), DB.NewDBParameter("@p3", text));
                    }
                }
                else
                {
                    // The name is "web50rep" followed by the GUID's 32 hex digits once braces and
                    // hyphens are stripped.
                    det = "web50rep" + Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                    if ((bool)(HttpContext.Current.Application["IsSqlServer"]))
                    {
                        DB.ExecuteNonQuery("CREATE VIEW dbo." + det + " AS " + text);
                    }
                    else
                    {
                        DB.ExecuteNonQuery("INSERT INTO tsysDBObjects(Query,DBobjName) VALUES(@p3,@p1)", DB.NewDBParameter("@p1", det), DB.NewDBParameter("@p3", text));
                    }
                    // The report row is inserted after its view or object exists and uses the same
                    // generated name in Reportquery.
                    DB.ExecuteNonQuery("INSERT INTO tsysreports(Reporttitle,Reportquery,Lastchanged,ChangedBy,Created,CreatedBy) VALUES(@p2,@p1,getdate(),@p3,getdate(),@p3)", DB.NewDBParameter("@p1", det), DB.NewDBParameter("@p2", title), DB.NewDBParameter("@p3", username));

                    r.ReturnValues["LastSaved"] = DB.GetDBDate().ToString(User.Current().DateFormat + " hh:mm");
                    r.ReturnValues["LastSavedBy"] = HttpUtility.HtmlEncode(username);
                    r.ReturnValues["Title"] = HttpUtility.HtmlEncode(title);
                    r.ReturnValues["Det"] = det;
                }

                // Rebuilds the sorted report list so the new or renamed title shows up right away.
                var dt = DB.ExecuteDataset("SELECT Reporttitle,Reportquery,Total FROM tsysreports order by reporttitle asc",true);
                // The cache entry is replaced and expires five minutes after this save, regardless
                // of how often it is read.
                System.Web.HttpContext.Current.Cache.Insert("dsreports", dt, null, DateTime.Now.AddMinutes(5), System.Web.Caching.Cache.NoSlidingExpiration);

                r.Emsg = "Report saved.";
            }
            catch (Exception ex)
            {
                r.Error = true;
                // The message is HTML-encoded because the client may insert it as markup.
                r.Emsg = HttpUtility.HtmlEncode(ex.Message);
            }
        }

        /// <summary>
        /// Ensures the SELECT carries a TOP clause, for example "select a from t" gains TOP 1000000
        /// after SELECT, and "select distinct a from t" gains it after DISTINCT.
        /// </summary>
        private static string Addtop(string sql)
        {
            string ret = "";
            // Tabs and line breaks are flattened to spaces so the following regex and prefix
            // checks can match across lines.
            sql = sql.Replace('\n', ' ');
            sql = sql.Replace('\r', ' ');
            sql = sql.Replace('\t', ' ');
            sql = sql.Trim();
            // For example, "SELECT TOP 100 PERCENT a FROM t" becomes "SELECT TOP 1000000 a FROM
            // t". The pattern matches only when single spaces separate the words.
            var reg = new System.Text.RegularExpressions.Regex(" top 100 percent ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            sql = reg.Replace(sql, " TOP 1000000 ");
            //Get everything after "select "
            var s = Strings.Mid(sql, 7, sql.Length - 7).Trim();
            //cut distinct if present
            bool isDistict = false;
            if (Strings.Left(s.ToLower(), 9) == "distinct ")
            {
                isDistict = true;
                s = Strings.Mid(s, 9, s.Length - 9).Trim();
            }
            // Text that already starts with "top " is returned unchanged, including text rewritten
            // by the percent replacement above.
            if (Strings.Left(s.ToLower(), 4) != "top ")
            {
                if (isDistict)
                {
                    ret = Strings.ReplaceFirst(sql, "distinct ", "distinct TOP 1000000 ", StringComparison.InvariantCultureIgnoreCase);
                }
                else
                {
                    ret = Strings.ReplaceFirst(sql, "SELECT", "SELECT TOP 1000000 ", StringComparison.InvariantCultureIgnoreCase);
                }
            }
            else
            {
                ret = sql;
            }

            return ret;
        }
    }
}
