/*
 * Backs an asset edit page: Load runs on each request, saves the posted form on a postback, and
 * otherwise fills the lookup tables the page binds to. A postback with new=1 goes to SaveNewasset,
 * which inserts rows into tblAssets and tblAssetCustom and then adds group links, relations and a
 * staged picture. Any other postback goes to Saveasset, which applies the same kinds of changes to
 * an existing AssetID. Both derive the asset's unique key with Getassetunique and check a posted
 * checksum through General.ValidChecksum. After a save, Load redirects the browser to a fresh GET
 * of the same page or of the new asset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.DAL;
using GARTATRO.Enums;
using System.Web.UI;
using System.Linq;
using GARTATRO.Controllers.Intune;
using System.Net;
using System.Text.RegularExpressions;
using System.Drawing;

namespace GARTATRO.WS
{
    /// <summary>
    /// Static, so the controller below and every method are shared by all requests; per-request
    /// data travels only through the HttpContext passed in.
    /// </summary>
    public static class EditAsset
    {
        /// <summary>
        /// Built once for the type and shared by every request. Here it is used only to validate
        /// and store a MAC address after the asset row exists, since both calls take the AssetID.
        /// </summary>
        private static readonly AssetController AssetController = new AssetController(
            new AssetRepository(),
            new VmwareRepository(),
            new DalteLorRepository(),
            new AssetMacAddressRepository(),
            new OidRepository(),
            new AzureController(new AzureRepository()),
            new IntuneRepository(),
            new AwsController(new AwsRepository())
            );

        #region Load page

        /// <summary>
        /// Page entry point. The ref parameters are outputs the page binds to: asset types, states,
        /// scan servers, group lists, relation types, and the distinct manufacturer and model
        /// names. asid is set only on the new-asset path. The EditData permission is enforced
        /// through CheckRoleRedirect before anything else, then a postback is saved, then the
        /// lookups run. When a save or a query throws inside the try, its message is written to the
        /// response instead of propagating.
        /// </summary>
        public static void Load(object sender, EventArgs e,
    ref DataTable dsGroups, ref DataTable dsStatelist,
    ref DataTable dsAllGroups,
    ref DataTable dsAssetTypes,
    ref DataTable dsScanservers, ref int asid,
    ref DataTable dsRelationTypes,
    ref List<String> dsManufacturers,
    ref List<String> dsModels)
        {
            // The page comes from the current handler rather than from sender, so the cast
            // requires the request's handler to be a Page.
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;
            User.Current().CheckRoleRedirect(Permission.EditData);
            try
            {
                // An existing asset is saved when new=1 is absent. Redirecting to the same RawUrl
                // then reloads it with a GET, so refreshing the browser does not post the form
                // again.
                if (p.IsPostBack && c.Request["new"] != "1")
                {
                    Saveasset(c);
                    c.Response.Redirect(c.Request.RawUrl);
                }
                // With new=1 the insert fills asid through its ref parameter and the browser is
                // sent to the new asset, e.g. asid 42 gives asset.aspx?AssetID=42 after
                // General.PathPrefix().
                if (p.IsPostBack && c.Request["new"] == "1")
                {
                    if (SaveNewasset(c, ref asid))
                    {
                        c.Response.Redirect(General.PathPrefix() + "asset.aspx?AssetID=" + asid);
                    }
                    else
                    {
                        // Every false return from SaveNewasset produces this one message,
                        // whichever check failed, including a malformed MAC address or an empty
                        // asset name; Load's own catch writes it out.
                        throw new Exception("error while saving: AssetUnique already exists! (domain/assetname or ipaddress)");
                    }
                }
                // These lookups run for both new and existing assets; asset type 66 is left out of
                // the choices, and each list is sorted by its name column.
                dsAssetTypes = DB.ExecuteDataset("select * from tsysassettypes where AssetType <> 66 order by AssetTypename");
                dsStatelist = DB.ExecuteDataset("select * from tblstate order by Statename");
                dsScanservers = DB.ExecuteDataset("select Servername from tsysASServers");
                // Distinct non-empty manufacturer and model values already stored in
                // tblAssetCustom, flattened into plain string lists.
                dsManufacturers = DB.ExecuteDataset("SELECT DISTINCT Manufacturer FROM tblAssetCustom WHERE Manufacturer <> ''").AsEnumerable().Select(x => x["Manufacturer"].ToString()).ToList();
                dsModels = DB.ExecuteDataset("SELECT DISTINCT Model FROM tblAssetCustom WHERE Model <> ''").AsEnumerable().Select(x => x["Model"].ToString()).ToList();
                // A new asset has no links yet, so it gets only the full list of static (Dynamic =
                // 0) groups and dsGroups keeps whatever was passed in. An existing asset gets its
                // linked groups plus the static groups it is not yet in.
                if (c.Request["new"] == "1")
                    dsAllGroups = DB.ExecuteDataset("select * from tblassetgroups WHERE Dynamic = 0 order by AssetGroup");
                else
                {
                    // int.Parse throws on a missing or non-numeric AssetID; that lands in the
                    // catch below and its message is written to the response.
                    dsGroups = DB.ExecuteDataset("SELECT * FROM tblAssetGroupLink INNER JOIN " +
                    "tblAssetGroups ON tblAssetGroupLink.AssetGroupID = tblAssetGroups." +
                    "AssetGroupID WHERE (tblAssetGroupLink.AssetID = @assetid) ORDER BY " +
                    "tblAssetGroups.AssetGroupID", DB.NewDBParameter("@assetid", int.Parse(c.Request["AssetID"])));
                    dsAllGroups = DB.ExecuteDataset("select * from tblassetgroups WHERE " +
                        "AssetGroupID NOT IN(SELECT AssetGroupID FROM tblAssetGroupLink" +
                        " WHERE AssetID = @assetid) AND Dynamic = 0 order by AssetGroup", DB.NewDBParameter
                     ("@assetid", int.Parse(c.Request["AssetID"])));

                }
                // Relation type 14 is excluded from the selectable types, and RelationTypeIcon16
                // is aliased to iconType for binding.
                dsRelationTypes = DB.ExecuteDataset("SELECT RelationTypeID, Name, RelationTypeIcon16 AS " +
                                                    "iconType FROM tsysAssetRelationTypes WHERE RelationTypeID " +
                                                    "<> 14 ORDER BY Name");
                // For an existing asset, a leftover staged picture named <AssetID>(temp).jpg is
                // deleted whenever the form is rendered. An upload that was never saved therefore
                // does not carry into the next edit; Saveasset is where a staged picture gets
                // promoted.
                if (c.Request["new"] != "1")
                {
                    String path = c.Server.MapPath("~/assetpictures\\" + int.Parse(c.Request["AssetID"]));
                    if (System.IO.File.Exists(path + "(temp).jpg"))
                        System.IO.File.Delete(path + "(temp).jpg");
                }
            }
            catch (Exception ex)
            {
                // Only the message is written; the method then returns, and the page renders with
                // whatever outputs were assigned before the failure.
                c.Response.Write(ex.Message);
            }
        }

        #endregion
        #region Save methods
        /// <summary>
        /// Inserts a new asset from the posted form and returns true. It returns false before
        /// writing anything when the unique key already exists, the MAC is malformed or the name is
        /// blank. asid receives the new AssetID from the tblAssets insert. Groups, relations, the
        /// picture and the log entry are written next, inside a try whose errors are swallowed. The
        /// tblAssetCustom insert and the MAC save follow; if either throws, the tblAssets and
        /// tblAssetCustom rows for asid are deleted and the message is rethrown.
        /// </summary>
        private static Boolean SaveNewasset(HttpContext c, ref int asid)
        {
            // Duplicate check on the key Getassetunique derives. When that method falls back to a
            // GUID, each call yields a different value, so this check, the checksum and the
            // inserted key each get their own GUID.
            if (DB.ExecuteDataset("SELECT * FROM tblAssets WHERE Assetunique=@p1", DB.NewDBParameter("@p1", Getassetunique(c))).Rows.Count != 0)
            {
                return false;
            }
            // One slot per custom column, Custom1 through Custom20, filled from the form after the
            // relations are written.
            String[] custom = new String[20];
            String imagepath;
            String customnames;
            int i;
            String[] grouparr;
            String[] changedrelations;
            String[] changedusers;
            String sql;
            DataTable dTtmp;
            String[] tmpagr;
            String[] tmpusr;
            String[] removeAssetRelations;
            String[] removeUserRelations;
            string HostAddress = c.Request["IPAddress"] == "" ? "" : IPAddress.Parse(Regex.Replace(c.Request["IPAddress"], "0*([0-9]+)", "${1}")).ToString();
            string strMacAddr = c.Request["macaddress"] ?? "";
            // Empty is allowed. Otherwise the value must be six hex pairs separated by colons or
            // hyphens in either letter case, e.g. 00-1a-2B-3c-4D-5e. Each separator is matched on
            // its own, so a mix of colons and hyphens also passes.
            if (strMacAddr != "" && !new Regex("^([0-9A-F]{2}[:-]){5}([0-9A-F]{2})$", RegexOptions.IgnoreCase).IsMatch(strMacAddr))
            {
                return false;
            }
            // A blank asset name stops the insert before any row is written.
            if (c.Server.HtmlDecode(c.Request["AssetName"]) == "") return false;
            // The checksum is required only when the type is -1 or an IP address or MAC was
            // posted; other keys skip it. A mismatch throws rather than returning false, so Load
            // shows Invalid checksum instead of the duplicate-key message.
            if (c.Request["Assettype"] == "-1" || HostAddress != "" || strMacAddr != "")
                if (!General.ValidChecksum(c.Request["chksm"], Getassetunique(c))) throw new Exception("Invalid checksum");
            // The numeric form of the address is matched against the StartIP to EndIP ranges in
            // tsysIPLocations, and the same object variable then holds the lookup result.
            Object locationID = General.IPtoIPnumeric(HostAddress);
            int surrogateKeyLocation = -1;
            locationID = DB.ExecuteScalar("SELECT LocationID FROM tsysIPLocations WHERE @IP BETWEEN StartIP AND EndIP", DB.NewDBParameter("@IP", locationID));
            // With no matching range the location stays -1. If a value is found but does not parse
            // as an int, TryParse sets the key to 0 rather than leaving -1.
            if (locationID != null) int.TryParse(locationID.ToString(), out surrogateKeyLocation);
            // Line breaks are flattened after HTML decoding: CRLF, a lone CR and a lone LF each
            // become one space, so a\r\nb\nc is stored as a b c.
            String strEscapedDescription = Regex.Replace(c.Server.HtmlDecode(c.Request["description"]), "\\r\\n?|\\n", " ");
            // ExecuteInsert returns the new AssetID through asid, and every later row in this
            // method keys on it. Lock flags come from checkboxes, so only the posted value on maps
            // to 1 and anything else, including absence, maps to 0.
            DB.ExecuteInsert(
                @"INSERT INTO tblAssets(Description,Descriptionlock,IPAddress,Ipnumeric,Assettype,AssetTypeLock,AssetName,AssetNameLock,AssetUnique,Domain,Scanserver,Mac,ManualMAC, LocationID) VALUES(@description, @descriptionlock, @ipaddress, @ipnumeric, @assettype, @assettypelock,  @assetname, @assetnamelock,@assetunique,@domain,@server,@mac,@manualmac,@locationid)",
                out asid, DB.NewDBParameter("@description", strEscapedDescription),
                DB.NewDBParameter("@descriptionlock", c.Request["descriptionlock"] == "on" ? 1 : 0),
                DB.NewDBParameter("@ipaddress", HostAddress),
                DB.NewDBParameter("@ipnumeric", General.IPtoIPnumeric(HostAddress)),
                DB.NewDBParameter("@assettype", c.Request["Assettype"]),
                DB.NewDBParameter("@assettypelock", c.Request["AssetTypeLock"] == "on" ? 1 : 0),
                DB.NewDBParameter("@assetname", c.Server.HtmlDecode(c.Request["AssetName"])),
                DB.NewDBParameter("@assetnamelock", c.Request["AssetNameLock"] == "on" ? 1 : 0),
                DB.NewDBParameter("@assetunique", Getassetunique(c)),
                DB.NewDBParameter("@domain", c.Server.HtmlDecode(c.Request["domain"])),
                DB.NewDBParameter("@server", c.Server.HtmlDecode(c.Request["scanserver"])),
                DB.NewDBParameter("@mac", strMacAddr),
                DB.NewDBParameter("@manualmac", c.Request["manualmac"] == "on" ? 1 : 0), DB.NewDBParameter("@locationid", surrogateKeyLocation)
                );
            // Group ids arrive as a comma list, and each id is parsed and linked on its own. A
            // failing item, such as non-numeric text or an insert that throws, is skipped silently
            // so the rest still link.
            if (c.Request["assetgroups"] != null)
            {
                grouparr = c.Server.HtmlDecode(c.Request["assetgroups"]).Split(',');
                for (int val = 0; val < grouparr.Length; val++)
                {
                    String s = grouparr[val];
                    try
                    {
                        int.Parse(s);
                        DB.ExecuteNonQuery("INSERT INTO tblAssetGroupLink(AssetID,AssetGroupID) VALUES(@AssetID,@AssetGroupID)",
                                           DB.NewDBParameter("@AssetID", asid), DB.NewDBParameter("@AssetGroupID", int.Parse(s)));
                    }
                    catch
                    {
                    }
                }
            }

            // Each of the four relation lists is comma separated; a missing or empty field becomes
            // an empty array, so the matching loop below does nothing.
            if (c.Request["newAssetRelations"] != null && c.Request["newAssetRelations"] != "")
            {
                changedrelations = c.Request["newAssetRelations"].Split(',');
            }
            else
            {
                changedrelations = new String[0];
            }
            if (c.Request["newUserRelations"] != null && c.Request["newUserRelations"] != "")
            {
                changedusers = c.Request["newUserRelations"].Split(',');
            }
            else
            {
                changedusers = new String[0];
            }

            // Remove lists hold the first token of relation entries. An entry added and then
            // removed in the same edit is matched by that token below and never inserted.
            if (c.Request["removeAssetRelations"] != null && c.Request["removeAssetRelations"] != "")
            {
                removeAssetRelations = c.Request["removeAssetRelations"].Split(',');
            }
            else
            {
                removeAssetRelations = new String[0];
            }
            if (c.Request["removeUserRelations"] != null && c.Request["removeUserRelations"] != "")
            {
                removeUserRelations = c.Request["removeUserRelations"].Split(',');
            }
            else
            {
                removeUserRelations = new String[0];
            }
            // Errors from relations, picture handling and logging are swallowed by the empty
            // catch. The asset row stays, and control continues to the custom-field insert.
            try
            {
                if (changedrelations.Length != 0)
                {
                    foreach (string u in changedrelations)
                    {
                        // Each entry is id;parent;child;type;startdate. Token 0 only keys the
                        // comments field and the remove list, and a parent or child of 0 stands
                        // for the asset being created. E.g. 7;0;42;5;... stores parent = asid,
                        // child 42, type 5, with comments from field comments7.
                        tmpagr = u.Split(';');
                        if (tmpagr.Length >= 4)
                        {
                            // The start date must match the current user's DateFormat. When
                            // TryParseExact fails, its out value is DateTime.MinValue, and that is
                            // what gets stored.
                            DateTime.TryParseExact(tmpagr[4], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime strartdate);
                            if (!removeAssetRelations.Contains(tmpagr[0]))
                            {
                                DB.ExecuteNonQuery(
                             "INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type, Comments,StartDate) " +
                             "VALUES (@ParentAssetID, @ChildAssetID, @type, @Comments,@StartDate)",
                             DB.NewDBParameter("@ParentAssetID", tmpagr[1] == "0" ? asid.ToString(CultureInfo.InvariantCulture) : tmpagr[1]),
                             DB.NewDBParameter("@ChildAssetID", tmpagr[2] == "0" ? asid.ToString(CultureInfo.InvariantCulture) : tmpagr[2]),
                             DB.NewDBParameter("@type", tmpagr[3]), DB.NewDBParameter("@Comments", c.Request["comments" + tmpagr[0]]),
                             DB.NewDBParameter("@StartDate", strartdate)
                                );
                            }
                        }
                    }
                }
                if (changedusers.Length != 0)
                {
                    foreach (string u in changedusers)
                    {
                        // User entries use the same layout, with username and user domain in
                        // tokens 1 and 2: id;username;domain;type;startdate. Comments come from
                        // usercomments plus the id, and each row is attached to asid.
                        tmpusr = u.Split(';');
                        if (tmpusr.Length >= 4)
                        {
                            DateTime.TryParseExact(tmpusr[4], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime strartdate);
                            if (!removeUserRelations.Contains(tmpusr[0]))
                            {
                                DB.ExecuteNonQuery("INSERT INTO tblAssetUserRelations (Username, Userdomain, AssetID, Type, Comments, StartDate) VALUES " +
                                                   "(@Username, @Userdomain, @AssetID, @type, @Comments, @StartDate)",
                                                   DB.NewDBParameter("@Username", tmpusr[1]),
                                                   DB.NewDBParameter("@Userdomain", tmpusr[2]),
                                                   DB.NewDBParameter("@AssetID", asid),
                                                   DB.NewDBParameter("@type", tmpusr[3]),
                                                   DB.NewDBParameter("@Comments", c.Request["usercomments" + tmpusr[0]]),
                                                   DB.NewDBParameter("@StartDate", strartdate)
                                                   );
                            }
                        }
                    }
                }
                // The staged upload is found by the posted tempid rather than an AssetID.
                // IsInsideFolder rejects a tempid that resolves outside assetpictures, e.g. one
                // with ..\ segments, before the file is touched.
                imagepath = c.Server.MapPath("~/") + General.PathCombine("assetpictures", c.Request["tempid"]);
                if (IsInsideFolder(c.Server.MapPath("~/") + "assetpictures", imagepath + "(temp).jpg") && System.IO.File.Exists(imagepath + "(temp).jpg"))
                {
                    // The picture is decoded and written again under the new AssetID, then the
                    // staged file is removed. Dispose comes first because System.Drawing keeps the
                    // source file open while the Image is alive.
                    Image imgX = System.Drawing.Image.FromFile(imagepath + "(temp).jpg");
                    imgX.Save(c.Server.MapPath("~/") + General.PathCombine("assetpictures", asid + ".jpg"));
                    imgX.Dispose();
                    System.IO.File.Delete(imagepath + "(temp).jpg");
                }
                // Reached only when the relation and picture steps did not throw; an exception
                // skips past it to the empty catch.
                LoggingController.InsertLogItem(2, "Added asset with name '" + c.Server.HtmlDecode(c.Request["AssetName"]) + "'. (Assets)", User.Current());
            }
            catch
            {
            }

            // The VALUES list follows the column list position by position; @p1 is the AssetID.
            sql = "INSERT INTO tblAssetCustom(State,PurchaseDate,Warrantydate,LastPatched,LastFullbackup,LastFullimage,OrderNumber,Comments,Location," +
                  "LocationLock,Building,Department,Branchoffice,BarCode,Custom1,Custom2,Custom3,Custom4,Custom5,Custom6,Custom7,Custom8,Custom9,Custom10," +
                  "Manufacturer,ManufacturerLock,Contact,ContactLock,Model,ModelLock,Serialnumber,SerialnumberLock,Custom11,Custom12,Custom13,Custom14,Custom15," +
                  "Custom16,Custom17,Custom18,Custom19,Custom20,AssetID, PurchaseDateLock, WarrantyDateLock, PreventCleanup, SystemSKU, LockSystemSKU) VALUES(";
            sql += " @state,@purchasedate,@warrantydate,@lastpatched,@lastfullbackup,@lastfullimage,@ordernumber,@comments,@location,@locationlock,@building,@department,@branchoffice,@barcode,@custom1,@custom2,@custom3,@custom4,@custom5,@custom6,@custom7,@custom8," +
                    "@custom9,@custom10,@manufacturer,@manufacturerlock,@contact,@contactlock,@model,@modellock,@serialnumber,@serialnumberlock,@custom11,@custom12,@custom13,@custom14,@custom15,@custom16,@custom17,@custom18,@custom19,@custom20, @p1, @pdl, @wdl, @preventcleanup, @SystemSKU, @lockSystemSKU)";

            try
            {
                // tsysCustomNames is read in row order, and row i's Type governs Custom(i+1).
                // Fewer than 20 rows makes Rows[i] throw, which rolls the asset back through the
                // catch below.
                customnames = "SELECT Type FROM tsysCustomNames";
                dTtmp = DB.ExecuteDataset(customnames);
                for (i = 0; i < 20; i++)
                {
                    // For a posted field, Type 3 turns on into yes and anything else into no, Type
                    // 2 goes through General.GetSaveDate and is stored as text, and other types
                    // keep the posted text; the result is HTML-decoded. An absent field stores no
                    // for Type 3 and an empty string otherwise. An unchecked checkbox is never
                    // posted by the browser, so it becomes no this way.
                    custom[i] = c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)] != null ? c.Server.HtmlDecode(dTtmp.Rows[i]["Type"].ToString() == "3" ? (c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)].ToString(CultureInfo.InvariantCulture) == "on" ? "yes" : "no") : (dTtmp.Rows[i]["Type"].ToString() == "2" ? (General.GetSaveDate(c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)].ToString(CultureInfo.InvariantCulture), false)).ToString() : c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)])) : ((dTtmp.Rows[i]["Type"].ToString() == "3") ? "no" : "");
                }

                int customid;
                // Date fields pass through General.GetSaveDate with false before binding, the same
                // call used for Type 2 custom fields.
                DB.ExecuteInsert(sql,
                                 out customid,
                                 DB.NewDBParameter("@p1", asid),
                                 DB.NewDBParameter("@assettype", c.Request["assettype"]),
                                 DB.NewDBParameter("@barcode", c.Server.HtmlDecode(c.Request["barcode"])),
                                 DB.NewDBParameter("@branchoffice", c.Server.HtmlDecode(c.Request["branchoffice"])),
                                 DB.NewDBParameter("@building", c.Server.HtmlDecode(c.Request["building"])),
                                 DB.NewDBParameter("@comments", c.Server.HtmlDecode(c.Request["comments"])),
                                 DB.NewDBParameter("@contact", c.Server.HtmlDecode(c.Request["contact"])),
                                 DB.NewDBParameter("@custom1", custom[0]),
                                 DB.NewDBParameter("@custom10", custom[9]),
                                 DB.NewDBParameter("@custom11", custom[10]),
                                 DB.NewDBParameter("@custom12", custom[11]),
                                 DB.NewDBParameter("@custom13", custom[12]),
                                 DB.NewDBParameter("@custom14", custom[13]),
                                 DB.NewDBParameter("@custom15", custom[14]),
                                 DB.NewDBParameter("@custom16", custom[15]),
                                 DB.NewDBParameter("@custom17", custom[16]),
                                 DB.NewDBParameter("@custom18", custom[17]),
                                 DB.NewDBParameter("@custom19", custom[18]),
                                 DB.NewDBParameter("@custom2", custom[1]),
                                 DB.NewDBParameter("@custom20", custom[19]),
                                 DB.NewDBParameter("@custom3", custom[2]),
                                 DB.NewDBParameter("@custom4", custom[3]),
                                 DB.NewDBParameter("@custom5", custom[4]),
                                 DB.NewDBParameter("@custom6", custom[5]),
                                 DB.NewDBParameter("@custom7", custom[6]),
                                 DB.NewDBParameter("@custom8", custom[7]),
                                 DB.NewDBParameter("@custom9", custom[8]),
                                 DB.NewDBParameter("@department", c.Server.HtmlDecode(c.Request["department"])),
                                 DB.NewDBParameter("@description", strEscapedDescription),
                                 DB.NewDBParameter("@domain", c.Server.HtmlDecode(c.Request["domain"])),
                                 DB.NewDBParameter("@ipaddress", HostAddress),
                                 DB.NewDBParameter("@lastfullbackup", General.GetSaveDate(c.Request["lastbackup"], false)),
                                 DB.NewDBParameter("@lastfullimage", General.GetSaveDate(c.Request["lastimage"], false)),
                                 DB.NewDBParameter("@lastpatched", General.GetSaveDate(c.Request["lastpatched"], false)),
                                 DB.NewDBParameter("@location", c.Server.HtmlDecode(c.Request["location"])),
                                 DB.NewDBParameter("@manufacturer", c.Server.HtmlDecode(c.Request["manufacturer"])),
                                 DB.NewDBParameter("@model", c.Server.HtmlDecode(c.Request["model"])),
                                 DB.NewDBParameter("@ordernumber", c.Request["order"]),
                                 DB.NewDBParameter("@purchasedate", General.GetSaveDate(c.Request["purchased"], false)),
                                 DB.NewDBParameter("@serialnumber", c.Server.HtmlDecode(c.Request["serial"])),
                                 DB.NewDBParameter("@state", c.Server.HtmlDecode(c.Request["state"])),
                                 DB.NewDBParameter("@warrantydate", General.GetSaveDate(c.Request["warranty"], false)),
                                 DB.NewDBParameter("@locationlock", c.Request["locationlock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@manufacturerlock", c.Request["manufacturerlock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@contactlock", c.Request["contactlock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@modellock", c.Request["modellock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@serialnumberlock", c.Request["SerialnumberLock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@pdl", c.Request["PurchaseDateLock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@wdl", c.Request["WarrantyDateLock"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@preventcleanup", c.Request["PreventCleanup"] == "on" ? 1 : 0),
                                 DB.NewDBParameter("@SystemSKU", c.Request["SystemSKU"]),
                                 DB.NewDBParameter("@lockSystemSKU", c.Request["LockSystemSKU"] == "on" ? 1 : 0)
                                    );
                // The MAC is validated and saved only after both rows exist because both calls
                // take asid. An exception from either one rolls back the asset the same way a
                // failed insert does.
                if (!string.IsNullOrWhiteSpace(strMacAddr))
                {
                    AssetController.ValidateAssetMac(strMacAddr, asid);
                    AssetController.SaveAssetMac(strMacAddr, asid);
                }
            }
            catch (Exception ex)
            {
                // Compensating cleanup in place of a transaction: the tblAssets and tblAssetCustom
                // rows for asid are deleted.
                DB.ExecuteNonQuery("DELETE FROM tblAssets WHERE AssetID=@AssetID",
                                   DB.NewDBParameter("@AssetID", asid));
                DB.ExecuteNonQuery("DELETE FROM tblAssetCustom WHERE AssetID=@AssetID",
                                   DB.NewDBParameter("@AssetID", asid));
                // Only the message is carried on; Load's catch writes it to the response.
                throw new Exception(ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Parses with DateTime.TryParse under the current culture, then reformats by splicing the
        /// user's DateFormat into a format item, e.g. dd-MM-yyyy builds {0:dd-MM-yyyy}. Unparseable
        /// or empty input returns an empty string instead of throwing.
        /// </summary>
        public static String FormatDateTime(String date)
        {
            DateTime tempDate;
            return DateTime.TryParse(date, out tempDate) ? String.Format("{0:" + User.Current().DateFormat + "}", tempDate) : "";
        }

        /// <summary>
        /// Applies a posted edit to the existing asset named by the assetid field. Group links are
        /// added and removed first, then the MAC is validated and saved and the checksum is checked
        /// against the stored key. Relation and picture changes follow inside a try whose errors
        /// are swallowed. The tblAssetCustom and tblAssets updates and the unique-key update run
        /// after that, whether or not that try failed. Exceptions outside the try propagate to
        /// Load, which writes their message.
        /// </summary>
        private static void Saveasset(HttpContext c)
        {
            String[] custom = new String[20];
            String strImagePath, customnames, strEscapedDescription, sql;
            int i, parsedVal;
            Object objLocationID, objIpnumeric;
            String[] grouparr, agrel;
            String[] changedagrel, usrel, changedusrel, removeAssetRelations, removeUserRelations;
            DataTable dsRelationsOfAsset;
            // Parsed once for the group links, while later queries read the assetid field again.
            // int.Parse throws on a missing or non-numeric value before anything is written.
            Int32 asid = Int32.Parse(c.Request["assetid"]);

            // The MAC is uppercased, so the value passed to AssetController and the one written to
            // tblAssets.Mac share one letter case.
            string strMacAddr = c.Request["macaddress"].ToUpper() ?? "";
            if (c.Request["assetgroups"] != null)
            {
                // Checked groups arrive in assetgroups. Id 0 is skipped, and a failing item is
                // swallowed so the others still link.
                grouparr = c.Server.HtmlDecode(c.Request["assetgroups"]).Split(',');
                for (i = 0; i < grouparr.Length; i++)
                {
                    String s = grouparr[i];
                    try
                    {
                        int parsedGroupId = int.Parse(s);
                        if (parsedGroupId == 0)
                            continue;
                        DB.ExecuteNonQuery("INSERT INTO tblAssetGroupLink(AssetID,AssetGroupID) VALUES(@AssetID,@AssetGroupID)",
                                           DB.NewDBParameter("@AssetID", asid), DB.NewDBParameter("@AssetGroupID", parsedGroupId));
                    }
                    catch { }
                }
            }
            // assetgroupsavailable lists groups to unlink. Unlike assetgroups it is not
            // HTML-decoded, and non-numeric items fail int.Parse and are skipped.
            if (c.Request["assetgroupsavailable"] != null)
            {
                grouparr = c.Request["assetgroupsavailable"].Split(',');
                for (i = 0; i < grouparr.Length; i++)
                {
                    String s = grouparr[i];
                    try
                    {
                        var parsedAgId = int.Parse(s);
                        DB.ExecuteNonQuery("DELETE FROM tblAssetGroupLink WHERE AssetID=@AssetID AND AssetGroupID=@AssetGroupID",
                                           DB.NewDBParameter("@AssetID", asid), DB.NewDBParameter("@AssetGroupID", parsedAgId));
                    }
                    catch { }
                }
            }
            string HostAddress = c.Request["IPAddress"] == "" ? "" : IPAddress.Parse(Regex.Replace(c.Request["IPAddress"], "0*([0-9]+)", "${1}")).ToString();

            // Type -1 assets skip the AssetController MAC validation and save, though the
            // uppercased MAC is still written to tblAssets.Mac further down.
            if (c.Request["assettype"] != "-1" && !string.IsNullOrWhiteSpace(strMacAddr))
            {
                AssetController.ValidateAssetMac(strMacAddr, asid);
                AssetController.SaveAssetMac(strMacAddr, asid);
            }
            // The checksum is compared against AssetUnique as currently stored, not the key the
            // form would derive; the derived key is written only at the very end.
            if (!General.ValidChecksum(c.Request["chksm"], DB.ExecuteScalar("SELECT AssetUnique FROM tblAssets WHERE AssetID = @p1",
                                  DB.NewDBParameter("@p1", c.Request["AssetID"])).ToString())) throw new Exception("Invalid checksum");

            // Missing or empty lists become empty arrays, as for a new asset.
            if (c.Request["newAssetRelations"] != null && c.Request["newAssetRelations"] != "")
            {
                agrel = c.Request["newAssetRelations"].Split(',');
            }
            else
            {
                agrel = new String[0];
            }
            if (c.Request["newUserRelations"] != null && c.Request["newUserRelations"] != "")
            {
                usrel = c.Request["newUserRelations"].Split(',');
            }
            else
            {
                usrel = new String[0];
            }

            if (c.Request["removeAssetRelations"] != null && c.Request["removeAssetRelations"] != "")
            {
                removeAssetRelations = c.Request["removeAssetRelations"].Split(',');
            }
            else
            {
                removeAssetRelations = new String[0];
            }
            if (c.Request["removeUserRelations"] != null && c.Request["removeUserRelations"] != "")
            {
                removeUserRelations = c.Request["removeUserRelations"].Split(',');
            }
            else
            {
                removeUserRelations = new String[0];
            }
            try
            {
                // Removals run first and are keyed by RelationID, and non-numeric entries are
                // ignored. The same list later keeps pending new entries with a matching token 0
                // from being inserted.
                if (removeAssetRelations.Length != 0)
                {
                    foreach (string u in removeAssetRelations)
                    {
                        if (int.TryParse(u, out parsedVal))
                        {
                            DB.ExecuteNonQuery(
                                "DELETE FROM tblAssetRelations WHERE RelationID = @RelationID",
                                DB.NewDBParameter("@RelationID", parsedVal));
                        }
                    }
                }
                // Remaining relations where this asset is parent or child. The same id is bound
                // under two names because the query uses two parameters.
                dsRelationsOfAsset = DB.ExecuteDataset("SELECT RelationID FROM tblAssetRelations WHERE ChildAssetID=@id OR ParentAssetID=@idd",
                    DB.NewDBParameter("@id", c.Request["AssetID"]), DB.NewDBParameter("@idd", c.Request["AssetID"]));
                // Comments are overwritten only for relations whose comments<RelationID> field was
                // posted; a relation without a field keeps its text.
                foreach (DataRow relationRow in dsRelationsOfAsset.Rows)
                {
                    if (c.Request["comments" + relationRow["RelationID"]] != null)
                    {
                        DB.ExecuteNonQuery(
                            "UPDATE tblAssetRelations SET " +
                            "Comments=@Comments WHERE RelationID=@RelationID",
                            DB.NewDBParameter("@Comments", c.Request["comments" + relationRow["RelationID"]]),
                            DB.NewDBParameter("@RelationID", relationRow["RelationID"])
                            );
                    }
                }
                // A non-empty startdateasset<RelationID> field replaces the stored date. Text that
                // does not match the user's DateFormat is stored as DateTime.MinValue.
                foreach (DataRow relationRow in dsRelationsOfAsset.Rows)
                {
                    string startDateString = c.Request["startdateasset" + relationRow["RelationID"]];
                    if (startDateString != null && startDateString != "")
                    {
                        DateTime.TryParseExact(startDateString, User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime relationStartDate);
                        DB.ExecuteNonQuery(
                            "UPDATE tblAssetRelations SET " +
                            "StartDate=@StartDate WHERE RelationID=@RelationID",
                            DB.NewDBParameter("@StartDate", relationStartDate),
                            DB.NewDBParameter("@RelationID", relationRow["RelationID"])
                            );
                    }
                }
                // New relations use the same id;parent;child;type;startdate layout as for a new
                // asset, with 0 meaning this asset. A row is inserted only when none has the same
                // parent, child, type, comments and start date, so posting the same entry again
                // does not duplicate it.
                if (agrel.Length != 0)
                {
                    foreach (string u in agrel)
                    {
                        changedagrel = u.Split(';');
                        if (changedagrel.Length >= 4)
                        {
                            DateTime.TryParseExact(changedagrel[4], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime relationStartDate);
                            if (!removeAssetRelations.Contains(changedagrel[0]))
                            {
                                if (
                                    DB.ExecuteDataset(
                                        "SELECT RelationID FROM tblAssetRelations WHERE ParentAssetID=@PID AND ChildAssetID=@CID AND Type=@type AND Comments = @comm AND StartDate = @StartDate",
                                        DB.NewDBParameter("@PID", changedagrel[1] == "0" ? c.Request["assetid"] : changedagrel[1]),
                                        DB.NewDBParameter("@CID", changedagrel[2] == "0" ? c.Request["assetid"] : changedagrel[2]),
                                        DB.NewDBParameter("@type", changedagrel[3]), DB.NewDBParameter("@StartDate", relationStartDate), DB.NewDBParameter("@comm", c.Request["comments" + changedagrel[0]])).Rows.Count == 0)
                                {
                                    DB.ExecuteNonQuery(
                                        "INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type, Comments,StartDate) " +
                                        "VALUES (@ParentAssetID, @ChildAssetID, @type, @Comments,@StartDate)",
                                        DB.NewDBParameter("@ParentAssetID", changedagrel[1] == "0" ? c.Request["assetid"] : changedagrel[1]),
                                        DB.NewDBParameter("@ChildAssetID", changedagrel[2] == "0" ? c.Request["assetid"] : changedagrel[2]),
                                        DB.NewDBParameter("@type", changedagrel[3]), DB.NewDBParameter("@StartDate", relationStartDate), DB.NewDBParameter("@Comments", c.Request["comments" + changedagrel[0]])
                                        );
                                }
                            }
                        }
                    }
                }
                // User relation removals, comment updates and start dates follow the
                // asset-relation pattern, keyed by RelationID and by the usercomments<RelationID>
                // and startdate<RelationID> fields.
                if (removeUserRelations.Length != 0)
                {
                    foreach (string u in removeUserRelations)
                    {
                        if (int.TryParse(u, out parsedVal))
                        {
                            DB.ExecuteNonQuery(
                                    "DELETE FROM tblAssetUserRelations WHERE RelationID = @RelationID",
                                    DB.NewDBParameter("@RelationID", parsedVal)
                                );
                        }
                    }
                }
                DataTable dsRelationOfUsers = DB.ExecuteDataset(
                    "SELECT RelationID FROM tblAssetUserRelations WHERE AssetID=@id",
                    DB.NewDBParameter("@id", c.Request["AssetID"]));
                foreach (DataRow relationRow in dsRelationOfUsers.Rows)
                {
                    if (c.Request["usercomments" + relationRow["RelationID"]] != null)
                    {
                        DB.ExecuteNonQuery(
                            "UPDATE tblAssetUserRelations SET " +
                            "Comments=@Comments WHERE RelationID=@RelationID",
                            DB.NewDBParameter("@Comments", c.Request["usercomments" + relationRow["RelationID"]]),
                            DB.NewDBParameter("@RelationID", relationRow["RelationID"])
                            );
                    }
                }
                foreach (DataRow relationRow in dsRelationOfUsers.Rows)
                {
                    // As in the asset loop, an empty start-date field leaves the stored date
                    // unchanged.
                    if (!string.IsNullOrEmpty(c.Request["startdate" + relationRow["RelationID"]]))
                    {
                        DateTime.TryParseExact(c.Request["startdate" + relationRow["RelationID"]], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime relationStartDate);
                        DB.ExecuteNonQuery(
                            "UPDATE tblAssetUserRelations SET " +
                            "StartDate=@StartDate WHERE RelationID=@RelationID",
                            DB.NewDBParameter("@StartDate", relationStartDate),
                            DB.NewDBParameter("@RelationID", relationRow["RelationID"])
                            );
                    }
                }
                // A pending user relation is inserted only when no row has the same username,
                // domain, asset, type, comments and start date.
                if (usrel.Length != 0)
                {
                    foreach (String u in usrel)
                    {
                        changedusrel = u.Split(';');
                        if (changedusrel.Length >= 4)
                        {
                            DateTime.TryParseExact(changedusrel[4], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime relationStartDate);
                            if (!removeUserRelations.Contains(changedusrel[0]))
                            {
                                if (DB.ExecuteDataset("SELECT RelationID FROM tblAssetUserRelations " +
                                    "WHERE Username=@UN AND Userdomain=@domain AND AssetID=@AID AND Type=@type AND Comments = @comm AND StartDate = @StartDate",
                                    DB.NewDBParameter("@UN", changedusrel[1]), DB.NewDBParameter("@domain", changedusrel[2]),
                                    DB.NewDBParameter("@AID", c.Request["assetid"]), DB.NewDBParameter("@type", changedusrel[3]), DB.NewDBParameter("@comm", c.Request["usercomments" + changedusrel[0]]), DB.NewDBParameter("@StartDate", relationStartDate)).Rows.Count == 0)
                                    DB.ExecuteNonQuery("INSERT INTO tblAssetUserRelations (Username, Userdomain, AssetID, Type, Comments,StartDate) VALUES " +
                                                       "(@Username, @Userdomain, @AssetID, @type, @Comments,@StartDate)",
                                                       DB.NewDBParameter("@Username", changedusrel[1]),
                                                       DB.NewDBParameter("@Userdomain", changedusrel[2]),
                                                       DB.NewDBParameter("@AssetID", c.Request["assetid"]),
                                                       DB.NewDBParameter("@type", changedusrel[3]),
                                                       DB.NewDBParameter("@Comments", c.Request["usercomments" + changedusrel[0]]),
                                                       DB.NewDBParameter("@StartDate", relationStartDate));
                            }
                        }
                    }
                }
                // The picture is stored as assetpictures\<assetid>.jpg, with a staged upload
                // beside it at <assetid>(temp).jpg.
                strImagePath = c.Server.MapPath("~/") + General.PathCombine("assetpictures", c.Request["assetid"]);
                // delimg=1 takes precedence over a staged upload. The picture is deleted, and any
                // staged file is left for Load to remove when the page renders after the redirect.
                if (c.Request["delimg"] == "1")
                {
                    if (System.IO.File.Exists(strImagePath + ".jpg"))
                        System.IO.File.Delete(strImagePath + ".jpg");

                    AssetActions.UpdateThumbnailVersion(int.Parse(c.Request["assetid"]));
                }
                else if (System.IO.File.Exists(strImagePath + "(temp).jpg"))
                {
                    // The old picture is deleted before the staged one is re-encoded into its
                    // place. The Image is disposed before the staged file is deleted because
                    // System.Drawing holds the source file open while it is alive.
                    if (System.IO.File.Exists(strImagePath + ".jpg"))
                        System.IO.File.Delete(strImagePath + ".jpg");

                    Image imgX = System.Drawing.Image.FromFile(strImagePath + "(temp).jpg");
                    imgX.Save(strImagePath + ".jpg");
                    imgX.Dispose();
                    System.IO.File.Delete(strImagePath + "(temp).jpg");
                    // Both picture branches call AssetActions.UpdateThumbnailVersion for the asset
                    // after the file change.
                    AssetActions.UpdateThumbnailVersion(int.Parse(c.Request["assetid"]));
                }
                // Reached only when the relation and picture steps did not throw.
                LoggingController.InsertLogItem(1, "Altered asset with name '" + c.Server.HtmlDecode(c.Request["AssetName"]) + "'. (Assets)", User.Current());
            }
            catch
            {
            }
            {
                // This block is not part of the catch above. It runs once the try ends either way,
                // so the field updates are saved even when relation or picture handling failed.
                sql = "UPDATE [tblAssetCustom] SET ";
                sql += @"[State]=@state,[PurchaseDate]=@purchasedate,[Warrantydate]=@warrantydate,[LastPatched]=@lastpatched,
                [LastFullbackup]=@lastfullbackup,[LastFullimage]=@lastfullimage,[OrderNumber]=@ordernumber,[Comments]=@comments,
                [Location]=@location,[LocationLock]=@locationlock,[Building]=@building,[Department]=@department,[Branchoffice]=@branchoffice,
                [BarCode]=@barcode,[Custom1]=@custom1,[Custom2]=@custom2,[Custom3]=@custom3,[Custom4]=@custom4,[Custom5]=@custom5,
                [Custom6]=@custom6,[Custom7]=@custom7,[Custom8]=@custom8,[Custom9]=@custom9,[Custom10]=@custom10,[Manufacturer]=@manufacturer,
                [ManufacturerLock]=@manufacturerlock,[Contact]=@contact,[ContactLock]=@contactlock,[Model]=@model,[ModelLock]=@modellock,
                [Serialnumber]=@serialnumber,[SerialnumberLock]=@serialnumberlock,
                [Custom11]=@custom11,[Custom12]=@custom12,[Custom13]=@custom13,[Custom14]=@custom14,[Custom15]=@custom15,
                [Custom16]=@custom16,[Custom17]=@custom17,[Custom18]=@custom18,[Custom19]=@custom19,[Custom20]=@custom20,
                [DNSName]=@dns,PurchaseDateLock=@pdl,WarrantyDateLock=@wdl,PreventCleanup=@preventcleanup,
                SystemSKU = @SystemSKU ,LockSystemSKU=@LockSystemSKU";
                sql += @" WHERE [AssetID]=@AssetID";
                // Custom field types are read the same way as for a new asset, with row i
                // governing Custom(i+1).
                customnames = "SELECT Type FROM tsysCustomNames";
                DataTable tmp = DB.ExecuteDataset(customnames);
                for (i = 0; i < 20; i++)
                {
                    // Same mapping as for a new asset. An unchecked Type 3 field stores no and an
                    // absent text field stores an empty string, so all 20 custom columns are
                    // overwritten on each save.
                    custom[i] = c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)] != null ? c.Server.HtmlDecode(tmp.Rows[i]["Type"].ToString() == "3" ? (c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)].ToString(CultureInfo.InvariantCulture) == "on" ? "yes" : "no") : (tmp.Rows[i]["Type"].ToString() == "2" ? (General.GetSaveDate(c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)].ToString(CultureInfo.InvariantCulture), false)).ToString() : c.Request["customfield" + (i + 1).ToString(CultureInfo.InvariantCulture)])) : ((tmp.Rows[i]["Type"].ToString() == "3") ? "no" : "");
                }
                {
                    // Line breaks become single spaces, as for a new asset.
                    strEscapedDescription = Regex.Replace(c.Server.HtmlDecode(c.Request["description"]), "\\r\\n?|\\n", " ");
                    // Besides the columns the new-asset insert writes, this update also sets
                    // DNSName.
                    DB.ExecuteNonQuery(
                                       sql,
                                       new IDbDataParameter[]
                                           {
                                               DB.NewDBParameter("@AssetID", int.Parse(c.Request["assetid"])),
                                               DB.NewDBParameter("@assettype", c.Request["assettype"]),
                                               DB.NewDBParameter("@barcode", c.Server.HtmlDecode(c.Request["barcode"])),
                                               DB.NewDBParameter("@branchoffice", c.Server.HtmlDecode(c.Request["branchoffice"])),
                                               DB.NewDBParameter("@building", c.Server.HtmlDecode(c.Request["building"])),
                                               DB.NewDBParameter("@comments", c.Server.HtmlDecode(c.Request["comments"])),
                                               DB.NewDBParameter("@contact", c.Server.HtmlDecode(c.Request["contact"])),
                                               DB.NewDBParameter("@custom1", custom[0]),
                                               DB.NewDBParameter("@custom10", custom[9]),
                                               DB.NewDBParameter("@custom11", custom[10]),
                                               DB.NewDBParameter("@custom12", custom[11]),
                                               DB.NewDBParameter("@custom13", custom[12]),
                                               DB.NewDBParameter("@custom14", custom[13]),
                                               DB.NewDBParameter("@custom15", custom[14]),
                                               DB.NewDBParameter("@custom16", custom[15]),
                                               DB.NewDBParameter("@custom17", custom[16]),
                                               DB.NewDBParameter("@custom18", custom[17]),
                                               DB.NewDBParameter("@custom19", custom[18]),
                                               DB.NewDBParameter("@custom2", custom[1]),
                                               DB.NewDBParameter("@custom20", custom[19]),
                                               DB.NewDBParameter("@custom3", custom[2]),
                                               DB.NewDBParameter("@custom4", custom[3]),
                                               DB.NewDBParameter("@custom5", custom[4]),
                                               DB.NewDBParameter("@custom6", custom[5]),
                                               DB.NewDBParameter("@custom7", custom[6]),
                                               DB.NewDBParameter("@custom8", custom[7]),
                                               DB.NewDBParameter("@custom9", custom[8]),
                                               DB.NewDBParameter("@department", c.Server.HtmlDecode(c.Request["department"])),
                                               DB.NewDBParameter("@description", strEscapedDescription),
                                               DB.NewDBParameter("@domain", c.Server.HtmlDecode(c.Request["domain"])),
                                               DB.NewDBParameter("@ipaddress", HostAddress),
                                               DB.NewDBParameter("@lastfullbackup", General.GetSaveDate(c.Request["lastbackup"], false)),
                                               DB.NewDBParameter("@lastfullimage", General.GetSaveDate(c.Request["lastimage"], false)),
                                               DB.NewDBParameter("@lastpatched", General.GetSaveDate(c.Request["lastpatched"], false)),
                                               DB.NewDBParameter("@location", c.Server.HtmlDecode(c.Request["location"])),
                                               DB.NewDBParameter("@manufacturer", c.Server.HtmlDecode(c.Request["manufacturer"])),
                                               DB.NewDBParameter("@model", c.Server.HtmlDecode(c.Request["model"])),
                                               DB.NewDBParameter("@ordernumber", c.Server.HtmlDecode(c.Request["order"])),
                                               DB.NewDBParameter("@purchasedate", General.GetSaveDate(c.Request["purchased"], false)),
                                               DB.NewDBParameter("@serialnumber", c.Server.HtmlDecode(c.Request["serial"])),
                                               DB.NewDBParameter("@state", c.Server.HtmlDecode(c.Request["state"])),
                                               DB.NewDBParameter("@warrantydate", General.GetSaveDate(c.Request["warranty"], false)),
                                               DB.NewDBParameter("@locationlock", c.Request["locationlock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@manufacturerlock", c.Request["manufacturerlock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@contactlock", c.Request["contactlock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@modellock", c.Request["modellock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@serialnumberlock", c.Request["SerialnumberLock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@dns", c.Server.HtmlDecode(c.Request["DNSName"])),
                                               DB.NewDBParameter("@pdl", c.Request["PurchaseDateLock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@wdl", c.Request["WarrantyDateLock"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@preventcleanup", c.Request["PreventCleanup"] == "on" ? 1 : 0),
                                               DB.NewDBParameter("@SystemSKU", c.Request["SystemSKU"]),
                                               DB.NewDBParameter("@LockSystemSKU", c.Request["LockSystemSKU"] == "on" ? 1 : 0)
                                           });
                    #region save ipv4 and ipnumeric
                    // The location is derived again from the address on every save. No matching
                    // range leaves -1, and a found value that does not parse as an int gives 0.
                    objIpnumeric = General.IPtoIPnumeric(HostAddress);

                    int strLocationID = -1;
                    objLocationID = DB.ExecuteScalar("SELECT LocationID FROM tsysIPLocations WHERE @IP BETWEEN StartIP AND EndIP", DB.NewDBParameter("@IP", objIpnumeric));
                    if (objLocationID != null) int.TryParse(objLocationID.ToString(), out strLocationID);


                    // tblAssets is updated after tblAssetCustom. The statement also writes FQDN,
                    // which the new-asset insert does not, and leaves AssetUnique to the step
                    // below.
                    DB.ExecuteNonQuery(
                         "UPDATE tblAssets SET " +
                         "Description=@description, Descriptionlock=@descriptionlock, IPAddress=@ipaddress, Ipnumeric=@ipnumeric, Assettype=@assettype, AssetTypeLock=@assettypelock, " +
                         " AssetName=@assetname, AssetNameLock=@assetnamelock, Domain=@domain, Scanserver=@server, [FQDN]=@fqdn, Mac=@mac, ManualMAC=@manualmac, LocationID=@LocationID " +
                         "WHERE AssetID=@AssetID", DB.NewDBParameter("@description", strEscapedDescription),
                         DB.NewDBParameter("@descriptionlock", c.Request["descriptionlock"] == "on" ? 1 : 0),
                         DB.NewDBParameter("@ipaddress", HostAddress),
                         DB.NewDBParameter("@ipnumeric", objIpnumeric),
                         DB.NewDBParameter("@assettype", c.Request["Assettype"]),
                         DB.NewDBParameter("@assettypelock", c.Request["AssetTypeLock"] == "on" ? 1 : 0),
                         DB.NewDBParameter("@assetname", c.Server.HtmlDecode(c.Request["AssetName"])),
                         DB.NewDBParameter("@assetnamelock", c.Request["AssetNameLock"] == "on" ? 1 : 0),
                         DB.NewDBParameter("@AssetID", int.Parse(c.Request["assetid"])),
                         DB.NewDBParameter("@domain", c.Server.HtmlDecode(c.Request["domain"])),
                         DB.NewDBParameter("@server", c.Server.HtmlDecode(c.Request["scanserver"])),
                         DB.NewDBParameter("@fqdn", c.Server.HtmlDecode(c.Request["FQDN"])),
                         DB.NewDBParameter("@mac", strMacAddr.ToUpper()),
                         DB.NewDBParameter("@manualmac", c.Request["manualmac"] == "on" ? 1 : 0),
                         DB.NewDBParameter("@LocationID", strLocationID));
                    #region Final save
                    if (!new Regex("^Mon:*").IsMatch(Getassetunique(c)) && new Regex("^Mon:*").IsMatch(DB.ExecuteScalar("SELECT AssetUnique FROM tblAssets WHERE AssetID= @AssetID",
                                     DB.NewDBParameter("@AssetID", int.Parse(c.Request["assetid"]))).ToString()))
                    {
                        //monitor not willing to change unique key
                    }
                    else
                    {
                        // The derived key is written as is, so when Getassetunique falls back to a
                        // GUID the asset gets a new GUID on this save.
                        DB.ExecuteNonQuery("UPDATE tblAssets SET AssetUnique=@assetunique WHERE AssetID=@AssetID", DB.NewDBParameter("@assetunique", Getassetunique(c)), DB.NewDBParameter("@AssetID", int.Parse(c.Request["assetid"])));
                    }
                    #endregion
                    #endregion
                }
            }
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which collapses . and .. segments, and checks
        /// that the result starts with the base folder plus a separator, ignoring case. The added
        /// separator keeps a sibling such as assetpictures2 from counting as inside assetpictures.
        /// A path GetFullPath cannot resolve returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                string fullBase = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string fullPath = System.IO.Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Derives the unique key from raw request fields, checked in order. Type -1 gives
        /// domain\name\1, e.g. DOM\PC1\1. For types other than 208, a MAC gives the MAC uppercased,
        /// else an IP gives the posted address plus \1. Type 208 with a three-character
        /// manufacturer and a serial gives Mon:manufacturer:serial. Anything else gets a new GUID,
        /// different on every call. The IP used here is the posted text, not the zero-stripped
        /// HostAddress.
        /// </summary>
        private static String Getassetunique(HttpContext c)
        {
            if (c.Request["Assettype"] == "-1")
                return c.Request["domain"] + "\\" + c.Request["AssetName"] + "\\1";
            if (c.Request["Assettype"] != "208" && c.Request["macaddress"] != "")
                return c.Request["macaddress"].ToUpper();
            if (c.Request["Assettype"] != "208" && c.Request["IPAddress"] != "")
                return c.Request["IPAddress"] + "\\1";
            if (c.Request["Assettype"] == "208" && c.Request["manufacturer"] != "" && c.Request["manufacturer"].Length == 3 && c.Request["serial"] != "")
                return "Mon:" + c.Request["manufacturer"] + ":" + c.Request["serial"];

            return Guid.NewGuid().ToString();
        }
        #endregion
    }
}
