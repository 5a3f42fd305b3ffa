/*
 * Handles the asset-mapping configuration page's AJAX actions. Load reads the "action" request
 * value and calls one private handler. Each handler reads its inputs from the current HttpContext,
 * works on the tsysAssetTypes or tsysOIDlookup tables through DB, and writes a JSON reply, either
 * through JsReturnObject or built by hand. Every write to tsysOIDlookup is followed by
 * UpdateController.Update(UpdateItem.OidLookup), and each successful change adds an audit entry
 * through LoggingController. Getassetmapping answers a paged, searchable, sortable table request
 * and embeds an asset-type select in every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GARTATRO.WS.Exclude;
using System.Web.UI.WebControls;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Utility;

namespace GARTATRO.CF
{
    /// <summary>
    /// Holds no state; every method reads the request and page through HttpContext.Current, so they
    /// only work while a System.Web.UI.Page is the handler of the current request.
    /// </summary>
    public static class AssetmappingActions

    {
        /// <summary>
        /// Dispatches on the "action" request value. The first switch runs on every request,
        /// postbacks included, while "addassettype" is handled only on a postback, so a GET with
        /// that action does nothing. A missing or unknown action matches neither switch and nothing
        /// is written.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            var handler = System.Web.HttpContext.Current.Handler;
            // The cast throws InvalidCastException when the current handler is not a Page.
            var thispage = (System.Web.UI.Page)handler;
            var context = System.Web.HttpContext.Current;

            // Request[...] searches the query string, form, cookies and server variables, so the
            // action may arrive by GET or POST.
            switch (context.Request["action"])
            {
              
                case "getassetmapping":
                    Getassetmapping();
                    break;
                case "SaveAsset":
                    SaveAsset();
                    break;
                case "adddevice":
                    Adddevice();
                    break;
                case "SelectDevice":
                    SelectDevice();
                    break;
                case "edittsysassettypes":
                    Edittsysassettypes();
                    break;
                case "removeassettype":
                    Removeassettype();
                    break;
                case "removesnmp":
                    Removesnmp();
                    break;
    
            }
            // Checked after the first switch, so a postback whose action is also listed above
            // would run that handler first.
            if (thispage.IsPostBack)
            {
                switch (context.Request["action"])
                {
                    case "addassettype":
                        Saveaddassettype();
                        break;
                }
            }
         


        }

        

        /// <summary>
        /// Deletes one OID lookup row chosen by the "id" request value and replies with a
        /// JsReturnObject.
        /// </summary>
        private static void Removesnmp()
        {
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page) handler;
            var context = System.Web.HttpContext.Current;
            string lookupId = context.Request["id"];

            var result = new JsReturnObject();
            try
            {
                // The OID is read before the delete because the audit entry names it and the row
                // no longer exists afterwards.
                string oid = DB.ExecuteScalar("SELECT OID FROM tsysOIDlookup WHERE LookupID=@p1", DB.NewDBParameter("@p1", lookupId)).ToString();

                DB.ExecuteNonQuery("DELETE FROM tsysOIDlookup WHERE LookupID=@LookupID",
                                DB.NewDBParameter("@LookupID", lookupId));

                // Signals the OidLookup update item after the table has changed; the same call
                // follows every write to tsysOIDlookup in this class.
                UpdateController.Update(UpdateItem.OidLookup);

                LoggingController.InsertLogItem(3, "Deleted Snmp OID: '" + oid + "'. (Device Snmp OID lookup)", User.Current());
            }
            catch (Exception ex)
            {
                // GetType() compares exact types, so only a plain CustomException skips the file
                // log; other exceptions, subclasses of CustomException included, are logged.
                // Either way the message goes back to the client.
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }

                result.Error = true;
                result.Emsg = ex.Message;
            }
            // The reply is written whether or not the delete succeeded; Error and Emsg tell the
            // client which.
            thispage.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Deletes a user-defined asset type only when no asset still uses it. Example:
        /// AssetType=905 with 3 matching tblAssets rows yields "There are still 3 Assets…" and
        /// nothing is deleted; AssetType=12 is refused before any query runs.
        /// </summary>
        private static void Removeassettype()
        {
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page) handler;

            var context = System.Web.HttpContext.Current;
            var result = new JsReturnObject();
            try
            {
                // A missing or non-numeric AssetType makes int.Parse throw; that exception is
                // logged and its message returned.
                var assettype = int.Parse(context.Request["AssetType"]);
                // Only types from 900 up can be removed, which matches the range Saveaddassettype
                // assigns new ids from.
                if (assettype < 900)
                {
                   throw new CustomException("Assettypes below 900 are reserved for the system and can't be deleted");
                }

                // Deletion is refused while any asset row still references the type, so tblAssets
                // never points at a removed type through this path.
                int count = (int)DB.ExecuteScalar("SELECT Count(AssetType) As cou FROM tblAssets WHERE Assettype=@p1", DB.NewDBParameter("@p1", assettype));
                if (count != 0)
                {
                    throw new CustomException("There are still " + count + " Assets using this asset type. Please assign another assettype to these Assets first.");
                }
               
                DB.ExecuteNonQuery("DELETE FROM tsysAssetTypes WHERE AssetType=@AssetType",
                                   DB.NewDBParameter("@AssetType", assettype));

               
                // The name in the audit entry comes from the request's "assetTypename" value, not
                // from the deleted row.
                LoggingController.InsertLogItem(3, "Deleted asset type '" + context.Request["assetTypename"] +"'. (Asset types)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }

                result.Error = true;
                result.Emsg = ex.Message;
            }
            thispage.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Inserts a new asset type on postback. When "name" is an empty string nothing is written,
        /// not even a reply. When the checksum fails, the reply is an empty success object with no
        /// added rows.
        /// </summary>
        private static void Saveaddassettype()
        {
            var context = System.Web.HttpContext.Current;
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page)handler;
            var result = new JsReturnObject();

            String assettypenameoriginal;
            String icon10 = context.Request["icon10"];
            String icon16 = context.Request["icon16"];
            String icon48 = context.Request["icon48"];

            assettypenameoriginal = context.Request["name"];

            if (assettypenameoriginal != "")
            {
                try
                {
                    // The checksum covers the name and the three icon values concatenated in this
                    // order; the client must compute it over the same string.
                    if (General.ValidChecksum(context.Request["chksm"], assettypenameoriginal + icon10 + icon16 + icon48))
                    {

                        // The new id follows the current maximum but never goes below 900.
                        // Example: with a maximum of 85 the new type gets 900; with a maximum of
                        // 904 it gets 905.
                        var maxid = (int)DB.ExecuteScalar("SELECT Max(AssetType) As max FROM tsysAssetTypes");
                        
                        if (maxid < 900){ maxid = 900; } else { maxid++;}

                        DB.ExecuteNonQuery("INSERT INTO tsysAssetTypes(AssetType, AssetTypename, AssetTypeIcon10,AssetTypeIcon16,AssetTypeIcon48) VALUES(@AssetType,@AssetTypename,@AssetTypeIcon10,@AssetTypeIcon16,@AssetTypeIcon48)",
                            DB.NewDBParameter("@AssetType", maxid),
                            DB.NewDBParameter("@AssetTypename", assettypenameoriginal),
                            DB.NewDBParameter("@AssetTypeIcon10", icon10),
                            DB.NewDBParameter("@AssetTypeIcon16", icon16),
                            DB.NewDBParameter("@AssetTypeIcon48", icon48));

                        // The added row holds, in order, an img tag for the icon16 file under the
                        // images folder (attribute-encoded), the name, the new id, and the three
                        // raw icon values.
                        var s = new[] { "<img src='" + System.Web.HttpUtility.HtmlAttributeEncode(General.PathPrefix() + "images/" + icon16) + "'/>", assettypenameoriginal, maxid.ToString(), icon10,icon16,icon48 };
                        result.AddedRows.Add(s);
                        LoggingController.InsertLogItem(2, "Added asset type '" + assettypenameoriginal + "'. (Asset types)", User.Current());
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }
                  
                    result.Error = true;
                    result.Emsg = ex.Message;
                    // On failure the single added row echoes the request's "originalvalue".
                    result.AddedRows.Add(new[] { context.Request["originalvalue"] });
                }

                thispage.Response.Write(result.GetJson());

            }
        }

        /// <summary>
        /// Updates all four columns of one asset type. Each column takes its own named field, or
        /// "value" when that field is absent. A request that posts only "value" therefore writes
        /// that same value into the name and all three icon columns.
        /// </summary>
        private static void Edittsysassettypes()
        {
            var context = System.Web.HttpContext.Current;
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page)handler;

            var result = new JsReturnObject();
            
            // Asset types in this list cannot be edited. The check runs after parsing but before
            // the UPDATE, so nothing is written for them.
            var lockeditems = new[] {-1, 57, 53, 16, 0, 15, 11, 3, 4, 18, 22, 13, 1, 12, 10, 52, 38, 208, 66, 69, 70};

            try
            {
                var assettype = int.Parse(context.Request["AssetType"]);

                var assettypename = context.Request["AssetTypename"] ?? context.Request["value"];
                var assettypeicon10 = context.Request["AssetTypeIcon10"] ?? context.Request["value"];
                var assettypeicon16 = context.Request["AssetTypeIcon16"] ?? context.Request["value"];
                var assettypeicon48 = context.Request["AssetTypeIcon48"] ?? context.Request["value"];

                if (lockeditems.Contains(assettype)) { throw new CustomException("This item is locked!!!"); }

                DB.ExecuteNonQuery("UPDATE tsysAssetTypes SET AssetTypename=@AssetTypename,AssetTypeIcon10=@AssetTypeIcon10,AssetTypeIcon16=@AssetTypeIcon16,AssetTypeIcon48=@AssetTypeIcon48  WHERE AssetType=@AssetType",
                    DB.NewDBParameter("@AssetType", assettype),
                    DB.NewDBParameter("@AssetTypename", assettypename),
                    DB.NewDBParameter("@AssetTypeIcon10", assettypeicon10),
                    DB.NewDBParameter("@AssetTypeIcon16", assettypeicon16),
                    DB.NewDBParameter("@AssetTypeIcon48", assettypeicon48));


                // The reply echoes "value", which is null when the request sent only named fields.
                result.AddedRows.Add(new[] { context.Request["value"] });
                // Request lookups ignore case, so this reads the same "AssetTypename" value as
                // above. Without it, the log falls back to "originalvalue".
                if (context.Request["assettypename"] == null)
                { LoggingController.InsertLogItem(1, "Altered asset type '" + context.Request["originalvalue"] + "'. (Asset types)", User.Current()); }
                else
                {
                    LoggingController.InsertLogItem(1,"Altered asset type '" + context.Request["assettypename"] + "'. (Asset types)", User.Current());
            }
                
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }

                result.Error = true;
                result.Emsg = ex.Message;
                // On failure the client gets its "originalvalue" back as the single added row, the
                // same shape as on success.
                result.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }

            thispage.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Serves two steps of the add-device form. A first GET fills the "assetType" drop-down
        /// with every asset type above 0, sorted by name. A postback inserts a new OID lookup row
        /// and replies in JSON.
        /// </summary>
        private static void Adddevice()
        {
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page) handler;
            var result = new JsReturnObject();
            var context = System.Web.HttpContext.Current;
            if (!thispage.IsPostBack)
            {
                var drp = (DropDownList)thispage.FindControl("assetType");
                drp.DataSource =
                    DB.ExecuteDataset(
                        "SELECT AssetTypename,AssetType FROM TsysAssetTypes WHERE AssetType > 0 ORDER BY AssetTypename ASC");
                drp.DataValueField = "AssetType";
                drp.DataTextField = "AssetTypename";
                drp.DataBind();
            }
            else
            {
                var oid = context.Request["OID"];
                var model = context.Request["model"];
                // On postback nothing is written, not even a reply, when OID or model is an empty
                // string.
                if (oid != "" && model != "")
                {
                    // Parsed before the try, so a missing or non-numeric assetType raises out of
                    // this method instead of becoming a JSON error.
                    var assetType = int.Parse(context.Request["assetType"]);
                    try
                    {
                        // The reserved check uses the trimmed OID, but the untrimmed OID is what
                        // gets checksummed and stored.
                        if (Constants.ReservedOIDs.Contains(oid.Trim()))
                        {
                            throw new CustomException("This OID is reserved.");        
                        }

                        // The checksum covers OID followed by model. If it fails, nothing is
                        // inserted and the reply carries no rows and no error.
                        if (General.ValidChecksum(context.Request["chksm"], oid + model))
                        {
                            DB.ExecuteNonQuery("INSERT INTO tsysOIDlookup(OID,Itemtype, Model) values(@OID,@Itemtype,@Model)",
                                DB.NewDBParameter("@OID", oid),
                                DB.NewDBParameter("@Itemtype", assetType),
                                DB.NewDBParameter("@Model", model));

                            UpdateController.Update(UpdateItem.OidLookup);

                            // On success the reply holds one row containing an empty string.
                            var s = new[] { "" }; 
                            result.AddedRows.Add(s);
                            LoggingController.InsertLogItem(2, "Added Snmp OID: '" + oid + "'. (Device Snmp OID lookup)", User.Current());
                        }
                    }

                    catch (SqlException ex)
                    {
                        result.AddedRows.Add(new[] { " " });
                        
                        result.Error = true;

                        // The code reports these SQL Server error numbers as an existing OID. Any
                        // other SQL error returns its error code and message.
                        if ((ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627))
                        { result.Emsg = "This OID already exists! \n Please enter a unique OID."; }
                        else
                        { result.Emsg = ex.ErrorCode + ": " + ex.Message; }
                    }
                    catch(SqlCeException ex)
                    {
                        result.AddedRows.Add(new[] { " " });
                        result.Error = true;

                        // The same duplicate-OID message for SQL Server Compact, keyed on the
                        // native error number.
                        if (ex.Errors[0].NativeError == 25016)
                        { result.Emsg = "This OID already exists! \n Please enter a unique OID."; }
                        else
                        { result.Emsg = ex.ErrorCode + ": " + ex.Message; }
                    }

                    catch (Exception ex)
                    {

                        if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }
   
                        result.Error = true;
                        result.Emsg = ex.Message;
                        result.AddedRows.Add(new[] { context.Request["originalvalue"] });
                    }

                    // Written only on the postback path with OID and model present; the first GET
                    // renders the page normally.
                    thispage.Response.Write(result.GetJson());

                }
            }
        }


        /// <summary>
        /// Updates the OID and model of one lookup row, identified by "row_id".
        /// </summary>
        private static void SaveAsset()
        {
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page) handler;
            var result = new JsReturnObject();
            var context = System.Web.HttpContext.Current;
            try
            {
                var id = context.Request["row_id"];

                // Each field falls back to "value" only when it was sent as an empty string. An
                // absent field stays null, so a request without "oid" fails at the Trim below and
                // is reported through the general catch.
                var model = (context.Request["model"]==""? context.Request["value"] : context.Request["model"]);
                var oid = (context.Request["oid"]==""? context.Request["value"] : context.Request["oid"]);

                if (Constants.ReservedOIDs.Contains(oid.Trim()))
                {
                    throw new CustomException("This OID is reserved.");
                }

                // The old OID is read before the update so the audit entry names the OID as it was
                // before the change.
                var oldoid = (string)DB.ExecuteScalar("Select OID from tsysOIDlookup where lookupid = @p1", DB.NewDBParameter("@p1", id));
                
                DB.ExecuteNonQuery("UPDATE tsysOIDlookup SET OID=@OID,Model=@Model  WHERE LookupID=@LookupID",
                    DB.NewDBParameter("@LookupID", id),
                    DB.NewDBParameter("@Model", model),
                    DB.NewDBParameter("@OID", oid));

                UpdateController.Update(UpdateItem.OidLookup);
                
                result.AddedRows.Add(new[] { context.Request["value"] });
                LoggingController.InsertLogItem(1, "Altered SNMP OID: '" + oldoid + "'. (Device Snmp OID lookup)", User.Current());
            }

            catch (SqlException ex)
            {
                // Unlike the general catch, the SQL catches echo "value" rather than
                // "originalvalue" as the added row.
                result.AddedRows.Add(new[] { context.Request["value"] });
                result.Error = true;

                if ((ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627))
                { result.Emsg = "This OID already exists! \n Please enter a unique OID."; }
                else
                { result.Emsg = ex.ErrorCode + ": " + ex.Message; }
            }
            catch(SqlCeException ex)
            {
                result.AddedRows.Add(new[] { context.Request["value"] });
                result.Error = true;

                if (ex.Errors[0].NativeError == 25016)
                { result.Emsg = "This OID already exists! \n Please enter a unique OID."; }
                else
                { result.Emsg = ex.ErrorCode + ": " + ex.Message; }
            }

            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex, ""); }

                result.Error = true;
                result.Emsg = ex.Message;
                result.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }

            thispage.Response.Write(result.GetJson());

        }

        /// <summary>
        /// Changes the asset type (Itemtype) of one OID lookup row. It writes no reply and has no
        /// try/catch, so any failure propagates to the page. An empty "val" returns before any
        /// query runs.
        /// </summary>
        private static void SelectDevice()
        {
            var context = System.Web.HttpContext.Current;
            string id = context.Request["id"];
            if (context.Request["val"]=="") { return; }
            int val = int.Parse(context.Request["val"]);

            // Read before the update so the audit entry can name the OID.
            var oid = (string)DB.ExecuteScalar("Select OID from tsysOIDlookup where lookupid = @p1", DB.NewDBParameter("@p1", id));

            DB.ExecuteNonQuery("UPDATE tsysOIDlookup SET Itemtype=@Itemtype WHERE lookupid=@lookupid",
                DB.NewDBParameter("@lookupid", id),
                DB.NewDBParameter("@Itemtype", val));

            UpdateController.Update(UpdateItem.OidLookup);
            LoggingController.InsertLogItem(1, "Altered type of SNMP OID : '" + oid + "'. (Device Snmp OID lookup)", User.Current());
        }

        /// <summary>
        /// Answers a server-side request in the DataTables legacy parameter style: sEcho,
        /// iDisplayStart, iDisplayLength, sSearch, per-column sSearch_n, iSortCol_0 and sSortDir_0.
        /// Besides the usual totals and aaData rows, the reply carries an "assettypes" array of
        /// id-to-name objects.
        /// </summary>
        private static void Getassetmapping ()
        {
            var jsonBuilder = new StringBuilder();
            var selectCommandText = "";
            var handler = System.Web.HttpContext.Current.Handler;
            var thispage = (System.Web.UI.Page)handler;
            var context = System.Web.HttpContext.Current;
            var df = "";

                

                var echo = int.Parse(context.Request.Params["sEcho"]);
                var pagesize = int.Parse(context.Request.Params["iDisplayLength"]);
                var startIndex = int.Parse(context.Request.Params["iDisplayStart"]);
                // Each search term is wrapped in % so it matches anywhere. An empty or absent term
                // becomes "%%", which matches any non-null value.
                var searchfilter = "%" + context.Request.Params["sSearch"] + "%";
                var search_0filter = "%" + context.Request["sSearch_0"] + "%";
                var search_1filter = "%" + context.Request["sSearch_1"] + "%";
                var search_2filter = "%" + context.Request["sSearch_2"] + "%";
                var devices = "softwareName";
                var sSortDir_0 = context.Request["sSortDir_0"];

                var iSortCol_0 = context.Request["iSortCol_0"];
                // The sort column comes from a fixed list of names, never from request text, so
                // ORDER BY only ever holds OID, Assettypename or Model. Any other index sorts by
                // OID.
                switch (iSortCol_0)
                {
                    case "0":
                        devices = "OID";
                        break;
                    case "1":
                        devices = "Assettypename";
                        break;
                    case "2":
                        devices = "Model";
                        break;
                    default:
                        devices = "OID";
                        break;
                }

                jsonBuilder.Clear();

                // The WHERE conditions are built first and then wrapped by the SELECT below. The
                // global term @p1 may match either OID or model, while @p11 to @p13 filter columns
                // 0 to 2 individually.
                selectCommandText += " ((OID LIKE @p1) OR (Model LIKE @p1))" +
                                     "AND OID LIKE @p11 AND  Assettypename LIKE @p12 AND  Model LIKE @p13  ";

                selectCommandText = "SELECT LookupID, OID, Model, Assettypename "+
                                    "FROM tsysOIDlookup " +
                                    "INNER JOIN tsysAssetTypes ON tsysOIDlookup.Itemtype=tsysAssetTypes.AssetType WHERE " + selectCommandText;

                // Only the exact value "desc" sorts descending; a missing or different value sorts
                // ascending.
                selectCommandText += (sSortDir_0 == "desc" ? " ORDER BY " + devices + " DESC" : " ORDER BY " + devices + " ASC");


                
                // Fetches only the requested page, passing startIndex and pagesize to
                // DB.ExecuteDataset with the same four parameters as the count query.
                var dataTable = DB.ExecuteDataset(selectCommandText, startIndex, pagesize, new[]
                                                                                       {
                                                                                           DB.NewDBParameter(
                                                                                               "@p1", searchfilter),
                                                                                           DB.NewDBParameter(
                                                                                               "@p11", search_0filter),
                                                                                           DB.NewDBParameter(
                                                                                               "@p12", search_1filter),
                                                                                           DB.NewDBParameter(
                                                                                               "@p13", search_2filter),
                                                                                       });
                // Runs the same query without paging just to count matching rows. That count is
                // sent as both iTotalRecords and iTotalDisplayRecords.
                var filteredRows =
                    DB.ExecuteDataset(selectCommandText, new[]
                                                             {
                                                                 DB.NewDBParameter("@p1", searchfilter),
                                                                 DB.NewDBParameter("@p11", search_0filter),
                                                                 DB.NewDBParameter("@p12", search_1filter),
                                                                 DB.NewDBParameter("@p13", search_2filter)
                                                             }).Rows.Count;


                // Loaded once, then reused for every row's select options and for the assettypes
                // list at the end of the reply.
                DataTable resultTable = DB.ExecuteDataset("SELECT AssetTypename,AssetType FROM TsysAssetTypes order by assettypename");


                jsonBuilder.Clear();

                var result = string.Empty;
                var totalDisplayRecords = filteredRows;
                var totalRecords = filteredRows;
                // Each row becomes an object keyed by column index: "0" is the OID, "1" the select
                // markup, "2" the model, "3" the delete link. DT_RowId carries LookupID.
                foreach (DataRow row in dataTable.Rows)
                {

                   

                    jsonBuilder.Append('{');
                    jsonBuilder.Append("\"DT_RowId\":\"" + row["LookupID"] + "\",");
                    jsonBuilder.Append(string.Format("\"0\":{0},", JSONHelper.ToJSON(row["OID"].ToString())));
                    jsonBuilder.Append("\"1\":");
                    df = "";

                    df += "<select class='SLassetType'>";

                                        // The selected type is queried again for each row by a
                                        // LIKE match on its OID, which adds one query per row.
                                        // Convert.ToInt32 turns a null result into 0.
                                        int selected =
                                            Convert.ToInt32(
                                                DB.ExecuteScalar("SELECT tsysAssetTypes.AssetType from tsysAssetTypes join tsysOIDlookup on tsysAssetTypes.AssetType = tsysOIDlookup.Itemtype where oid like @p1",
                                                                 DB.NewDBParameter("@p1", row["OID"])));

                    foreach (DataRow rows in resultTable.Rows)
                    {

                        // Only the option whose id equals the selected type gets
                        // selected='selected'. Names are HTML-encoded; values are the numeric ids.
                        if (selected == Convert.ToInt32(rows["assettype"]))
                        { df += "<option selected='selected' value='" + rows["assettype"] + "'>" + System.Web.HttpUtility.HtmlEncode(Convert.ToString(rows["Assettypename"])) + "</option>"; }
                        else
                        { df += "<option value='" + rows["assettype"] + "'>" + System.Web.HttpUtility.HtmlEncode(Convert.ToString(rows["Assettypename"])) + "</option>"; }

                    }
                    df += "</select>";
                    // The whole select markup is JSON-encoded as one string value for column "1".
                    jsonBuilder.Append(JSONHelper.ToJSON(df));
                    jsonBuilder.Append(',');

                    jsonBuilder.Append(string.Format("\"2\":{0},", JSONHelper.ToJSON(row["Model"].ToString())));

                    // Column "3" is a fixed delete link to the removesnmp action. The link carries
                    // no id, while Removesnmp reads "id" from the request.
                    jsonBuilder.Append("\"3\":\" <a href='" + General.PathPrefix() +
 "configuration/AssetMapping/AssetMappingActions.aspx?action=removesnmp' class='removesnmp'><img src='" + General.PathPrefix() +
 "images/delete16.png'></a>\"");

                    jsonBuilder.Append("},");
                }
                result = jsonBuilder.ToString();
                // Drops the trailing comma after the last row object. With no rows the string is
                // empty and is left as it is.
                if (result.Length > 1) { result = result.Remove(result.Length - 1); }

                jsonBuilder.Clear();

                foreach (DataRow row in resultTable.Rows)
                {
                    // Each asset type becomes a one-key object, for example {"905":"Name"},
                    // mapping the id to its JSON-encoded name.
                    jsonBuilder.Append("{\"" + row["AssetType"] + "\":" + JSONHelper.ToJSON(row["AssetTypename"]) + "},");
                }

                var assettypes = jsonBuilder.ToString();
                // Drops the trailing comma. resultTable must have at least one row here, because
                // Remove(-1) on an empty string throws ArgumentOutOfRangeException.
                assettypes = assettypes.Remove(assettypes.Length - 1);
                jsonBuilder.Clear();

                jsonBuilder.Append('{');
                jsonBuilder.Append("\"sEcho\": ");
                // sEcho is sent back as parsed so the client can pair the reply with its request.
                jsonBuilder.Append(echo);
                jsonBuilder.Append(',');
                jsonBuilder.Append("\"iTotalRecords\": ");
                jsonBuilder.Append(totalRecords);
                jsonBuilder.Append(',');
                jsonBuilder.Append("\"iTotalDisplayRecords\": ");
                jsonBuilder.Append(totalDisplayRecords);
                jsonBuilder.Append(',');

                jsonBuilder.Append("\"aaData\": [");
                jsonBuilder.Append(result);
                jsonBuilder.Append("],");

                jsonBuilder.Append("\"assettypes\": [");
                jsonBuilder.Append(assettypes);
                jsonBuilder.Append("]}");

                result = jsonBuilder.ToString();

                // Clearing first discards anything already buffered, so the reply holds only this
                // JSON.
                thispage.Response.Clear();
                thispage.Response.Write(result);
                // Response.End stops page processing after the JSON, so no page markup is
                // appended; it does so by throwing ThreadAbortException.
                thispage.Response.End();
            


        }
    }
}
