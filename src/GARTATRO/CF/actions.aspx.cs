/*
 * Serves the admin requests that maintain asset actions, asset custom field names, manufacturer
 * support links, asset states and a few configuration values. Load reads the "action" request
 * value and dispatches to one private handler. On a first request it chooses among the edit,
 * delete and save handlers, and on a postback among the add handlers. Each handler reads its
 * inputs from the current request, changes the matching table through DB, records the change
 * through LoggingController and, for most handlers, writes a JsReturnObject as JSON to the
 * response. Handlers that change actions or custom names refill the shared Application entries,
 * and Load resets those entries at the end of every request.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO;
using GARTATRO.WS;
using Exclude = GARTATRO.WS.Exclude;
using GARTATRO.Enums;
using GARTATRO.Controllers;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Data.SqlServerCe;

namespace GARTATRO.CF
{
    /// <summary>
    /// All state lives in the current HttpContext, Application and the database; the class has no
    /// fields, so each call works only from the request it is handling.
    /// </summary>
    public static class AssetpagesActions
    {
        /// <summary>
        /// Wired as a page load handler; sender and e are never read, and the page and context come
        /// from HttpContext.Current, so it only works while a page request is executing.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // Edit, delete and save requests arrive as first requests, while the three add
            // requests arrive as postbacks; an action name sent on the other kind of request
            // matches no case and does nothing.
            if (!page.IsPostBack)
            {

                // Request["action"] searches the query string before the form, so the dispatch
                // name comes from the query string when both carry an "action" value;
                // Addassetaction depends on this by reading its own action text from Form
                // explicitly.
                switch (context.Request["action"])
                {
                    case "edittsysactions":
                        {
                           Edittsysactions();
                            break;
                        }
                    case "SELECTedittsysactions":
                        {
                            SELECTedittsysactions();
                            break;
                        }
                    case "CHKedittsysactions":
                        {
                            CHKedittsysactions();
                            break;
                        }
                    case "deltsysactions":
                        {
                            Deltsysactions();
                            break;
                        }
                    case "SELECTtsysCustomNames":
                        {
                            SelecttsysCustomNames();
                            break;
                        }
                    case "tsysCustomNames":
                        {
                            EdittsysCustomNames();
                            break;
                        }
                    case "tsysassetlinks":
                        {
                            Edittsysassetlinks();
                            break;
                        }
                    case "deltsysassetlinks":
                        {
                            Deltsysassetlinks();
                            break;
                        }
                    case "save":
                        {
                            Save();
                            break;
                        }
                    case "delstates":
                        {
                            Delstates();
                            break;
                        }
                    case "tblstates":
                        {
                            EditStates();
                            break;
                        }                    
                }

            }
            else
            {
                switch (context.Request["action"])
                {
                    case "addtsysassetlinks":
                        {
                            Addtsysassetlinks();
                            break;
                        }
                    case "addassetaction":
                        {
                           Addassetaction();
                            break;
                        }
                    case "addassetstate":
                        {
                            AddAssetState();
                            break;
                        }
                }
            }
            // Runs after whichever handler was dispatched, and also when no case matched, so these
            // four Application entries are null once every request through Load finishes.
            context.Application["actionpath"] = null;
            context.Application["DsBasic"] = null;
            context.Application["DsAdvanced"] = null;
            context.Application["DsCustomNames"] = null;
        }
        /// <summary>
        /// Saves one configuration value from the request pair id/val into the tsysConfig row whose
        /// Config is 'LSW'. Each case first reads the old value so the log entry can show old and
        /// new side by side, then updates. No response body is written.
        /// </summary>
        private static void Save()
        {
            HttpContext context = HttpContext.Current;
            string id = context.Request["id"];
            string val = context.Request["val"];
            // An unknown id changes nothing, but the TsysConfig update at the end still runs.
            switch (id)
            {
                case "txtactionpath":
                    string actionOrg = (string)DB.ExecuteScalar("Select actionpath from tsysconfig where Config='LSW'");
                    DB.ExecuteDataset("UPDATE tsysConfig SET Actionpath=@val WHERE Config='LSW'", DB.NewDBParameter("@val", val));
                    HttpContext.Current.Application["actionpath"] = val;
                    // Throughout this class, log kind 1 is used for alterations, 2 for additions
                    // and 3 for deletions.
                    LoggingController.InsertLogItem(1, "Altered '" + "Action path" + "'. (" + "Action path" + ")", actionOrg, val, User.Current());
                    break;
                case "txtwolport":
                    // The stored port is converted to a number only for the log; the new value is
                    // passed on as the raw request string.
                    int portOrg = Convert.ToInt32(DB.ExecuteScalar("Select wolport from tsysconfig where Config='LSW'"));
                    DB.ExecuteDataset("UPDATE tsysConfig SET wolport=@val WHERE Config='LSW'", DB.NewDBParameter("@val", val));
                    LoggingController.InsertLogItem(1, "Altered '" + "WOL port" + "'. (" + "Wake on lan" + ")", portOrg, val, User.Current());
                    break;
                case "Qrcodehostname":
                    string HostnameOrg = DB.ExecuteScalar("Select Qrcodehostname from tsysconfig where Config='LSW'").ToString();
                    DB.ExecuteDataset("UPDATE tsysConfig SET Qrcodehostname=@val WHERE Config='LSW'", DB.NewDBParameter("@val", val));
                    LoggingController.InsertLogItem(1, "Altered '" + "Hostname" + "'. (" + "QR code)", HostnameOrg, val, User.Current());
                    break;
            }
            // Called after the switch for every id, matched or not.
            UpdateController.Update(UpdateItem.TsysConfig);
        }
        /// <summary>
        /// Inserts a new row into tsysactions from a posted form and returns it as a grid row for
        /// the client. When the checksum does not match, nothing is inserted and an empty JSON
        /// object is returned. Duplicate descriptions surface as database unique-key errors and
        /// become a readable message.
        /// </summary>
        private static void Addassetaction()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            try
            {
                string icon = context.Request["Icon"];
                // Read from Form rather than Request, because Request["action"] resolves to the
                // dispatch name in the query string. Trim keeps leading and trailing spaces out of
                // both the stored action and the space check below.
                string action = context.Request.Form["action"].Trim();
                string description = context.Request["description"];
                // A missing or non-numeric sortorder throws here, and the last catch turns that
                // into an error reply.
                int sortorder = int.Parse(context.Request["sortorder"]);

                // The checksum covers description, action and the parsed sortorder in that order.
                // For description "Ping", action "ping.exe" and sortorder 5, the checked text is
                // "Pingping.exe5"; a sortorder sent as "05" is still checked as "5".
                if (General.ValidChecksum(context.Request["chksm"], description + action + sortorder))
                {
                    // Checkboxes post "on" only when checked, so an absent field reads as false.
                    bool enabled = context.Request["enabled"] == "on";
                    bool advanced = context.Request["advanced"] == "on";
                    bool confirmation = context.Request["Confirmation"] == "on";
                    bool ishyperlink = context.Request["ishyperlink"] == "on";
                    // A hyperlink action must be a single token: any space, as in "ping.exe host",
                    // rejects the row before the insert.
                    if (ishyperlink && action.Contains(" "))
                    {
                        throw new Exceptions.CustomException("Action should be a URL when the 'Render as hyperlink' option is checked.");
                    }
                    int insrtId;
                    // insrtId receives the new ActionID, which becomes the second cell of the
                    // returned row.
                    DB.ExecuteInsert("INSERT INTO tsysactions(Icon,Action,Description,sortorder,enabled,confirmation,Advanced,ishyperlink) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)", out insrtId, DB.NewDBParameter("@p1", icon), DB.NewDBParameter("@p2", action), DB.NewDBParameter("@p3", description), DB.NewDBParameter("@p4", sortorder), DB.NewDBParameter("@p5", enabled), DB.NewDBParameter("@p6", confirmation), DB.NewDBParameter("@p7", advanced), DB.NewDBParameter("@p8", ishyperlink));

                    // Rebuilds the list of enabled basic actions in sort order, treating a NULL
                    // Advanced the same as 0. The advanced list below takes only Advanced = 1, so
                    // a disabled action appears in neither list.
                    DataTable basic = DB.ExecuteDataset("SELECT     Description, Action, Icon, confirmation,ishyperlink " +
                      "  FROM         tsysactions " +
                      "  WHERE     (enabled = 1) AND (Advanced IS NULL OR " +
                      " Advanced = 0) " +
                      "  ORDER BY sortorder");
                    // Shared across all requests through Application; Load resets it to null once
                    // this handler returns.
                    HttpContext.Current.Application["DsBasic"] = basic;

                    DataTable advanced1 = DB.ExecuteDataset("SELECT Description, Action, Icon, confirmation,ishyperlink " +
                      "  FROM  tsysactions " +
                      "  WHERE     (enabled = 1) AND (Advanced = 1) " +
                      "  ORDER BY sortorder");
                    HttpContext.Current.Application["DsAdvanced"] = advanced1;

                    string CreateDDL;
                    CreateDDL = "<select title='Icon' name='Icon'>";
                    // Offers every file in the actions folder except Thumbs.db as an icon option
                    // and marks the chosen one as selected, so the new grid row gets the same
                    // dropdown as the existing rows.
                    DirectoryInfo Folder = new DirectoryInfo(context.Server.MapPath("~/actions"));
                    foreach (FileInfo File in Folder.GetFiles())
                    {
                        if (File.Name != "Thumbs.db")
                        {
                            CreateDDL = CreateDDL + "<option value='" + File.Name + "' ";
                            if (icon == File.Name)
                            {
                                CreateDDL = CreateDDL + "selected='selected' ";
                            }
                            CreateDDL = CreateDDL + ">" + File.Name + "</option>";
                        }
                    }
                    CreateDDL += "</select>";
                    // The cell order must match the client grid: icon image, ActionID,
                    // description, action, icon dropdown, sortorder, then the Enabled,
                    // Confirmation, Advanced and Hyperlink checkboxes.
                    string[] row = { "<img width='16' height='16' src='" + HttpUtility.HtmlEncode(General.PathPrefix() + "actions/" + icon) + "'>", insrtId.ToString(), description, action, CreateDDL, sortorder.ToString(), "<input type='checkbox' " + ConvertChecked(enabled) + " title='Enabled'/>", "<input type='checkbox' " + ConvertChecked(confirmation) + " title='confirmation'/>", "<input type='checkbox' " + ConvertChecked(advanced) + " title='Advanced'/>", "<input type='checkbox' " + ConvertChecked(ishyperlink) + " class='hyperlinkCheck' title='ishyperlink'/>" };
                    json.AddedRows.Add(row);
                    LoggingController.InsertLogItem(2, "Added Asset action '" + description + "'. (Asset actions)", User.Current());
                }
            }
            catch (SqlException ex)
            {
                json.Error = true;
                // 2601 and 2627 are SQL Server's duplicate-key errors for a unique index and for a
                // unique or primary key constraint; on this table they are reported as a duplicate
                // Description.
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    json.Emsg = "This Description exists! \n Please enter a unique Description.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                json.Error = true;
                // The SQL Server Compact native error checked here is treated the same way as the
                // SQL Server duplicate codes above.
                if (ex.Errors[0].NativeError == 25016)
                {
                    json.Emsg = "This Description exists! \n Please enter a unique Description.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // CustomException carries a message meant for the user, so only other exceptions
                // are written to the error log; all of them reach the client as Emsg.
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                // Echoes the posted originalvalue back as the single row of the error reply.
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Inserts a vendor and support link pair. An empty assetlink, or a checksum mismatch
        /// computed over vendor then assetlink, skips the insert and returns an empty reply. A
        /// unique-key error is reported as a duplicate vendor, so Vendor acts as the key.
        /// </summary>
        private static void Addtsysassetlinks()
        {
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                string assetlink = context.Request["assetlink"];
                string vendor = context.Request["vendor"];

                if (assetlink != "" && General.ValidChecksum(context.Request["chksm"], vendor + assetlink))
                {
                    DB.ExecuteNonQuery("INSERT INTO tsysassetlinks(Assetlink,Vendor) VALUES(@Assetlink,@Vendor)", DB.NewDBParameter("@Assetlink", assetlink), DB.NewDBParameter("@Vendor", vendor));

                    string[] row = { vendor, assetlink };
                    json.AddedRows.Add(row);
                    LoggingController.InsertLogItem(2, "Added Manufacturer support link for vendor '" + vendor + "'. (Asset manufacturer support links)", User.Current());
                }
            }
            catch (SqlException ex)
            {
                json.Error = true;
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    json.Emsg = "This Vendor already exists! \n Please enter a unique Vendor.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                json.Error = true;
                if (ex.Errors[0].NativeError == 25016)
                {
                    json.Emsg = "This Vendor already exists! \n Please enter a unique Vendor.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Deletes by vendor name without checking that the row exists and writes no response; a
        /// vendor that matches no row still produces a deletion log entry.
        /// </summary>
        private static void Deltsysassetlinks()
        {
            string vendor = HttpContext.Current.Request["Vendor"];
            DB.ExecuteNonQuery("DELETE FROM tsysassetlinks WHERE Vendor=@Vendor", DB.NewDBParameter("@Vendor", vendor));
            LoggingController.InsertLogItem(3, "Deleted Manufacturer support link for vendor '" + vendor + "'. (Asset manufacturer support links)", User.Current());
        }
        /// <summary>
        /// Updates one cell of a support link row. The client posts the untouched column by name
        /// and the edited one as "value", so whichever named parameter is absent marks the changed
        /// column. When editing the vendor cell, Vendor is absent: the row found by originalvalue
        /// gets Vendor = value, while Assetlink keeps its posted value. When editing the link cell,
        /// Vendor is posted and serves as both key and new value, and Assetlink = value.
        /// </summary>
        private static void Edittsysassetlinks()
        {
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                string orgvendor = context.Request["Vendor"] ?? context.Request["originalvalue"];

                string vendor = context.Request["Vendor"] ?? context.Request["value"];

                string assetlink = context.Request["Assetlink"] ?? context.Request["value"];

                // Both columns are always written, so the client must send the unchanged one or it
                // is overwritten with value.
                DB.ExecuteNonQuery("UPDATE tsysassetlinks SET Vendor=@p2,Assetlink=@Assetlink WHERE Vendor=@Vendor", DB.NewDBParameter("@Vendor", orgvendor), DB.NewDBParameter("@p2", vendor), DB.NewDBParameter("@Assetlink", assetlink));

                // On success the reply row holds the new cell text; every error branch returns
                // originalvalue instead so the cell can be reset.
                string[] row = { context.Request["value"] };
                json.AddedRows.Add(row);

                LoggingController.InsertLogItem(1, "Altered Manufacturer support link '" + orgvendor + "'. (Asset manufacturer support links)", User.Current());

            }
            catch (SqlException ex)
            {
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);

                json.Error = true;
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    json.Emsg = "This Vendor already exists! \n Please enter a unique Vendor.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);

                json.Error = true;
                if (ex.Errors[0].NativeError == 25016)
                {
                    json.Emsg = "This Vendor already exists! \n Please enter a unique Vendor.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;

                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Updates DisplayName, Values and Info of one custom field identified by Customname, using
        /// the same inline-edit pattern: whichever of the three named fields is absent takes the
        /// posted value. The shared DsCustomNames table is then reloaded in full, ordered by
        /// customname.
        /// </summary>
        private static void EdittsysCustomNames()
        {
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {

                string Displayname = context.Request["Displayname"] ?? context.Request["value"];

                string customname = context.Request["Customname"];
                string values = context.Request["Values"] ?? context.Request["value"];
                string Info = context.Request["Info"] ?? context.Request["value"];

                // The 1000-character limit on Values is checked in code only when the cached flag
                // says the database is not SQL Server. On SQL Server an over-long value is left to
                // the database and caught below.
                if (!(bool)Controllers.CacheController.GetFromCache(GARTATRO.Enums.CacheItem.IsSqlServer) && values.Length > 1000)
                {
                    throw new Exceptions.CustomException("Your input contains too many characters.");
                }
                DB.ExecuteNonQuery("UPDATE tsysCustomNames SET DisplayName=@DisplayName,[Values]=@Values, [Info]=@Info WHERE CustomName=@CustomName", DB.NewDBParameter("@CustomName", customname), DB.NewDBParameter("@DisplayName", Displayname), DB.NewDBParameter("@Values", values), DB.NewDBParameter("@Info", Info));
                string[] row = { context.Request["value"] };
                json.AddedRows.Add(row);
                // Reloads the whole table rather than patching one row, so the shared copy
                // reflects every column just written.
                DataTable custom = DB.ExecuteDataset("select * from tsyscustomnames order by customname");
                HttpContext.Current.Application["DsCustomNames"] = custom;

                LoggingController.InsertLogItem(1, "Altered asset custom field '" + customname + "'. (Asset actions)", User.Current());
            }
            catch (SqlException ex)
            {
                // 8152 is SQL Server's string-truncation error. Unlike the general catch below,
                // this branch adds no originalvalue row, so the client receives only the message.
                if (ex.Number == 8152)
                {
                    json.Emsg = "Your input contains too many characters.";
                }
                else
                {
                    json.Emsg = ex.Message;
                }
                json.Error = true;
            }
            catch (Exception ex) 
            { 
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true; 
                json.Emsg = ex.Message; 
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Changes the Type of one custom field. The row is matched on both DisplayName and
        /// CustomName, each falling back to originalvalue. A pair that matches no row updates
        /// nothing, yet the code still reloads, logs and replies without an error.
        /// </summary>
        private static void SelecttsysCustomNames()
        {
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                string displayname = context.Request["DisplayName"] ?? context.Request["originalvalue"];

                string customname = context.Request["Customname"] ?? context.Request["originalvalue"];

                string type = context.Request["Type"] ?? context.Request["value"];
                DB.ExecuteNonQuery("UPDATE tsysCustomNames SET [Type]=@Type WHERE DisplayName=@DisplayName AND CustomName=@CustomName", DB.NewDBParameter("@DisplayName", displayname), DB.NewDBParameter("@CustomName", customname), DB.NewDBParameter("@Type", type));
                string[] row = { context.Request["value"] };
                json.AddedRows.Add(row);
                DataTable custom = DB.ExecuteDataset("select * from tsyscustomnames order by customname");
                HttpContext.Current.Application["DsCustomNames"] = custom;

                LoggingController.InsertLogItem(1, "Altered 'type' of Asset custom field  '" + customname + "'. (Asset actions)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Deletes an action by ActionID and writes no response. The Description parameter is
        /// HTML-decoded only for the log text; a missing or non-numeric actionid throws out of the
        /// method, because nothing here catches it.
        /// </summary>
        private static void Deltsysactions()
        {
            HttpContext context = HttpContext.Current;
            int id = int.Parse(context.Request["actionid"]);
            string description = HttpUtility.HtmlDecode(context.Request["Description"]);
            DB.ExecuteNonQuery("DELETE FROM tsysactions WHERE ActionID = @ActionID", DB.NewDBParameter("@ActionID", id));
            LoggingController.InsertLogItem(3, "Deleted Asset action '" + description + "'. (Asset actions)", User.Current());
        }
        /// <summary>
        /// Toggles one checkbox column of an action. The first present parameter among
        /// confirmation, enabled, advanced and ishyperlink, checked in that order, picks the
        /// column, and its value must be an integer string such as "0" or "1". The old value is
        /// read and logged before the update runs.
        /// </summary>
        private static void CHKedittsysactions()
        {
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            try
            {
                int id = int.Parse(context.Request["actionid"]);
                string description = context.Request["Description"];
                string query = "";
                // Only the first matching branch runs, so when several flags are posted, only that
                // column is updated. The value parsed below is chosen in the same order, which
                // keeps column and value aligned.
                if (context.Request["confirmation"] != null)
                {
                    query = "UPDATE tsysactions SET Confirmation=@p2 WHERE ActionID = @id";
                    bool org = (bool)DB.ExecuteScalar("Select Confirmation from tsysactions where ActionID = @id", DB.NewDBParameter("@id", id));
                    LoggingController.InsertLogItem(1, "Altered 'Confirmation' checkbox in asset actions table, row '" + description + "'. (" + "Asset actions" + ")", org, System.Convert.ToBoolean(int.Parse(context.Request["confirmation"])), User.Current(), "checkbox");
                }
                else if (context.Request["enabled"] != null)
                {
                    query = "UPDATE tsysactions SET enabled=@p2 WHERE ActionID = @id";
                    bool org = (bool)DB.ExecuteScalar("Select enabled from tsysactions where ActionID = @id", DB.NewDBParameter("@id", id));
                    LoggingController.InsertLogItem(1, "Altered 'Enabled' checkbox in asset actions table, row '" + description + "'. (" + "Asset actions" + ")", org, System.Convert.ToBoolean(int.Parse(context.Request["enabled"])), User.Current(), "checkbox");
                }
                else if (context.Request["advanced"] != null)
                {
                    query = "UPDATE tsysactions SET advanced=@p2 WHERE ActionID = @id";
                    object org = DB.ExecuteScalar("Select advanced from tsysactions where ActionID = @id", DB.NewDBParameter("@id", id));
                    // Advanced may be NULL in the table, and a NULL is logged as false; the other
                    // three columns are cast straight to bool.
                    if (org == DBNull.Value)
                    {
                        org = false;
                    }
                    LoggingController.InsertLogItem(1, "Altered 'Advanced' checkbox in asset actions table, row '" + description + "'. (" + "Asset actions" + ")", org, System.Convert.ToBoolean(int.Parse(context.Request["advanced"])), User.Current(), "checkbox");
                }
                else if (context.Request["ishyperlink"] != null)
                {
                    string asset_action;
                    asset_action = context.Request["aAction"]; 
                    // Turning hyperlink on requires the posted action text aAction to contain no
                    // space; turning it off skips the check.
                    if (context.Request["ishyperlink"] == "1" && asset_action.Contains(" "))
                    {
                        throw new Exceptions.CustomException("Action should be a URL when the 'hyperlink' option is checked.");
                    }
                    query = "UPDATE tsysactions SET ishyperlink=@p2 WHERE ActionID = @id";
                    bool org = (bool)DB.ExecuteScalar("Select ishyperlink from tsysactions where ActionID = @id", DB.NewDBParameter("@id", id));
                    LoggingController.InsertLogItem(1, "Altered 'Hyperlink' checkbox in asset actions table, row '" + description + "'. (" + "Asset actions" + ")", org, System.Convert.ToBoolean(int.Parse(context.Request["ishyperlink"])), User.Current(), "checkbox");
                }
                // When none of the four flags is posted, query stays empty and int.Parse receives
                // null and throws, which the catch returns as an error reply. For "1" the column
                // is set to 1, which Convert.ToBoolean logged as true.
                int value = int.Parse(context.Request["confirmation"] ?? context.Request["enabled"] ?? context.Request["advanced"] ?? context.Request["ishyperlink"]);
                DB.ExecuteNonQuery(query, DB.NewDBParameter("@id", id), DB.NewDBParameter("@p2", value));

            }
            catch (Exception ex)
            {
                json.Error = true;
                json.Emsg = ex.Message;
            }
            // This handler serializes through JSONHelper rather than GetJson and writes no
            // exception to the error log.
            context.Response.Write(JSONHelper.ToJSON(json));
        }
        /// <summary>
        /// Sets the icon file name of one action. No response is written and nothing is caught, so
        /// a bad actionid throws out of the method.
        /// </summary>
        private static void SELECTedittsysactions()
        {
            HttpContext context = HttpContext.Current;
            string description = context.Request["Description"];
            string icon = context.Request["icon"];
            int id = int.Parse(context.Request["actionid"]);
            DB.ExecuteNonQuery("UPDATE tsysactions SET Icon=@Icon WHERE ActionID = @ActionID", DB.NewDBParameter("@ActionID", id), DB.NewDBParameter("@Icon", icon));

            LoggingController.InsertLogItem(1, "Altered 'Icon' in asset actions table, row '" + description + "'. (Asset actions)", User.Current());
        }
        /// <summary>
        /// Edits one cell of an asset action row: Description, Action or Sortorder. The client
        /// posts the two untouched columns by name and the edited one as "value". After the update,
        /// the shared basic and advanced action lists are rebuilt. Duplicate descriptions come back
        /// as a readable message, and every failure returns originalvalue so the cell can be
        /// restored.
        /// </summary>
        private static void Edittsysactions()
        {
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                // The action column is the one being edited exactly when aAction is absent,
                // because its new text then arrives in "value". For example, editing the action
                // cell posts Description="Ping", Sortorder="5" and value="ping.exe", so
                // isActionChange is true and action becomes the trimmed value.
                bool isActionChange = context.Request["aAction"] == null; 

                string description = context.Request["Description"] ?? context.Request["value"];

                // Only the value fallback is trimmed; a posted aAction is stored as sent.
                string action = context.Request["aAction"] ?? context.Request["value"].Trim();

                int sortorder = int.Parse(context.Request["Sortorder"] ?? context.Request["value"]);

                int id = int.Parse(context.Request["actionid"]);
                // The stored hyperlink flag decides whether the space rule applies, so a hyperlink
                // action cannot be edited into text that contains a space.
                bool ishyperlink = (bool)DB.ExecuteScalar("SELECT ishyperlink FROM tsysactions WHERE ActionID=@id", DB.NewDBParameter("@id", id));

                if (isActionChange && ishyperlink && action.Contains(" "))
                {
                    throw new Exceptions.CustomException("Action should be a URL when the 'hyperlink' option is checked.");
                }
                // All three columns are written each time, so the client must send the two
                // unchanged ones or they are overwritten with value.
                DB.ExecuteNonQuery("UPDATE tsysactions SET Description=@Description,Action=@Action,sortorder=@sortorder WHERE ActionID=@ActionID", DB.NewDBParameter("@ActionID", id), DB.NewDBParameter("@Description", description), DB.NewDBParameter("@Action", action), DB.NewDBParameter("@sortorder", sortorder));

                DataTable basic = DB.ExecuteDataset("SELECT     Description, Action, Icon, confirmation,ishyperlink " +
                   "  FROM         tsysactions " +
                   "  WHERE     (enabled = 1) AND (Advanced IS NULL OR " +
                   " Advanced = 0) " +
                   "  ORDER BY sortorder");
                HttpContext.Current.Application["DsBasic"] = basic;

                DataTable advanced = DB.ExecuteDataset("SELECT Description, Action, Icon, confirmation,ishyperlink " +
                   "  FROM  tsysactions " +
               "  WHERE     (enabled = 1) AND (Advanced = 1) " +
               "  ORDER BY sortorder");
                HttpContext.Current.Application["DsAdvanced"] = advanced;

                string[] row = { context.Request["value"] };
                json.AddedRows.Add(row);


                // Request lookups ignore case, so this finds the Description field. When it is
                // absent, the description itself was edited, and the log names the old text from
                // originalvalue.
                if (context.Request["description"] == null)
                {
                    LoggingController.InsertLogItem(1, "Altered asset action '" + context.Request["originalvalue"] + "' in " + "Asset actions" + " table. (Asset actions)", User.Current());
                }
                else
                {
                    LoggingController.InsertLogItem(1, "Altered asset action '" + context.Request["description"] + "' in " + "Asset actions" + " table. (Asset actions)", User.Current());
                }
            }
            catch (SqlException ex)
            {
                json.Error = true;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);

                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    json.Emsg = "This Description already exists! \n Please enter a unique Description.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                json.Error = true;

                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);

                if (ex.Errors[0].NativeError == 25016)
                {
                    json.Emsg = "This Description already exists! \n Please enter a unique Description.";
                }
                else
                {
                    json.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Returns the attribute fragment that makes a rendered checkbox start checked, or an empty
        /// string so the input tag stays unchecked.
        /// </summary>
        private static string ConvertChecked(bool check)
        {
            if (check)
            {
                return "checked='checked'";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Deletes an asset state only when no tblAssetCustom row refers to it; otherwise a
        /// CustomException reaches the client as the message.
        /// </summary>
        private static void Delstates()
        {
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // The State value is HTML-decoded before it is used in both queries, while the log
            // takes the display name from statename.
            string state = HttpUtility.HtmlDecode(context.Request["State"]);

            try
            {
                if (DB.ExecuteDataset("SELECT AssetID FROM tblAssetCustom WHERE State=@state", DB.NewDBParameter("@state", state)).Rows.Count == 0)
                {
                    DB.ExecuteNonQuery("DELETE FROM tblState WHERE State=@State", DB.NewDBParameter("@State", state));
                    LoggingController.InsertLogItem(3, "Deleted Asset state '" + context.Request["statename"] + "'. (Asset states)", User.Current());
                }
                else
                {
                    throw new Exceptions.CustomException("There are some assets which use this state!");
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Adds an asset state with the next number above the current highest. An empty name and a
        /// checksum mismatch both produce the same "empty" message, and a name already present in
        /// tblState is refused.
        /// </summary>
        private static void AddAssetState()
        {
            string statename;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                statename = context.Request["statename"];
                if (statename == "" || !General.ValidChecksum(context.Request["chksm"], statename))
                {
                    throw new Exceptions.CustomException("State name is empty.");
                }
                if (DB.ExecuteDataset("SELECT State FROM tblState WHERE Statename=@st", DB.NewDBParameter("@st", statename)).Rows.Count > 0)
                {
                    throw new Exceptions.CustomException("This State name already exists!");
                }
                // The new State is one above the current maximum: with states 1 to 7 in the table,
                // the new row gets 8.
                int ident = int.Parse(DB.ExecuteDataset("SELECT MAX(State) FROM tblState").Rows[0][0].ToString()) + 1;
                DB.ExecuteNonQuery("INSERT INTO tblState(State,Statename) VALUES(@State,@Statename)", DB.NewDBParameter("@State", ident), DB.NewDBParameter("@Statename", statename));

                string[] row = { statename, ident.ToString() };
                json.AddedRows.Add(row);
                LoggingController.InsertLogItem(2, "Added Asset state '" + statename + "'. (Asset states)", User.Current());

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }
        /// <summary>
        /// Renames the state given by State to the posted value. State must parse as an integer and
        /// is parsed again for the update.
        /// </summary>
        private static void EditStates()
        {
            HttpContext context = HttpContext.Current;
            Exclude.JsReturnObject json = new Exclude.JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                string stateName = context.Request["value"];
                // The duplicate check excludes the state's own row, so saving an unchanged name
                // passes.
                if (DB.ExecuteDataset("SELECT State FROM tblState WHERE Statename=@st AND State<>@State", DB.NewDBParameter("@st", stateName), DB.NewDBParameter("@State", int.Parse(context.Request["State"].ToString()))).Rows.Count > 0)
                {
                    throw new Exceptions.CustomException("This State name already exists!");
                }
                DB.ExecuteNonQuery("UPDATE tblState SET Statename=@Statename WHERE State=@State", DB.NewDBParameter("@Statename", stateName), DB.NewDBParameter("@State", int.Parse(context.Request["State"].ToString())));
                string[] row = { context.Request["value"] };
                json.AddedRows.Add(row);

                // Logs the old name from originalvalue next to the new one.
                LoggingController.InsertLogItem(1, "Altered Asset state name: '" + context.Request["originalvalue"] + "'. (Asset states)", context.Request["originalvalue"], stateName, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                json.Error = true;
                json.Emsg = ex.Message;
                string[] row = { context.Request["originalvalue"] };
                json.AddedRows.Add(row);
            }
            page.Response.Write(json.GetJson());
        }       
    }
}
