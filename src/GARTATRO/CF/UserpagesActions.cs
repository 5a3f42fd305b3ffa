/*
 * Serves the configuration page that edits the user actions table (tsysuseractions) and the
 * allowed administrators table (tsysadmins). Load first checks the EditConfiguration permission,
 * then dispatches on the request's "action" value: first loads handle inline edits, checkbox
 * toggles, deletes, icon changes, the admin listing and admin deletes, while postbacks handle
 * adding a user action or adding/altering an administrator. Each handler reads its inputs directly
 * from HttpContext.Current.Request, writes through DB and records the change via
 * LoggingController, using level 1 for alterations, 2 for additions and 3 for deletions. The
 * inline-edit and add handlers write a JsReturnObject as JSON to the response for client script,
 * whereas the admin listing fills the DataTable and count passed by reference from the page.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web;
using System.IO;
using System.Data;
using GARTATRO.Enums;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.WS.Exclude;
using GARTATRO.Exceptions;
namespace GARTATRO.CF
{
    public static class UserpagesActions
    {
        /// <summary>
        /// Determine user action
        /// </summary>
        public static void Load(object sender, EventArgs e, ref DataTable dsAdmins, ref int count)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            // Runs before any dispatch, so every action below requires the EditConfiguration
            // permission; what happens to a user without it is decided inside CheckRoleRedirect.
            User.Current().CheckRoleRedirect(Enums.Permission.EditConfiguration);

            // A missing or unrecognised action matches no case and does nothing, so the page
            // simply renders as usual.
            if (!p.IsPostBack)
            {
                string action = c.Request["action"];


                switch (action)
                {
                    case "editTsysuseractions":
                        EditTsysuseractions();
                        break;
                    case "editallowedadmin":
                        Editallowedadmin();
                        break;
                    case "CHKeditTsysuseractions":
                        CHKeditTsysuseractions();
                        break;
                    case "delTsysuseractions":
                        DelTsysuseractions();
                        break;
                    case "SELECTeditTsysuseractions":
                        SELECTeditTsysuseractions();
                        break;
                    //Get the allowedadmins
                    case "getallowedadmins":
                        // Only this action assigns dsAdmins and count; for every other action the
                        // caller's values stay as they were passed in.
                        GetAllowedAdmins(ref dsAdmins, ref count);
                        break;
                    case "deladmin":
                        Deltsysadmin();
                        break;
                }
            }
            else
            {
                // On postback only the two add actions are recognised; the edit, delete and
                // listing actions above are ignored here.
                string action = c.Request["action"];

                switch (action)
                {
                    case "actallowedadminadd":
                        Addallowedadmin();
                        break;
                    case "adduseraction":
                        Adduseraction();
                        break;
                }
            }
        }

        private static void SELECTeditTsysuseractions()
        {
            HttpContext c = HttpContext.Current;
            string conn1_1 = c.Request["Description"];
            string conn1_3 = c.Request["Icon"];

            // Description acts as the row key, so every row with that Description gets the new
            // Icon; no response is written for this action.
            DB.ExecuteNonQuery("UPDATE tsysuseractions SET Icon=@Icon WHERE Description=@Description", DB.NewDBParameter("@Icon", conn1_3), DB.NewDBParameter("@Description", conn1_1));
            LoggingController.InsertLogItem(1, "Altered Icon of user action: '" + conn1_1 + "'. (User actions)", User.Current());
        }

        private static void Deltsysadmin()
        {
            HttpContext c = HttpContext.Current;
            // int.Parse throws on a missing or non-numeric IDdom, and nothing here catches it, so
            // the exception leaves Load.
            int id = int.Parse(c.Request["IDdom"]);

            // The name is read before the delete so the log entry can still show which
            // administrator was removed.
            string adminname = (string)DB.ExecuteScalar("Select adminname from tsysadmins where ID=@p1", DB.NewDBParameter("@p1", id));

            DB.ExecuteNonQuery("DELETE FROM tsysadmins WHERE ID=@ID", DB.NewDBParameter("@ID", id));
            LoggingController.InsertLogItem(3, "Deleted administrator with name: '" + adminname + "'. (Allowed administrators)", User.Current());
        }

        private static void DelTsysuseractions()
        {
            HttpContext c = HttpContext.Current;
            string conn1_1 = c.Request["Description"];

            // Matches by Description, so all rows sharing that Description are removed.
            DB.ExecuteNonQuery("DELETE FROM tsysuseractions WHERE Description=@Description", DB.NewDBParameter("@Description", conn1_1));
            LoggingController.InsertLogItem(3, "Deleted user action: '" + conn1_1 + "'. (User actions)", User.Current());
        }

        private static void CHKeditTsysuseractions()
        {
            HttpContext c = HttpContext.Current;

            string conn1_1 = c.Request["Description"];

            int chk = 0;
            string sqlStr = "";
            // Only the first field present among confirmation, advanced and enabled is handled, in
            // that order; a request carrying two of them updates just the first.
            if (c.Request["confirmation"] != null)
            {
                sqlStr = "UPDATE tsysuseractions SET confirmation=@p1 WHERE Description=@p2";
                // The stored value is 1 only for the exact text "1"; the logged new value comes
                // from int.Parse of the same text, which throws on non-integer input before the
                // update runs.
                chk = c.Request["confirmation"] == "1" ? 1 : 0;
                // The current value is read before the update so the log can record old and new
                // states; the direct bool cast expects this column to hold a non-null value.
                bool confirmation = (bool)DB.ExecuteScalar("Select Confirmation from tsysuseractions where Description = @description", DB.NewDBParameter("@description", conn1_1));
                LoggingController.InsertLogItem(1, "Altered 'Confirmation' checkbox in user actions table, row '" + conn1_1 + "'. (User actions)", confirmation, Convert.ToBoolean(int.Parse(c.Request["confirmation"])), User.Current(), "checkbox");
            }
            else if (c.Request["advanced"] != null)
            {
                sqlStr = "UPDATE tsysuseractions SET Advanced=@p1 WHERE Description=@p2";
                chk = c.Request["advanced"] == "1" ? 1 : 0;
                object advanced = DB.ExecuteScalar("Select advanced from tsysuseractions where Description = @description", DB.NewDBParameter("@description", conn1_1));

                // Advanced may be NULL in the table, so NULL is logged as an old value of false
                // instead of being cast.
                if (advanced == DBNull.Value)
                    advanced = false;

                LoggingController.InsertLogItem(1, "Altered 'Advanced' checkbox in user actions table, row '" + conn1_1 + "'. (User actions)", advanced , Convert.ToBoolean(int.Parse(c.Request["advanced"])), User.Current(), "checkbox");
            }
            else if (c.Request["enabled"] != null)
            {
                sqlStr = "UPDATE tsysuseractions SET enabled=@p1 WHERE Description=@p2";
                chk = c.Request["enabled"] == "1" ? 1 : 0;
                bool enabled = (bool)DB.ExecuteScalar("Select enabled from tsysuseractions where Description = @description", DB.NewDBParameter("@description", conn1_1));
                LoggingController.InsertLogItem(1, "Altered 'Enabled' checkbox in user actions table, row '" + conn1_1 + "'. (User actions)", enabled, Convert.ToBoolean(int.Parse(c.Request["enabled"])), User.Current(), "checkbox");
            }

            // Runs after the log entry is written, using the column chosen above and chk as 0 or
            // 1.
            DB.ExecuteNonQuery(sqlStr, DB.NewDBParameter("@p1", chk), DB.NewDBParameter("@p2", conn1_1));
        }

        private static void Editallowedadmin()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            JsReturnObject jr = new JsReturnObject();
            
            // Each column takes its own named field when it is sent and otherwise falls back to
            // the generic value field used by single-cell inline edits.
            string conn_1 = c.Request["AdminName"] ?? c.Request["value"];
            string conn_2 = c.Request["Domain"] ?? c.Request["value"];
            try
            {
                int id = int.Parse(c.Request["IDdom"]);

                DB.ExecuteNonQuery("UPDATE tsysadmins SET Domain=@p2,AdminName=@p3 WHERE ID=@p1", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", conn_2), DB.NewDBParameter("@p3", conn_1));
                // The new value is echoed back for the client to display; on failure the original
                // value is echoed instead so the cell can revert.
                jr.AddedRows.Add(new string[] { c.Request["value"] });

                if (c.Request["domain"] == null)
                    LoggingController.InsertLogItem(1, "Altered administrator '" + c.Request["originalvalue"] + "'. (Allowed administrators)", User.Current());
                else
                    LoggingController.InsertLogItem(1, "Altered administrator '" + c.Request["domain"] + "'. (Allowed administrators)", User.Current());

            }
            catch (Exception ex)
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
                jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
            }

            // The JSON is written on both success and failure; the client distinguishes them by
            // the Error flag.
            p.Response.Write(jr.GetJson());
        }

        private static void EditTsysuseractions()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            JsReturnObject jr = new JsReturnObject();

            try
            {
                // The row to update is found by its current Description, taken from the
                // Description field when present, otherwise from originalvalue.
                string orginalValue = c.Request["Description"] ?? c.Request["originalvalue"];

                string conn1_1 = c.Request["Description"] ?? c.Request["value"];
                string conn1_2 = c.Request["aAction"] ?? c.Request["value"];
                int sortorder = 1000;
                // TryParse assigns 0 to sortorder when parsing fails, so text such as "abc" stores
                // 0 rather than keeping the 1000 initialiser.
                int.TryParse(c.Request["Sortorder"] ?? c.Request["value"], out sortorder);

                DB.ExecuteNonQuery("UPDATE tsysuseractions SET Description=@Description,Action=@Action,sortorder=@sortorder WHERE Description=@p1", DB.NewDBParameter("@p1", orginalValue), DB.NewDBParameter("@Description", conn1_1), DB.NewDBParameter("@Action", conn1_2), DB.NewDBParameter("@sortorder", sortorder));
                jr.AddedRows.Add(new string[] { c.Request["value"] });

                LoggingController.InsertLogItem(1, "Altered user action: '" + orginalValue + "'. (User actions)", User.Current());
            }
            catch (SqlException ex)
            {
                jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
                jr.Error = true;

                // These SQL Server error numbers are the ones the code treats as a duplicate
                // Description and maps to a readable message; any other error reports its code and
                // message.
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                    jr.Emsg = "This Description already exists! \n Please enter a unique Description.";
                else
                    jr.Emsg = ex.ErrorCode + ": " + ex.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException ex)
            {
                jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
                jr.Error = true;

                // Handles the same duplicate case for SQL Server Compact, so the client sees the
                // same message whichever of the two providers raises the error.
                if (ex.Errors[0].NativeError == 25016)
                    jr.Emsg = "This Description already exists! \n Please enter a unique Description.";
                else
                    jr.Emsg = ex.ErrorCode + ": " + ex.Message;
            }
            catch(System.Exception ex)
            {
                // The exact type comparison means only errors whose type is precisely
                // CustomException skip the file log; subclasses are still logged.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                
                jr.Error = true;
                jr.Emsg = ex.Message;
                jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
            }
            p.Response.Write(jr.GetJson());
        }

        private static void Adduseraction()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            JsReturnObject jr = new JsReturnObject();

            string iconStr;
            string aAction = c.Request["aAction"];
            string Description = c.Request["Description"];
            string icon = c.Request["Icon"];

            // An empty aAction stops the whole handler, so nothing is inserted and no response is
            // written; a missing field gives null, which passes this check.
            if (aAction != "")
            {
                try
                {
                    // HTML checkboxes post "on" when ticked and are absent otherwise, so an absent
                    // field stores 0.
                    int _advanced = c.Request["Advanced"] == "on" ? 1 : 0;
                    int _confirmation = c.Request["Confirmation"] == "on" ? 1 : 0;
                    int _enabled = c.Request["Enabled"] == "on" ? 1 : 0;
                    // A missing or non-numeric Sortorder throws here and ends up in the general
                    // catch, whose message is returned to the client.
                    int _sortOrder = int.Parse(c.Request["Sortorder"]);

                    // The checksum covers the concatenated text, e.g. Description "Ping", action
                    // "ping.exe" and sort order 5 give "Pingping.exe5"; on mismatch nothing is
                    // inserted and the response carries no rows and no error.
                    if (General.ValidChecksum(c.Request["chksm"], Description + aAction + _sortOrder))
                    {
                        DB.ExecuteDataset("INSERT INTO tsysuseractions(Action,Description,Icon,Sortorder,Advanced,Confirmation,Enabled) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                        DB.NewDBParameter("@p1", aAction), DB.NewDBParameter("@p2", Description), DB.NewDBParameter("@p3", icon), DB.NewDBParameter("@p4", _sortOrder)
                        , DB.NewDBParameter("@p5", _advanced), DB.NewDBParameter("@p6", _confirmation), DB.NewDBParameter("@p7", _enabled));

                        //get the Icon
                        iconStr = "<select title='Icon' name='Icon'>";
                        // Rebuilds the icon drop-down from every file in ~/actions except
                        // Thumbs.db, preselecting the file named in Icon and HTML-encoding each
                        // name.
                        DirectoryInfo dir = new DirectoryInfo(c.Server.MapPath("~/actions"));
                        foreach (FileInfo FI in dir.GetFiles())
                        {
                            if (FI.Name != "Thumbs.db")
                            {
                                iconStr += "<option value='" + HttpUtility.HtmlAttributeEncode(FI.Name) + "' ";
                                if (icon == FI.Name)
                                    iconStr += "selected='selected' ";
                                iconStr += ">" + HttpUtility.HtmlEncode(FI.Name) + "</option>";
                            }
                        }
                        iconStr += "</select>";

                        // The cells follow the table's column order: icon image, description,
                        // action, icon selector, sort order, then the Enabled, Confirmation and
                        // Advanced checkboxes.
                        jr.AddedRows.Add(new string[] {
                            "<img width='16' height='16' src='"+HttpUtility.HtmlAttributeEncode(General.PathPrefix()+"actions/"+icon)+"'> ",
                            HttpUtility.HtmlEncode(Description),
                            HttpUtility.HtmlEncode(aAction),
                            iconStr,
                            _sortOrder.ToString(),
                            "<input type='checkbox' "+ConvertChecked(_enabled)+" title='Enabled'/>" ,
                            "<input type='checkbox' "+ConvertChecked(_confirmation)+" title='Confirmation'/>" ,
                            "<input type='checkbox' "+ConvertChecked(_advanced)+" title='Advanced'/>"
                        }
                        );
                    }

                    // Sits inside the try block, so an insert that throws skips this log entry.
                    LoggingController.InsertLogItem(2, "Added user action: '" + Description + "'. (User actions)", User.Current());
                }
                catch (SqlException ex)
                {
                    // A single blank cell is returned on a database error because no original row
                    // exists for a new action.
                    jr.AddedRows.Add(new string[] {" "});
                    jr.Error = true;

                    if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                        jr.Emsg = "This Description already exists! \n Please enter a unique Description.";
                    else
                        jr.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    jr.AddedRows.Add(new string[] { " " });
                    jr.Error = true;

                    if (ex.Errors[0].NativeError == 25016)
                        jr.Emsg = "This Description already exists! \n Please enter a unique Description.";
                    else
                        jr.Emsg = ex.ErrorCode + ": " + ex.Message;

                }
                catch (System.Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                        ErrorLogging.LogToFile(ex, "");

                    jr.Error = true;
                    jr.Emsg = ex.Message;
                    jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
                }
                p.Response.Write(jr.GetJson());
            }
        }

        private static void Addallowedadmin()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;

            JsReturnObject jr = new JsReturnObject();

            string adminname = c.Request["AdminName"];
            string domain = c.Request["Domain"];
            DataTable dt = new DataTable();
            // Both fields must be non-empty to do anything, including writing a response.
            if (adminname != "" && domain != "")
            {
                try
                {
                    // The checksum covers domain followed by admin name, e.g. "CORP" and "bob"
                    // give "CORPbob".
                    if (General.ValidChecksum(c.Request["chksm"], domain + adminname))
                    {
                        // A missing id or "0" means a new administrator; any other id updates that
                        // row after loading its current values so the log can show what it was.
                        if ((c.Request["id"] ?? "0") == "0")
                            DB.ExecuteNonQuery("INSERT INTO tsysadmins (Domain,AdminName) VALUES(@Domain,@AdminName)", DB.NewDBParameter("@Domain", domain), DB.NewDBParameter("@AdminName", adminname));
                        else
                        {
                            dt = DB.ExecuteDataset("SELECT * FROM tsysadmins WHERE ID = @ID", DB.NewDBParameter("@ID", c.Request["id"]));
                            DB.ExecuteNonQuery("UPDATE tsysadmins SET Domain = @domain, AdminName = @adminname WHERE ID = @ID", DB.NewDBParameter("@domain", domain), DB.NewDBParameter("@adminname", adminname), DB.NewDBParameter("@ID", c.Request["id"]));
                        }
                    }
                }
                catch (Exception ex)
                {
                    jr.Error = true;
                    jr.Emsg = ex.Message;
                    jr.AddedRows.Add(new string[] { c.Request["originalvalue"] });
                }
                p.Response.Write(jr.GetJson());
                // Written after the response, so it is logged whether or not the write succeeded;
                // for example, altering CORP\bob to CORP\alice logs level 1 with old "CORP\bob"
                // and new "CORP\alice", while an insert logs level 2 with an empty old value.
                LoggingController.InsertLogItem((c.Request["id"] ?? "0") == "0" ? 2 : 1, ((c.Request["id"] ?? "0") == "0" ? "Added" : "Altered") + " administrator with domain: '" + domain + "' and name: '" + adminname + "'. (Allowed administrators)", (dt.Rows.Count > 0 ? dt.Rows[0]["Domain"] + "\\" + dt.Rows[0]["AdminName"] : ""), domain + "\\" + adminname, User.Current());
            }
        }

        /// <summary>
        /// Returns the attribute text for the checkbox markup; any value other than 1, such as 0,
        /// leaves the box unchecked.
        /// </summary>
        private static string ConvertChecked(int check)
        {
            if (check == 1)
                return "checked='checked'";

            return "";
        }

        private static void GetAllowedAdmins(ref DataTable dsAdmins, ref int count)
        {
            HttpContext c = HttpContext.Current;
            //filters
            string domainvalue = "%" + c.Request["dom"] + "%";
            string namevalue = "%" + c.Request["name"] + "%";
            //sorting
            string order = string.Equals(c.Request["order"], "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            // Pages are zero-based, and a missing page means the first page.
            int page = int.Parse(c.Request["page"] ?? "0");
            string value;
            string sortField = c.Request["sort"];

            // Sort field "3" selects AdminName and anything else selects Domain, so only these
            // fixed column names and asc/desc are concatenated into the ORDER BY.
            if (sortField == "3")
                value = "AdminName " + order;
            else
                value = "Domain " + order;

            // The count uses the same two filters as the page query, so the pager total matches
            // the filtered rows.
            count = int.Parse(DB.ExecuteScalar("SELECT COUNT(ID) FROM tsysadmins WHERE Domain LIKE @domain AND AdminName LIKE @adminname", DB.NewDBParameter("@domain", domainvalue), DB.NewDBParameter("@adminname", namevalue)).ToString());
            // Passes page times 100 together with 100 for the paging, so page 2 passes 200 and 100
            // alongside the same filter parameters.
            dsAdmins = DB.ExecuteDataset("SELECT * FROM tsysadmins WHERE Domain LIKE @domain AND AdminName LIKE @adminname ORDER BY " + value, page * 100, 100, DB.NewDBParameter("@domain", domainvalue), DB.NewDBParameter("@adminname", namevalue));
        }
    }
}
