/*
 * Handles every asynchronous and form action of the asset pages through one dispatcher. Load reads
 * the "action" request value, checks the user's site access and the permission for that action,
 * then runs exactly one branch. Each branch reads or writes the asset tables through DB and
 * answers with JSON, plain text, a script for a parent iframe, or a redirect. BuildAssetsQuery
 * turns the request fields s1 to s53, orderby, order, top and page into SELECT, join, WHERE, ORDER
 * BY and paging pieces, and Getallassets runs them once to count and once to fetch a page.
 * ConvertDateString, UpdateThumbnailVersion and the Rescans helpers serve single branches, and
 * session and Application entries carry state between requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using HtmlAgilityPack;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Citrix;
using GARTATRO.Controllers.Intune;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Extensions;
using GARTATRO.Models;
using GARTATRO.Models.Citrix;
using GARTATRO.WS.Exclude;
using Newtonsoft.Json;
using License = GARTATRO.License;
using AssetType = Ralvorix.Service.Utilities.BaseClasses.AssetTypes;

namespace GARTATRO.WS
{
    /// <summary>
    /// Static holder with no fields of its own. Per-request state comes from HttpContext.Current,
    /// and state shared across requests lives in Session and Application entries such as
    /// "AssetThumbnailVersions" and "assetpictures".
    /// </summary>
    public static class AssetActions
    {
        /// <summary>
        /// Builds a new AssetController, with a fresh repository for every dependency, on each
        /// access. Two uses in one branch, such as ValidateAssetMac followed by SaveAssetMac,
        /// therefore run on separate instances and share nothing but the database.
        /// </summary>
        private static AssetController AssetController => new AssetController(new AssetRepository(), new VmwareRepository(), new DalteLorRepository(), new AssetMacAddressRepository(), new OidRepository(), new AzureController(new AzureRepository()), new IntuneRepository(), new AwsController(new AwsRepository()));

        #region Methods

        /// <summary>
        /// Dispatches on the "action" request value. fileup and txtdocname are read only by addDoc,
        /// OUTcomment is filled only by the editcomment page load, and customFieldValues is
        /// replaced by the two field-change branches. The first three actions return before the
        /// if/else chain, and several names map to different branches depending on IsPostBack. For
        /// example, "assetfieldschange" without a postback builds the field list, and with a
        /// postback it writes the edits.
        /// </summary>
        public static void Load(object sender, EventArgs e, FileUpload fileup, TextBox txtdocname, out string OUTcomment, ref DataTable customFieldValues)
        {
            // Runs for every action before any permission check of its own, so a user without
            // website access never reaches a branch.
            User.Current().CheckUserWebsiteAccess();
            // An out parameter must be assigned on every path. The empty string is what the page
            // shows unless the editcomment load replaces it below.
            OUTcomment = "";
            // i and j are declared once and reused as loop counters by several branches further
            // down.
            int i;
            int j;

            // The handler is the page being processed, so p.Response and c.Response refer to the
            // same response object. p.IsPostBack separates the first render of a form from its
            // submission.
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;



            // Deletes only the rows of one asset whose online flag is 0. int.Parse raises
            // FormatException for a missing or non-numeric assetid, and nothing in this branch
            // catches it.
            if (c.Request["action"] == "removeDisconnected")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                var assetid = int.Parse(c.Request["assetid"]);
                DB.ExecuteNonQuery("DELETE FROM tblSNMPAssetMac WHERE assetid = @assetid AND online = 0", DB.NewDBParameter("@assetid", assetid));
                return;
            }

            // First load of the edit dialog: copies the stored text into OUTcomment so the page
            // can prefill its textbox. An unknown commentId leaves the table empty, and Rows[0]
            // then throws.
            if (c.Request["action"] == "editcomment" && !p.IsPostBack)
            {
                User.Current().CheckRoleRedirect(Permission.AddComments);
                var commentID = int.Parse(c.Request["commentId"]);
                OUTcomment = DB.ExecuteDataset("SELECT Comment FROM tblAssetComments WHERE CommentID=@id", DB.NewDBParameter("@id", commentID)).Rows[0]["Comment"].ToString();
                return;
            }

            // Saving an edited comment also overwrites AddedBy and Added, so the comment is then
            // shown as written by the editor at the time of the edit.
            if (c.Request["action"] == "editcomment" && p.IsPostBack)
            {
                User.Current().CheckRoleRedirect(Permission.AddComments);
                JsReturnObject ret = new JsReturnObject();
                try
                {
                    var comment = c.Request["txtcomment"];
                    var commentID = int.Parse(c.Request["commentId"]);
                    var addedBy = User.Current().Displayname;
                    var date = DateTime.Now;
                    // The length test runs before the UPDATE, so a comment of 4001 characters
                    // writes nothing. The CustomException text reaches the client through Emsg in
                    // the catch below.
                    if (comment.Length > 4000)
                        throw new CustomException("Length of comment can't be longer than 4000 characters!", "");


                    DB.ExecuteNonQuery("UPDATE tblAssetComments SET Comment=@Comment,AddedBy=@AddedBy,Added=@Added  WHERE CommentID=@CommentID", DB.NewDBParameter("@Comment", comment), DB.NewDBParameter("@Added", date), DB.NewDBParameter("@AddedBy", addedBy), DB.NewDBParameter("@CommentID", commentID));
                    ret.ReturnValues = new Dictionary<string, object>() { { "date", date.ToString(User.Current().DateTimeFormat) }, { "comment", General.FixMessage(HttpUtility.HtmlEncode(comment)) }, { "addedby", HttpUtility.HtmlEncode(addedBy) } };
                }
                catch (Exception ex)
                {
                    // Every failure, including a bad commentId, still produces a normal JSON reply
                    // with Error set, rather than an HTTP error status.
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }

                c.Response.Write(JSONHelper.ToJSON(ret));
                return;
            }

            // From here on, only the first branch whose action and postback test match will run.
            if (c.Request["action"] == "getallassets")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                // Getallassets writes the full JSON response itself, so this branch writes nothing
                // further.
                Getallassets(c, p);
            }
            else if (c.Request["action"] == "rescans")
            {
                User.Current().CheckRoleRedirect(Permission.Rescan);
                // AssetIDS is a JSON object keyed by asset ID, and its values name the scan
                // server. Rescans and Wol both read this same shape.
                Rescans(c.Request["AssetIDS"]);
            }
            else if (c.Request["action"] == "wol")
            {
                User.Current().CheckRoleRedirect(Permission.WakeOnLan);
                Wol(c.Request["AssetIDS"]);
            }
            else if (c.Request["action"] == "remove")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                // The count returned by DeleteAssetsWithSubData is passed back unchanged as
                // "vmsDeleted".
                var vmsDeleted = Removes(c.Request["AssetIDS"]);

                JsReturnObject ret = new JsReturnObject
                {
                    ReturnValues = new Dictionary<string, object>
                    {
                        { "vmsDeleted", vmsDeleted }
                    }
                };

                c.Response.Write(JSONHelper.ToJSON(ret));
            }
            #region Asset
            else if (p.IsPostBack && c.Request["action"] == "addcomment")
            {
                User.Current().CheckRoleRedirect(Permission.AddComments);
                // The session user decides the author text. The cast assumes the "Webuser" session
                // entry holds a WebUser object.
                WebUser wu = (WebUser)c.Session["Webuser"];
                string comment = c.Request["txtcomment"];
                // An empty comment skips the whole block. Nothing is written to the response, and
                // Load simply ends.
                if (comment != "")
                {
                    JsReturnObject ret = new JsReturnObject();
                    try
                    {
                        if (comment.Length > 4000)
                            throw new CustomException("Length of comment can't be longer than 4000 characters!", "");

                        int assetid = int.Parse(c.Request["assetId"]);
                        string addedBy;
                        if (wu.IsAuthenticated)
                        {
                            addedBy = wu.UserDomain + @"\" + wu.UserName;
                        }
                        else
                        {
                            addedBy = wu.Displayname;
                        }
                        // This timestamp is only echoed back for display. The INSERT below does
                        // not pass it, so the stored column is not set from this value.
                        var date = DateTime.Now;
                        int id;
                        // ExecuteInsert hands back the new identity through id. The client
                        // receives it so it can later edit or delete the comment it just added.
                        DB.ExecuteInsert("INSERT INTO tblAssetComments(AssetID,Comment,AddedBy) VALUES(@p1,@p2,@p3)", out id, DB.NewDBParameter("@p1", assetid), DB.NewDBParameter("@p2", comment), DB.NewDBParameter("@p3", addedBy));
                        ret.ReturnValues = new Dictionary<string, object>() { { "date", date.ToString(User.Current().DateTimeFormat) }, { "comment", General.FixMessage(HttpUtility.HtmlEncode(comment)) }, { "addedby", HttpUtility.HtmlEncode(addedBy) }, { "id", id } };
                    }
                    catch (Exception ex)
                    {
                        ret.Error = true;
                        ret.Emsg = ex.Message;
                    }
                    c.Response.Write(JSONHelper.ToJSON(ret));
                    return;
                }
            }
            else if (c.Request["action"] == "delcomment")
            {
                // A successful delete writes nothing. A bad or missing commentId turns into HTTP
                // 500, with the exception message as the body.
                User.Current().CheckRoleRedirect(Permission.AddComments);
                try
                {
                    var CommentId = int.Parse(c.Request["commentId"]);
                    DB.ExecuteNonQuery("DELETE FROM tblAssetComments WHERE CommentID=@CommentID", DB.NewDBParameter("@CommentID", CommentId));
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (p.IsPostBack && c.Request["action"] == "addDoc")
            {
                User.Current().CheckRoleRedirect(Permission.AddDocs);
                string error = "error: ";
                // Fails when no file was posted or the posted file is empty. Both cases fall to
                // the else branch, which redirects back with the size message.
                if (fileup.PostedFile != null && fileup.PostedFile.ContentLength > 0)
                {
                    // GetFileName keeps only the last path segment of the client-supplied name.
                    var filename = Path.GetFileName(fileup.PostedFile.FileName);
                    // The GUID becomes the prefix of the file on disk and the Docguid key in
                    // tblAssetDocs. getDoc and delDoc later rebuild the disk name as guid + "_" +
                    // Docname.
                    string guid = Guid.NewGuid().ToString();
                    int assetId = int.Parse(c.Request["assetId"]);

                    // Formatted only for the JSON sent back to the page. It is not stored.
                    var date = DateTime.Now.ToString(User.Current().DateTimeFormat);

                    WebUser wu = (WebUser)c.Session["Webuser"];
                    string addedBy;
                    if (wu.IsAuthenticated)
                    {
                        addedBy = wu.UserDomain + @"\" + wu.UserName;
                    }
                    else
                    {
                        addedBy = wu.Displayname;
                    }

                    string[] allowedExtensions = General.AllowedExtensions;
                    // The extension always comes from the uploaded file and is lower-cased. A
                    // typed document name replaces the base name only: upload "Invoice.PDF" with
                    // the name "Contract" gives "Contract.pdf".
                    var extension = Path.GetExtension(fileup.FileName).ToLower();

                    if (txtdocname.Text != "")
                    {
                        filename = txtdocname.Text + extension;
                    }

                    // valid becomes true only if some entry of General.AllowedExtensions equals
                    // the lower-cased extension exactly. The comparison is an ordinal string
                    // match.
                    bool valid = false;
                    foreach (string allowed in allowedExtensions)
                    {
                        if (allowed == extension)
                        {
                            valid = true;
                        }
                    }

                    // Documents are kept in a DOCS folder under the application root, which is
                    // created on the first upload.
                    string folder = HttpContext.Current.Server.MapPath("~") + @"\DOCS\";
                    // Gives the full target path, for example "...\DOCS\<guid>_Contract.pdf".
                    string path = folder + guid + "_" + filename;


                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    try
                    {
                        if (!valid)
                        {
                            error += "file extension ('" + extension + "') is not allowed.";
                            throw new CustomException(error, "");
                        }
                        // Rejects the upload unless the combined path resolves directly inside the
                        // DOCS folder. A typed name containing "sub\x" would resolve to a
                        // subfolder and fail this test.
                        if (!IsFileInFolder(path, folder))
                        {
                            error += "document name is not allowed.";
                            throw new CustomException(error, "");
                        }
                        // The file is written to disk before the database row is inserted.
                        fileup.PostedFile.SaveAs(path);

                        DB.ExecuteNonQuery("INSERT INTO tblAssetDocs(AssetID,Docname,Docguid,AddedBy) VALUES(@AssetID,@Docname,@Docguid,@AddedBy)", DB.NewDBParameter("@AssetID", assetId), DB.NewDBParameter("@Docname", filename), DB.NewDBParameter("@Docguid", guid), DB.NewDBParameter("@AddedBy", addedBy));

                        // The parent page reads this array by position: asset ID, encoded file
                        // name, document GUID, encoded author and display date.
                        List<string> JSON = new List<string>();
                        JSON.Add(assetId.ToString());
                        JSON.Add(HttpUtility.HtmlEncode(filename));
                        JSON.Add(guid);
                        JSON.Add(HttpUtility.HtmlEncode(addedBy));
                        JSON.Add(date);

                        // The upload form is posted inside an iframe. The reply is a script that
                        // calls closeIframe on the parent window with the new row.
                        c.Response.Clear();
                        c.Response.Write("<script>window.parent.closeIframe(" + JSONHelper.ToJSON(JSON) + ");</script>");
                    }
                    catch (Exception ex)
                    {
                        // A CustomException is an expected validation message and is not logged.
                        // Any other exception is written to the error log first.
                        if (ex.GetType() != typeof(CustomException))
                        {
                            ErrorLogging.LogToFile(ex, "");
                        }
                        c.Response.Write(ex.Message);
                        // The form page is reloaded with the error message and the asset ID in its
                        // query string. Response.Redirect ends the response, so the message
                        // written just above is not what the user sees.
                        c.Response.Redirect("AssetActions.aspx?action=addDoc&error=" + ex.Message + "&assetId=" + c.Request["assetId"]);

                    }
                }
                else
                {
                    // Application["MaxFileSize"] is only quoted in the message. This branch is
                    // reached when no file was posted or the posted file is empty.
                    error += "Filesize has to be between 0MB and " + c.Application["MaxFileSize"] + "MB.";
                    c.Response.Redirect("AssetActions.aspx?action=addDoc&error=" + error + "&assetId=" + c.Request["assetId"]);
                    return;
                }
            }
            else if (c.Request["action"] == "getDoc")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                // The redirect is done after the try/catch. Response.Redirect ends the response
                // with a ThreadAbortException, which the catch-all below would otherwise turn into
                // a 500.
                bool redirect = false;
                try
                {
                    String guid = c.Request["docId"];
                    int assetId = int.Parse(c.Request["assetId"]);

                    // A document must match both its GUID and its asset ID. A mismatch leaves the
                    // table empty, Rows[0] throws, and the client gets the generic 500 text.
                    DataTable docs = DB.ExecuteDataset("SELECT Docname FROM tblAssetDocs WHERE Docguid=@p1 AND AssetID=@p2", DB.NewDBParameter("@p1", guid), DB.NewDBParameter("@p2", assetId));

                    String folder = HttpContext.Current.Server.MapPath("~") + @"\DOCS\";
                    // The disk name follows the addDoc scheme of guid + "_" + Docname.
                    String name = guid + "_" + docs.Rows[0]["Docname"];

                    // A database row whose file is missing from disk does not raise an error. It
                    // sets the flag that sends the user back to the document list with error=true.
                    if (!File.Exists(folder + name))
                    {
                        redirect = true;
                    }
                    else
                    {
                        // Browsers whose type contains "INTERNETEXPLORER" or "IE" get a
                        // percent-encoded name, so "Report Q1.pdf" becomes "Report%20Q1.pdf".
                        // Other browsers receive the stored name unchanged.
                        if (c.Request.Browser.Type.ToUpper().Contains("INTERNETEXPLORER") ||
                            c.Request.Browser.Type.ToUpper().Contains("IE"))
                        {
                            String fileName = Uri.EscapeDataString(docs.Rows[0]["Docname"].ToString());

                            c.Response.AddHeader("Content-Disposition",
                                "attachment; filename=\"" + fileName + "\"");
                        }
                        else
                        {
                            c.Response.AddHeader("Content-Disposition",
                                "attachment; filename=\"" + docs.Rows[0]["Docname"] + "\"");
                        }

                        // The octet-stream type and the attachment header make the browser save
                        // the file. TransmitFile sends the file from disk without reading it into
                        // memory first.
                        c.Response.ContentType = "application/octet-stream";
                        c.Response.TransmitFile(folder + name);
                    }
                }
                catch
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write("Error while getting file");

                }

                if (redirect)
                {
                    c.Response.Redirect(General.PathPrefix() + "AssetDocs.aspx?error=true&AssetID=" +
                                        int.Parse(c.Request["assetId"]));
                    c.Response.Flush();
                    return;
                }

            }
            else if (c.Request["action"] == "delDoc")
            {
                // The stored Docname is read before the row is deleted, because the disk name
                // needs it. An unknown GUID or asset ID makes Rows[0] throw, and nothing here
                // catches it.
                User.Current().CheckRoleRedirect(Permission.AddDocs);
                String guid = c.Request["docId"];
                int assetid = int.Parse(c.Request["assetId"]);

                DataTable docs = DB.ExecuteDataset("SELECT Docname FROM tblAssetDocs WHERE Docguid=@p1 AND AssetID=@p2", DB.NewDBParameter("@p1", guid), DB.NewDBParameter("@p2", assetid));

                String folder = HttpContext.Current.Server.MapPath("~") + @"\DOCS\";
                String name = guid + "_" + docs.Rows[0]["Docname"];



                DB.ExecuteNonQuery("DELETE FROM tblAssetDocs WHERE Docguid=@Docguid AND AssetID=@AssetID", DB.NewDBParameter("@Docguid", guid), DB.NewDBParameter("@AssetID", assetid));
                // File.Delete does not throw when the file no longer exists, so a row whose file
                // was already gone is still removed cleanly.
                File.Delete(folder + name);
            }
            else if (c.Request["action"] == "delete")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();

                try
                {
                    AssetController.DeleteAssetWithSubData(int.Parse(c.Request["assetid"]), true, false);
                }
                catch (SqlCeLockTimeoutException ex)
                {
                    ErrorLogging.LogToFile(ex, "AssetActions->delete(lockTimeout)");
                    ret.Error = true;
                    ret.Emsg = @"<div style=""width: 325px;"">SQL Server Compact timed out waiting for a lock. Please try improving the performance of your database using the knowledgebase article found <a href=""http://www.vendor.example/kb/147/clearing-tables-to-free-up-space-and-improve-performance.html"">here</a>.</div>";
                }
                catch (Exception exception)
                {
                    ret.Error = true;
                    ret.Emsg = exception.Message;
                    ErrorLogging.LogToFile(exception, "AssetActions->delete");
                }

                c.Response.Write(ret.GetJson());
            }
            else if (p.IsPostBack && c.Request["action"] == "addtogroup")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);

                try
                {
                    // AddToGroupSelect is a comma-separated list of group IDs, and AddToGroup is a
                    // JSON object keyed by asset ID.
                    var selectedGroupIds = c.Request["AddToGroupSelect"].ToString(CultureInfo.InvariantCulture).Split(',');

                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    var selectedAssets = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["AddToGroup"]);

                    foreach (var selectedAsset in selectedAssets)
                    {
                        foreach (var groupId in selectedGroupIds)
                        {
                            // Each pair of asset and group is checked before it is inserted, so
                            // re-adding an existing link does nothing. Two assets and three groups
                            // mean six checks and at most six inserts.
                            if (DB.ExecuteDataset("SELECT * FROM tblAssetGroupLink WHERE AssetID=@assetID AND AssetGroupID=@gid",
                                        DB.NewDBParameter("@assetID", selectedAsset.Key),
                                        DB.NewDBParameter("@gid", groupId)).Rows.Count <= 0)
                            {
                                DB.ExecuteNonQuery("INSERT INTO tblAssetGroupLink (AssetID, AssetGroupID) VALUES (@assetID, @AssetGroupID)",
                                    DB.NewDBParameter("@assetID", selectedAsset.Key),
                                    DB.NewDBParameter("@AssetGroupID", groupId));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
                // Returns on success as well as failure. A successful run writes no body at all.
                return;
            }
            else if (c.Request["action"] == "checkAssetValidity")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);

                var assetId = c.Request["assetid"];
                int intAssetId;
                // TryParse leaves 0 for a missing or non-numeric ID, and an ID of 0 is what marks
                // the asset as new.
                int.TryParse(assetId, out intAssetId);
                var newAsset = intAssetId == 0;

                // Windows assets, type -1, skip the MAC check when they already exist. A new asset
                // is checked whenever a MAC is given, whatever its type.
                var assetType = int.Parse(c.Request["assetType"]);

                var ret = new JsReturnObject { Error = false };
                var mac = c.Request["mac"] ?? "";

                if (((assetType != -1) || newAsset) && !string.IsNullOrWhiteSpace(mac))
                {
                    try
                    {
                        // The MAC is compared in upper case, and the current asset ID is passed so
                        // the asset's own MAC is not reported as a duplicate.
                        AssetController.ValidateAssetMac(mac.ToUpper(), int.Parse(c.Request["assetid"] ?? "0"));
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() == typeof(CustomException))
                        {
                            // Only a CustomException carries extra data for the client, copied
                            // into ReturnValue. Any failure is reported to the client as
                            // "MacExisting".
                            ret.ReturnValue = ((CustomException)ex).Data;
                        }

                        ret.Error = true;
                        ret.ErrorType = "MacExisting";
                    }
                }

                if (!ret.Error)
                {
                    // Looks for another asset with the same AssetUnique, leaving out the asset
                    // itself. When one exists, its ID is returned with the error type
                    // "AssetUniqueExisting".
                    DataTable other = DB.ExecuteDataset("SELECT * FROM tblAssets WHERE Assetunique=@p1 AND AssetID <> @p2", DB.NewDBParameter("@p1", c.Request["assetunique"]), DB.NewDBParameter("@p2", intAssetId));
                    if (other.Rows.Count > 0)
                    {
                        ret.Error = true;
                        ret.ErrorType = "AssetUniqueExisting";
                        ret.ReturnValue = other.Rows[0]["AssetID"].ToString();
                    }

                    if (!ret.Error)
                    {
                        // The literal "$$$$" is mapped to an empty string before the checksum is
                        // computed.
                        string assetUnique = c.Request["assetunique"] == "$$$$" ? "" : c.Request["assetunique"];

                        ret.ReturnValues = new Dictionary<string, object>();
                        // A checksum is returned only when both the MAC check and the uniqueness
                        // check passed.
                        ret.ReturnValues.Add("Checksum", General.Checksum(assetUnique));
                    }
                }

                c.Response.Clear();
                c.Response.Write(JsonConvert.SerializeObject(ret));
            }
            else if (p.IsPostBack && c.Request["action"] == "qrcodes")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                try
                {
                    c.Response.Clear();
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // Ok is a JSON array of asset IDs. The raw JSON and the host name are kept in
                    // the session, so a later request in the same session can read them back.
                    string[] Ok = jsSerializer.Deserialize<string[]>(c.Request["Ok"].ToString(CultureInfo.InvariantCulture));
                    c.Session["QRIDS"] = c.Request["Ok"].ToString(CultureInfo.InvariantCulture);
                    c.Session["QRhost"] = c.Request["hostname"].ToString(CultureInfo.InvariantCulture);
                    var typeselect = c.Request["typeselect"].ToString(CultureInfo.InvariantCulture);

                    var toappend = c.Request["ToAppend"].ToString(CultureInfo.InvariantCulture);
                    var orientation = c.Request["orientation"].ToString(CultureInfo.InvariantCulture);
                    var papertype = c.Request["papertype"].ToString(CultureInfo.InvariantCulture);
                    var color = c.Request["color"].ToString(CultureInfo.InvariantCulture);
                    var textAlign = c.Request["textalign"] == null ? "" : c.Request["textalign"].ToString(CultureInfo.InvariantCulture);
                    var url = c.Request["url"] == null ? "" : c.Request["url"].ToString(CultureInfo.InvariantCulture);
                    var titleposition = c.Request["titleposition"] == null ? "" : c.Request["titleposition"].ToString(CultureInfo.InvariantCulture);
                    var valid = true;
                    // Type "3" requires a serial number for every selected asset. The LEFT OUTER
                    // JOIN yields DBNull when an asset has no custom row, and its ToString is "",
                    // so that asset counts as having no serial.
                    if (typeselect == "3")
                    {
                        foreach (var id in Ok)
                        {
                            var resultCustom = DB.ExecuteDataset("SELECT tblAssetCustom.Serialnumber FROM tblAssets LEFT OUTER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID WHERE tblAssets.AssetID=@id", DB.NewDBParameter("@id", int.Parse(id)));
                            if (resultCustom.Rows[0]["Serialnumber"].ToString() == "" || resultCustom.Rows[0]["Serialnumber"].ToString() == "None")
                            {
                                valid = false;
                            }
                        }
                    }
                    if (valid)
                    {
                        // The client reads this array by position. Orientation "1" is sent as "2",
                        // and any other value is sent as "1".
                        c.Response.Write(JSONHelper.ToJSON(new[] { HttpUtility.HtmlEncode(typeselect), orientation == "1" ? "2" : "1", HttpUtility.HtmlEncode(toappend), HttpUtility.HtmlEncode(color), HttpUtility.HtmlEncode(papertype), HttpUtility.HtmlEncode(url), HttpUtility.HtmlEncode(textAlign), HttpUtility.HtmlEncode(titleposition) }));
                    }
                    else
                    {
                        JsReturnObject ret = new JsReturnObject();
                        ret.Error = true;
                        // With one selected asset the message reads "No serial found."; with more
                        // it reads "... for some assets.".
                        ret.Emsg = "No serial found" + (Ok.Length == 1 ? "." : " for some assets.");
                        c.Response.Write(ret.GetJson());
                    }
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (p.IsPostBack && c.Request["action"] == "labeldocs")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                // Echoes the posted LabelDocSelect value back as the whole response body.
                p.Response.Write(c.Request["LabelDocSelect"]);
            }
            else if (p.IsPostBack && c.Request["action"] == "qrcodesingle")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                try
                {
                    c.Response.Clear();
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    string[] Ok = jsSerializer.Deserialize<string[]>(c.Request["Ok"].ToString(CultureInfo.InvariantCulture));
                    c.Session["QRIDS"] = c.Request["Ok"].ToString(CultureInfo.InvariantCulture);
                    c.Session["QRhost"] = c.Request["hostname"].ToString(CultureInfo.InvariantCulture);
                    var typeselect = c.Request["typeselect"].ToString(CultureInfo.InvariantCulture);
                    var color = c.Request["color"].ToString(CultureInfo.InvariantCulture);
                    var size = c.Request["sizeselect"].ToString(CultureInfo.InvariantCulture);
                    // The showname checkbox posts "on" when ticked, which becomes "1"; anything
                    // else becomes "0".
                    var showname = c.Request["showname"] == "on" ? "1" : "0";
                    var valid = true;
                    if (typeselect == "3")
                    {
                        foreach (var id in Ok)
                        {
                            var resultCustom = DB.ExecuteDataset("SELECT tblAssetCustom.Serialnumber FROM tblAssets LEFT OUTER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID WHERE tblAssets.AssetID=@id", DB.NewDBParameter("@id", int.Parse(id)));
                            if (resultCustom.Rows[0]["Serialnumber"].ToString() == "" || resultCustom.Rows[0]["Serialnumber"].ToString() == "None")
                            {
                                valid = false;
                            }
                        }
                    }
                    if (valid)
                    {
                        c.Response.Write(JSONHelper.ToJSON(new[] { HttpUtility.HtmlEncode(typeselect), HttpUtility.HtmlEncode(color), HttpUtility.HtmlEncode(size), HttpUtility.HtmlEncode(showname) }));
                    }
                    else
                    {
                        JsReturnObject ret = new JsReturnObject();
                        ret.Error = true;
                        ret.Emsg = "No serial found" + (Ok.Length == 1 ? "." : " for some assets.");
                        c.Response.Write(ret.GetJson());
                    }
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (!p.IsPostBack && c.Request["action"] == "assetfieldschange")
            {
                // Builds the list of editable fields for the mass-edit form. Custom fields come
                // from tsysCustomNames, with Customname as the display name when Displayname is
                // empty, and are marked Custom "1". Built-in fields, Asset Type and, when there is
                // more than one server, Scanserver are then added with Custom "0".
                customFieldValues = DB.ExecuteDataset("SELECT Customname, CASE WHEN Displayname = '' THEN Customname ELSE Displayname END AS Displayname, convert(nvarchar(25), Type) AS Type, Info, [Values], '1' AS Custom FROM tsysCustomNames ORDER By Displayname ASC");
                // The three arrays are parallel: entry i of types, names and displayNames
                // describes one built-in field, and the loop relies on all three having the same
                // length. Date fields such as PurchaseDate carry "2" and PreventCleanup carries
                // "3", matching the date and checkbox handling in the postback branch.
                string[] types = { "0", "0", "0", "0", "1", "0", "0", "1", "0", "2", "2", "2", "0", "0", "0", "2", "0", "state", "2", "0", "3" };
                string[] names = { "AssetName", "Barcode", "Branchoffice", "Building", "Comments", "Contact", "Department", "Description", "Domain", "LastFullBackup", "LastFullimage", "LastPatched", "Location", "Manufacturer", "Model", "PurchaseDate", "Serialnumber", "State", "WarrantyDate", "OrderNumber", "PreventCleanup" };
                string[] displayNames = { "Asset Name", "Barcode", "Branchoffice", "Building", "Comments", "Contact", "Department", "Description", "Domain", "Last Full Backup", "Last Full Image", "Last Patched", "Location", "Manufacturer", "Model", "Purchase Date", "Serialnumber", "State", "Warranty Date", "Order Number", "Not affected by cleanup options" };
                for (i = 0; i < types.Length; i++)
                {
                    var row = customFieldValues.NewRow();
                    row["Customname"] = names[i];
                    row["Displayname"] = displayNames[i];
                    row["Type"] = types[i];
                    row["Info"] = "";
                    row["Values"] = "";
                    row["Custom"] = "0";
                    customFieldValues.Rows.Add(row);
                }
                // Asset type names are joined with commas into the Values of a type "4" row. For
                // example, the names "Linux" and "Windows" give "Linux,Windows".
                DataTable assettypes = DB.ExecuteDataset("SELECT AssetType, AssetTypename FROM tsysAssetTypes ORDER BY AssetTypename ASC");
                string values = "";
                foreach (DataRow assettype in assettypes.Rows)
                {
                    if (values != "")
                    {
                        values += ",";
                    }
                    values += assettype["AssetTypeName"];
                }
                DataRow row1 = customFieldValues.NewRow();
                row1["Customname"] = "AssetType";
                row1["Displayname"] = "Asset Type";
                row1["Type"] = "4";
                row1["Info"] = "";
                row1["Values"] = values;
                row1["Custom"] = "0";
                customFieldValues.Rows.Add(row1);

                DataTable dt = DB.ExecuteDataset("SELECT Servername FROM tsysASServers");
                // Scanserver is offered only when more than one row exists in tsysASServers. With
                // a single server the field is left out.
                if (dt.Rows.Count > 1)
                {
                    values = "";
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (values != "")
                        {
                            values += ",";
                        }
                        values += dr["Servername"];
                    }

                    row1 = customFieldValues.NewRow();
                    row1["Customname"] = "Scanserver";
                    row1["Displayname"] = "Scanserver";
                    row1["Type"] = "4";
                    row1["Info"] = "";
                    row1["Values"] = values;
                    row1["Custom"] = "0";
                    customFieldValues.Rows.Add(row1);
                }
                // Sorting the default view and calling ToTable gives a new, sorted table. The ref
                // parameter is pointed at that copy, so the caller sees the rows ordered by
                // Displayname.
                DataView dataView = customFieldValues.DefaultView;
                dataView.Sort = "Displayname asc";

                customFieldValues = dataView.ToTable();
            }
            else if (c.Request["action"] == "testfieldschange")
            {
                // Checks a mass edit without writing anything. It collects assets with locked
                // fields, Windows assets whose type would change, and assets that would become
                // Windows without a domain, and reports them as an error message.
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                // fieldselect is a comma-separated list of field names. Each field's new value
                // arrives in a request key made of "xx" followed by that name.
                string[] fields = c.Request["fieldselect"].Split(new char[] { ',' });
                string lockedAssetNames = "", windowsAssetNames = "", noDomainAssetNames = "";
                customFieldValues = DB.ExecuteDataset("SELECT Customname, Displayname, [Type] FROM tsysCustomNames");
                var xxDomain = c.Request["xxDomain"] ?? "";
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                Dictionary<string, string> assets = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["assets"]);
                // A new domain or asset name counts only when that field is selected. An empty
                // string means the current stored value is kept.
                string newDomain = fields.Contains("Domain") ? c.Request["xxDomain"] : "";
                string newAssetname = fields.Contains("AssetName") ? c.Request["xxAssetName"] : "";

                try
                {
                    var uniqueAssetnames = new List<string>();
                    // The duplicate check runs only when domain or name change, or when the type
                    // is being set to Windows, since only those change a Windows AssetUnique.
                    if (newDomain + newAssetname != "" || (fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows"))
                    {
                        foreach (var asset in assets)
                        {
                            DataTable windowsAssets = DB.ExecuteDataset("SELECT Domain, AssetName, AssetType FROM tblAssets WHERE AssetID=@assetid", DB.NewDBParameter("@assetid", asset.Key));
                            // The check covers assets that become Windows and assets that already
                            // are Windows, type -1.
                            if ((fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows") || windowsAssets.Rows[0]["Assettype"].ToString() == "-1")
                            {
                                // A Windows AssetUnique is domain\name\1, using the new value
                                // where given and the stored value otherwise. Domain "CORP" with
                                // name "PC01" gives "CORP\PC01\1".
                                string assetUnique = (newDomain == "" ? windowsAssets.Rows[0]["Domain"] : newDomain) + "\\" + (newAssetname == "" ? windowsAssets.Rows[0]["AssetName"] : newAssetname) + @"\1";
                                // Fails when an asset outside the selection already holds the
                                // resulting AssetUnique.
                                if (DB.ExecuteDataset("SELECT AssetID FROM tblAssets WHERE AssetID <> @assetid AND AssetUnique = @data", DB.NewDBParameter("@data", assetUnique), DB.NewDBParameter("@assetid", asset.Key)).Rows.Count > 0)
                                {
                                    throw new CustomException("More than one Windows computer with the same domain and assetname detected.", "");
                                }
                                // Fails when two selected assets would end up with the same
                                // AssetUnique, such as two assets renamed to one name in the same
                                // domain.
                                if (uniqueAssetnames.IndexOf(assetUnique) > -1)
                                {
                                    throw new CustomException("More than one Windows computer with the same domain and assetname detected.", "");
                                }
                                uniqueAssetnames.Add(assetUnique);
                            }
                        }
                    }

                    foreach (KeyValuePair<string, string> asset in assets)
                    {
                        foreach (string field in fields)
                        {
                            // These built-in fields keep their lock flags in tblAssetCustom, in a
                            // column named after the field plus "Lock".
                            if (field == "Location" || field == "Manufacturer" || field == "Contact" ||
                                field == "Model" || field == "Serialnumber" || field == "WarrantyDate" ||
                                field == "PurchaseDate")
                            {
                                if (field != "-1")
                                {
                                    DataTable dt = DB.ExecuteDataset("SELECT tblAssetCustom." + field + "Lock, tblAssets.AssetName FROM tblAssetCustom, tblAssets WHERE tblAssets.AssetID=@aid AND tblAssets.AssetID = tblAssetCustom.AssetID", DB.NewDBParameter("@aid", asset.Key));
                                    bool locked;
                                    // An empty value or one that does not parse as a bool counts
                                    // as unlocked, because TryParse leaves locked false.
                                    bool.TryParse(dt.Rows[0][field + "Lock"].ToString(), out locked);
                                    if (dt.Rows[0][field + "Lock"].ToString() != "" && locked)
                                    {
                                        if (lockedAssetNames != "")
                                        {
                                            lockedAssetNames += ", ";
                                        }
                                        lockedAssetNames += dt.Rows[0]["AssetName"].ToString();
                                        // The break leaves the field loop for this asset, so each
                                        // locked asset is named once. Its remaining selected
                                        // fields, an AssetType entry included, are not checked.
                                        break;
                                    }
                                }
                            }
                            else if (field == "AssetName" || field == "Description")
                            {
                                if (field != "-1")
                                {
                                    // AssetName and Description keep their lock flags on
                                    // tblAssets, not on tblAssetCustom.
                                    DataTable dt = DB.ExecuteDataset("SELECT tblAssets." + field + "Lock, tblAssets.AssetName FROM tblAssets WHERE tblAssets.AssetID=@aid", DB.NewDBParameter("@aid", asset.Key));
                                    bool locked;
                                    bool.TryParse(dt.Rows[0][field + "Lock"].ToString(), out locked);
                                    if (dt.Rows[0][field + "Lock"].ToString() != "" && locked)
                                    {
                                        if (lockedAssetNames != "")
                                        {
                                            lockedAssetNames += ", ";
                                        }
                                        lockedAssetNames += dt.Rows[0]["AssetName"].ToString();
                                        break;
                                    }
                                }
                            }
                            else if (field == "AssetType")
                            {
                                DataTable dt = DB.ExecuteDataset("SELECT Assettype, AssetName, AssetTypeLock, Domain FROM tblAssets WHERE AssetID=@aid", DB.NewDBParameter("@aid", asset.Key));
                                // Request lookups ignore key case, so "xxAssettype" and
                                // "xxAssetType" read the same value. A Windows asset whose new
                                // type is anything but Windows is listed as unchangeable.
                                if (dt.Rows[0]["Assettype"].ToString() == "-1" && c.Request["xxAssettype"] != "Windows")
                                {
                                    if (windowsAssetNames != "")
                                    {
                                        windowsAssetNames += ", ";
                                    }
                                    windowsAssetNames += dt.Rows[0]["AssetName"].ToString();
                                }
                                bool locked;
                                bool.TryParse(dt.Rows[0]["AssetTypeLock"].ToString(), out locked);
                                if (locked)
                                {
                                    lockedAssetNames += dt.Rows[0]["AssetName"].ToString();
                                }
                                // An asset becoming Windows needs a domain, either one already
                                // stored or one in the same edit.
                                if (c.Request["xxAssettype"] == "Windows" && dt.Rows[0]["Domain"].ToString() == "" && xxDomain == "")
                                {
                                    if (noDomainAssetNames != "")
                                    {
                                        noDomainAssetNames += ", ";
                                    }
                                    noDomainAssetNames += dt.Rows[0]["AssetName"].ToString();
                                }
                            }
                        }
                    }
                    // When locks are the only finding, the message ends with "Continue anyway?",
                    // so the client can go on with the edit.
                    if (windowsAssetNames == "" && noDomainAssetNames == "" && lockedAssetNames != "")
                    {
                        throw new CustomException("These assets have got some of their fields locked: " + HttpUtility.HtmlEncode(lockedAssetNames) + Environment.NewLine + "Continue anyway?", "");
                    }
                    // Any Windows-type or missing-domain finding produces a combined message with
                    // <br/> between its parts, with no continue prompt.
                    if (windowsAssetNames != "" || noDomainAssetNames != "" || lockedAssetNames != "")
                    {
                        throw new CustomException((lockedAssetNames == "" ? "" : "These assets have got some of their fields locked: " + HttpUtility.HtmlEncode(lockedAssetNames)) + "<br/>" + (windowsAssetNames == "" ? "" : "These are Windows assets, which types' cannot be changed: " + HttpUtility.HtmlEncode(windowsAssetNames)) + "<br/>" + (noDomainAssetNames == "" ? "" : "These assets require a domain in order to become a Windows asset: " + HttpUtility.HtmlEncode(noDomainAssetNames)), "");
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                c.Response.Write(ret.GetJson());
            }
            else if (p.IsPostBack && c.Request["action"] == "assetfieldschange")
            {
                // Applies a mass edit. It repeats the AssetUnique checks, then blocks the edit if
                // any Windows asset would change type or any new Windows asset lacks a domain.
                // Only then does it update AssetUnique, each selected field, the custom fields and
                // the lock flags. It returns the applied values and logs one entry per edited
                // asset.
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                try
                {
                    string[] fields = c.Request["fieldselect"].Split(new char[] { ',' });
                    string windowsAssetNames = "", noDomainAssetNames = "";
                    Dictionary<string, string> customValues = new Dictionary<string, string>();
                    customFieldValues = DB.ExecuteDataset("SELECT Customname, Displayname, [Type] FROM tsysCustomNames");
                    var xxDomain = c.Request["xxDomain"] ?? "";
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // The selected assets arrive under the key "ChangeField(s)", as a JSON object
                    // keyed by asset ID.
                    Dictionary<string, string> assets = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["ChangeField(s)"]);
                    string newDomain = fields.Contains("Domain") ? c.Request["xxDomain"] : "";
                    string newAssetname = fields.Contains("AssetName") ? c.Request["xxAssetName"] : "";
                    
                    var uniqueAssetnames = new List<string>();
                    if (newDomain + newAssetname != "" || (fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows"))
                    {
                        foreach (var asset in assets)
                        {
                            DataTable windowsAssets = DB.ExecuteDataset("SELECT Domain, AssetName, AssetType FROM tblAssets WHERE AssetID=@assetid", DB.NewDBParameter("@assetid", asset.Key));
                            if ((fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows") || windowsAssets.Rows[0]["Assettype"].ToString() == "-1")
                            {
                                string assetUnique = (newDomain == "" ? windowsAssets.Rows[0]["Domain"] : newDomain) + "\\" + (newAssetname == "" ? windowsAssets.Rows[0]["AssetName"] : newAssetname) + @"\1";
                                if (DB.ExecuteDataset("SELECT AssetID FROM tblAssets WHERE AssetID <> @assetid AND AssetUnique = @data", DB.NewDBParameter("@data", assetUnique), DB.NewDBParameter("@assetid", asset.Key)).Rows.Count > 0)
                                {
                                    throw new CustomException("More than one Windows computer with the same domain and assetname detected.", "");
                                }
                                if (uniqueAssetnames.IndexOf(assetUnique) > -1)
                                {
                                    throw new CustomException("More than one Windows computer with the same domain and assetname detected.", "");
                                }
                                uniqueAssetnames.Add(assetUnique);
                            }
                        }
                    }

                    // Names are collected now and logged only after every update has succeeded. A
                    // failure anywhere means no log entries at all.
                    List<string> assetsEdited = new List<string>();

                    foreach (KeyValuePair<string, string> asset in assets)
                    {

                        // One read per asset feeds both the type checks and the name used for the
                        // log entries.
                        DataTable dt = DB.ExecuteDataset("SELECT Assettype, AssetName, AssetTypeLock, Domain FROM tblAssets WHERE AssetID=@aid", DB.NewDBParameter("@aid", asset.Key));

                        foreach (string field in fields)
                        {

                            if (field == "AssetType")
                            {
                                if (dt.Rows[0]["Assettype"].ToString() == "-1" && c.Request["xxAssettype"] != "Windows")
                                {
                                    if (windowsAssetNames != "")
                                    {
                                        windowsAssetNames += ", ";
                                    }
                                    windowsAssetNames += dt.Rows[0]["AssetName"].ToString();
                                }
                                if (c.Request["xxAssettype"] == "Windows" && dt.Rows[0]["Domain"].ToString() == "" && xxDomain == "")
                                {
                                    if (noDomainAssetNames != "")
                                    {
                                        noDomainAssetNames += ", ";
                                    }
                                    noDomainAssetNames += dt.Rows[0]["AssetName"].ToString();
                                }
                            }
                        }

                        // The lower-case column name still matches, because DataRow lookups fall
                        // back to a case-insensitive search.
                        assetsEdited.Add(dt.Rows[0]["assetname"].ToString());
                    }
                    
                    c.Response.Clear();

                    if (windowsAssetNames == "" && noDomainAssetNames == "")
                    {
                        // AssetUnique is rewritten before the domain and name updates below, so
                        // any part that is not being changed is read from the values still stored.
                        if (newDomain + newAssetname != "" || (fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows"))
                        {
                            foreach (var asset in assets)
                            {
                                DataTable windowsAssets = DB.ExecuteDataset("SELECT Domain, AssetName, AssetType FROM tblAssets WHERE AssetID=@assetid", DB.NewDBParameter("@assetid", asset.Key));
                                if (windowsAssets.Rows[0]["Assettype"].ToString() == "-1" || (fields.Contains("AssetType") && c.Request["xxAssetType"] == "Windows"))
                                {
                                    DB.ExecuteDataset("UPDATE tblAssets SET AssetUnique=@data WHERE AssetID=@assetid", DB.NewDBParameter("@data", (newDomain == "" ? windowsAssets.Rows[0]["Domain"] : newDomain) + "\\" + (newAssetname == "" ? windowsAssets.Rows[0]["AssetName"] : newAssetname) + @"\1"), DB.NewDBParameter("@assetid", asset.Key));
                                }
                            }
                        }

                        foreach (string field in fields)
                        {
                            if (field != "-1")
                            {
                                // Any field name containing "Custom" is a user-defined field. Its
                                // value is only collected here and written after the loop.
                                if (field.IndexOf("Custom") > -1)
                                {
                                    foreach (DataRow dr in customFieldValues.Rows)
                                    {
                                        if (field == dr["Customname"].ToString())
                                        {
                                            string customName = dr["Customname"].ToString();
                                            // Converts the two-digit name to the column name.
                                            // "Custom05" parses 05, which is below 10, and becomes
                                            // "Custom" + "5" = "Custom5", while "Custom12" stays
                                            // as it is.
                                            customName = (int.Parse(customName.Substring(6, 2)) < 10) ? (customName.Substring(0, 6) + customName.Substring(7, 1)) : customName;
                                            string local = c.Request["xx" + dr["Customname"]] ?? "";
                                            if (dr["Type"].ToString() == "3")
                                            {
                                                // Type "3" fields store "yes" for any non-empty
                                                // posted value and "no" otherwise.
                                                local = (local == "" ? "no" : "yes"); //checkbox handling
                                            }
                                            else if (dr["Type"].ToString() == "2")
                                            {
                                                // Type "2" fields are stored as the text form of the
                                                // DateTime returned by General.GetSaveDate.
                                                local = General.GetSaveDate(c.Request["xx" + dr["Customname"]].ToString(CultureInfo.InvariantCulture), false).ToString(); //date handling
                                            }
                                            // Dictionary.Add throws when the same custom field
                                            // appears twice in fieldselect. The outer catch then
                                            // logs it and reports the message.
                                            customValues.Add(customName, local);
                                            break;
                                        }
                                    }
                                }
                                else if (field == "Domain")
                                {
                                    foreach (KeyValuePair<string, string> asset in assets)
                                    {
                                        DB.ExecuteDataset("UPDATE tblAssets SET Domain=@data WHERE AssetID=@assetid", DB.NewDBParameter("@data", c.Request["xx" + field]), DB.NewDBParameter("@assetid", asset.Key));
                                    }
                                }
                                else if (field == "AssetType")
                                {
                                    // The posted value is a type name, so the numeric type is
                                    // looked up in tsysAssetTypes before any asset is updated.
                                    var AssettypeString = DB.ExecuteScalar("SELECT AssetType FROM tsysAssetTypes WHERE AssetTypename = @p1", DB.NewDBParameter("@p1", c.Request["xx" + field].ToString()))
                                        .ToString();
                                    foreach (KeyValuePair<string, string> asset in assets)
                                    {
                                        DB.ExecuteNonQuery("UPDATE tblAssets SET Assettype=@Assettype WHERE AssetID=@assetID",
                                            DB.NewDBParameter("@assetID", asset.Key),
                                            DB.NewDBParameter("@Assettype", AssettypeString));

                                        // Setting AssetTypeLock to 1 marks the type as changed by
                                        // hand. testfieldschange reports such assets as locked.
                                        DB.ExecuteDataset("UPDATE tblAssets SET AssetTypeLock=@locked WHERE AssetID=@assetid", DB.NewDBParameter("@locked", 1), DB.NewDBParameter("@assetid", asset.Key));
                                    }
                                }
                                else if (field == "Scanserver")
                                {
                                    foreach (KeyValuePair<string, string> asset in assets)
                                    {
                                        // A posted "-1" clears the scan server by storing NULL.
                                        DB.ExecuteNonQuery("UPDATE tblAssets SET Scanserver=@Scanserver WHERE AssetID=@assetID",
                                            DB.NewDBParameter("@assetID", asset.Key),
                                       DB.NewDBParameter("@Scanserver", c.Request["xx" + field] == "-1" ? DBNull.Value : (object)c.Request["xx" + field]));
                                    }
                                }
                                else if (field == "PreventCleanup")
                                {
                                    foreach (KeyValuePair<string, string> asset in assets)
                                    {
                                        // A ticked checkbox, posted as "on", stores 1, and
                                        // anything else stores 0.
                                        DB.ExecuteNonQuery("UPDATE tblAssetCustom SET PreventCleanup=@PreventCleanup WHERE AssetID=@assetID",
                                            DB.NewDBParameter("@assetID", asset.Key),
                                            DB.NewDBParameter("@PreventCleanup", c.Request["xx" + field] == "on" ? 1 : 0));
                                    }
                                }
                                else
                                {
                                    // Field names are placed directly into the UPDATE statements
                                    // below. Only letters and digits are accepted, so a name such
                                    // as "Model;x" is rejected before any asset is touched.
                                    if (!Regex.IsMatch(field, "^[A-Za-z0-9]+$"))
                                    {
                                        throw new CustomException("Invalid field.", "");
                                    }
                                    foreach (KeyValuePair<string, string> asset in assets)
                                    {
                                        if (field == "PurchaseDate" || field == "WarrantyDate" || field == "LastPatched" || field == "LastFullBackup" || field == "LastFullimage")
                                        {
                                            // A date field left empty is skipped, so the stored
                                            // date stays unchanged.
                                            if (c.Request["xx" + field] != "")
                                            {
                                                DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "=@data WHERE AssetID=@aid", DB.NewDBParameter("@data", General.GetSaveDate(c.Request["xx" + field], false).ToString()), DB.NewDBParameter("@aid", asset.Key));
                                            }
                                        }
                                        else
                                        {
                                            // AssetName and Description live on tblAssets. Every
                                            // other built-in field is written to tblAssetCustom.
                                            if (field == "AssetName" || field == "Description")
                                            {
                                                DB.ExecuteDataset("UPDATE tblAssets SET " + field + "=@data WHERE AssetID=@aid", DB.NewDBParameter("@data", c.Request["xx" + field]), DB.NewDBParameter("@aid", asset.Key));
                                            }
                                            else
                                            {
                                                DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "=@data WHERE AssetID=@aid", DB.NewDBParameter("@data", c.Request["xx" + field]), DB.NewDBParameter("@aid", asset.Key));

                                            }
                                        }
                                        // Only these seven fields get a lock flag in
                                        // tblAssetCustom after a mass edit. The date fields
                                        // LastPatched, LastFullBackup and LastFullimage get none.
                                        if (field == "Manufacturer" || field == "Location" || field == "Contact" ||
                                            field == "Model" || field == "Serialnumber" || field == "PurchaseDate" ||
                                            field == "WarrantyDate")
                                        {
                                            DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "Lock=@locked WHERE AssetID=@assetid", DB.NewDBParameter("@locked", 1), DB.NewDBParameter("@assetid", asset.Key));
                                        }
                                        if (field == "AssetName" || field == "Description")
                                        {
                                            DB.ExecuteDataset("UPDATE tblAssets SET " + field + "Lock=@locked WHERE AssetID=@assetid", DB.NewDBParameter("@locked", 1), DB.NewDBParameter("@assetid", asset.Key));
                                        }
                                    }
                                }
                            }
                        }
                        // Each collected custom value is written to every selected asset, one
                        // UPDATE per value and asset. The column names come from tsysCustomNames
                        // through the conversion above.
                        foreach (KeyValuePair<string, string> cv in customValues)
                        {
                            foreach (KeyValuePair<string, string> asset in assets)
                            {
                                DB.ExecuteNonQuery("UPDATE tblAssetCustom SET " + cv.Key + "=@pp WHERE AssetID=@assetID", DB.NewDBParameter("@assetID", asset.Key), DB.NewDBParameter("@pp", cv.Value));
                            }
                        }
                        
                        // The client receives one row per edited field. An AssetType row carries
                        // the type's number, name and 16-pixel icon; any other row carries the
                        // posted value, HTML-encoded.
                        foreach (string field in fields)
                        {
                            if (field == "AssetType")
                            {
                                DataRow dr = DB.ExecuteDataset("SELECT AssetType, AssetTypename, AssetTypeIcon16 FROM tsysAssetTypes WHERE AssetTypename = @p1", DB.NewDBParameter("@p1", c.Request["xxAssetType"])).Rows[0];
                                ret.AddedRows.Add(new[] { HttpUtility.HtmlEncode(field), dr["AssetType"].ToString(), HttpUtility.HtmlEncode(dr["AssetTypename"].ToString()), HttpUtility.HtmlEncode(dr["AssetTypeIcon16"].ToString()) });
                            }
                            else
                            {
                                ret.AddedRows.Add(new[] { HttpUtility.HtmlEncode(field), HttpUtility.HtmlEncode(c.Request["xx" + field]) });
                            }
                        }
                    }
                    else
                    {
                        // Reached when a Windows asset would change type or a new Windows asset
                        // has no domain. In that case nothing at all has been written.
                        throw new CustomException((windowsAssetNames == "" ? "" : "These are Windows assets, which types' cannot be changed: " + windowsAssetNames) + (noDomainAssetNames == "" ? "" : "These assets require a domain in order to become a Windows asset: " + noDomainAssetNames), "");
                    }
                    foreach (var asset in assetsEdited)
                    {
                        LoggingController.InsertLogItem(1, "Altered asset with name '" + asset + "'. (Assets - Mass edit assets)", User.Current());
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                c.Response.Write(ret.GetJson());


            }
            else if (p.IsPostBack && c.Request["action"] == "selectasset")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                try
                {
                    DataTable dt;
                    c.Response.Clear();
                    // With "multiple" set to "1", addingassets is a comma-separated list of IDs
                    // and every one becomes a row. Otherwise a single ID is expected.
                    if (c.Request["multiple"] == "1")
                    {
                        JsReturnObject ret = new JsReturnObject();
                        string[] addingassets = c.Request["addingassets"].Split(',');
                        if (addingassets.Length == 0)
                        {
                            throw new CustomException("No assets selected.", "");
                        }

                        foreach (string s in addingassets)
                        {
                            // Without type "location", each row holds ID, name and icon. The
                            // location variant adds the last user and that user's relations.
                            if (c.Request["type"] == null || c.Request["type"] != "location")
                            {
                                dt = DB.ExecuteDataset("SELECT tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypeIcon16 FROM tblAssets INNER JOIN tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType WHERE tblAssets.AssetID = @assetID", DB.NewDBParameter("@assetID", s));
                                ret.AddedRows.Add(new[] { dt.Rows[0]["AssetID"].ToString(), HttpUtility.HtmlEncode(dt.Rows[0]["AssetName"].ToString()), HttpUtility.HtmlEncode(dt.Rows[0]["AssetTypeIcon16"].ToString()) });
                            }
                            else
                            {
                                dt = DB.ExecuteDataset("SELECT tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypeIcon16 AS Icon, tblAssets.Username, tblAssets.Userdomain, " +
                                                       "CASE WHEN tblAdusers.Displayname IS NULL OR tblAdusers.Displayname = '' THEN tblAssets.Userdomain + '\\' + tblAssets.Username ELSE tblAdusers.Displayname END AS Displayname " +
                                                       "FROM tblAssets INNER JOIN " +
                                                       "tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType LEFT OUTER JOIN " +
                                                       "tblADusers ON tblADusers.Username = tblAssets.Username AND tblADusers.Userdomain = tblAssets.Userdomain " +
                                                       "WHERE (tblAssets.AssetID = @assetid)", DB.NewDBParameter("@assetid", s));
                                dt.Columns.Add("relations", typeof(DataTable));

                                DataTable dtrel = DB.ExecuteDataset("SELECT tblAssetUserRelations.Userdomain, tblAssetUserRelations.Username, CASE WHEN tblAdusers.Displayname IS NULL OR tblAdusers.Displayname = '' THEN tblAdusers.Userdomain + '\\\\' + tblAdusers.Username ELSE tblAdusers.Displayname END AS Displayname " +
                                                                            "FROM tblAssetUserRelations INNER JOIN tblADusers ON tblAssetUserRelations.Userdomain = tblAdusers.Userdomain AND tblAssetUserRelations.Username = tblADusers.Username " +
                                                                            "WHERE tblAssetUserRelations.AssetID = @p1 AND tblAssetUserRelations.Type = 12", DB.NewDBParameter("@p1", s));
                                // Relations are joined with "|||||" between entries and "|||"
                                // between username, domain and display name, so two relations read
                                // "u1|||D|||Name1|||||u2|||D|||Name2". The characters '#' and ':'
                                // are removed from usernames.
                                var relations = "";
                                foreach (DataRow row in dtrel.Rows)
                                {
                                    if (relations != "")
                                    {
                                        relations += "|||||";
                                    }
                                    relations += HttpUtility.HtmlEncode(row["Username"].ToString()).Replace("#", "").Replace(":", "") + "|||" + HttpUtility.HtmlEncode(row["Userdomain"]) + "|||" + HttpUtility.HtmlEncode(row["Displayname"]);
                                }
                                // Columns 4 and 3 of the SELECT are Userdomain and Username, so
                                // GetUserImageVersion receives the domain first and the username
                                // second.
                                ret.AddedRows.Add(new[] { dt.Rows[0]["AssetID"].ToString(), HttpUtility.HtmlEncode(dt.Rows[0]["AssetName"].ToString()), HttpUtility.HtmlEncode(dt.Rows[0]["Icon"].ToString()), HttpUtility.HtmlEncode(dt.Rows[0]["Username"].ToString().Replace("#", "").Replace(":", "")), HttpUtility.HtmlEncode(dt.Rows[0]["Userdomain"].ToString()), HttpUtility.HtmlEncode(dt.Rows[0]["Displayname"].ToString()), relations, HelpdeskActions.GetUserImageVersion("", dt.Rows[0][4].ToString(), dt.Rows[0][3].ToString()) });
                            }

                        }
                        c.Response.Write(ret.GetJson());
                    }
                    else
                    {
                        // A single asset needs a non-empty ID. The reply is a bare array, not a
                        // JsReturnObject.
                        if (c.Request["addingassets"] == "") { throw new CustomException("No asset selected.", ""); }


                        dt = DB.ExecuteDataset("SELECT tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypeIcon16 FROM tblAssets INNER JOIN tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType WHERE tblAssets.AssetID = @assetID", DB.NewDBParameter("@assetID", c.Request["addingassets"]));

                        c.Response.Write(JSONHelper.ToJSON(new[] { dt.Rows[0]["AssetID"].ToString(), HttpUtility.HtmlEncode(dt.Rows[0]["AssetName"].ToString()), HttpUtility.HtmlEncode(dt.Rows[0]["AssetTypeIcon16"].ToString()) }));
                    }
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (p.IsPostBack && c.Request["action"] == "selectuser")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();

                // "&#94;" is turned back into "^" before splitting. Entries are separated by
                // "|||||" and hold username and domain separated by "|||".
                string[] values2 = c.Request["userSelect"].Replace("&#94;", "^").Split(new string[] { "|||||" }, StringSplitOptions.None);

                if (c.Request["multiple"] != null && c.Request["multiple"] == "1")
                {
                    try
                    {
                        for (i = 0; i < values2.Length; i++)
                        {
                            string add = values2[i];
                            // Every entry after the first begins with a comma left over from the
                            // client's joining. "u1|||D|||||,u2|||D" splits into "u1|||D" and
                            // ",u2|||D", and the comma is removed here.
                            if (i > 0 && add.Length > 0)
                            {
                                add = add.Substring(1, add.Length - 1); //removeleadingcomma
                            }

                            if (add.Length > 0)
                            {
                                // An entry without a "|||" part makes index [1] throw, and a user
                                // missing from tblADusers makes Rows[0] throw. Both end in the
                                // catch below.
                                DataTable dt = DB.ExecuteDataset(
                                    "SELECT Username, Name, Userdomain FROM tblADusers WHERE Username=@unm AND Userdomain=@dom",
                                    DB.NewDBParameter("@unm", add.Split(new string[] { "|||" }, StringSplitOptions.None)[0]),
                                    DB.NewDBParameter("@dom", add.Split(new string[] { "|||" }, StringSplitOptions.None)[1]));
                                ret.AddedRows.Add(new[] { dt.Rows[0]["Username"].ToString(), dt.Rows[0]["Name"].ToString(), dt.Rows[0]["Userdomain"].ToString() });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() != typeof(CustomException))
                        {
                            ErrorLogging.LogToFile(ex, "");
                        }
                        ret.Emsg = ex.Message;
                        ret.Error = true;
                    }
                    c.Response.Clear();
                    c.Response.Write(ret.GetJson());
                    return;
                }

                try
                {
                    // Single mode expects exactly one "username|||domain" value and replies with a
                    // plain three-element array.
                    string selectedUsername = c.Request["userSelect"].Replace("&#94;", "^");
                    DataTable usersData = DB.ExecuteDataset("SELECT Username, Name, Userdomain FROM tblADusers WHERE Username=@unm AND Userdomain=@dom", 
                        DB.NewDBParameter("@unm", selectedUsername.Split(new string[] { "|||" }, StringSplitOptions.None)[0]),
                        DB.NewDBParameter("@dom", selectedUsername.Split(new string[] { "|||" }, StringSplitOptions.None)[1]));
                    c.Response.Clear();
                    c.Response.Write(JSONHelper.ToJSON(new[] { usersData.Rows[0]["Username"].ToString(), usersData.Rows[0]["Name"].ToString(), usersData.Rows[0]["Userdomain"].ToString() }));
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (c.Request["action"] == "showusers")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                try
                {
                    var searchName = c.Request["username"] ?? "";
                    // The first query gives the number of matching users for the pager. The search
                    // term matches anywhere in name, username, display name or domain, but the
                    // domain itself must equal "dom".
                    string query = "SELECT  distinct COUNT(Name) FROM tblADusers s  WHERE (Name LIKE @unm OR Username LIKE @unm OR Displayname LIKE @unm OR Userdomain LIKE @unm) AND Userdomain=@dom";
                    // For location pickers, users that already have a type 14 relation are left
                    // out of both the count and the page.
                    if (c.Request["type"] == "location")
                    {
                        query += " AND (NOT EXISTS (SELECT Username, Userdomain FROM tblAssetUserRelations WHERE (Type = 14) AND (Username = s.Username) AND (Userdomain = s.Userdomain)))";
                    }
                    var assetCount = int.Parse(DB.ExecuteDataset(query, true, DB.NewDBParameter("@unm", "%" + searchName + "%"), DB.NewDBParameter("@dom", c.Request["dom"])).Rows[0][0].ToString());

                    query = "SELECT distinct Username, Name, Userdomain, Displayname FROM tblADusers s WHERE (Name LIKE @unm OR Username LIKE @unm OR Displayname LIKE @unm OR Userdomain LIKE @unm) AND Userdomain=@dom ";
                    if (c.Request["type"] == "location")
                    {
                        query += "AND (NOT EXISTS (SELECT Username, Userdomain FROM tblAssetUserRelations WHERE (Type = 14) AND (Username = s.Username) AND (Userdomain = s.Userdomain))) ";
                    }
                    query += "ORDER BY Name";
                    // Offset and page size come from the request. Page 3 with 25 per page asks for
                    // 25 rows starting at row 50.
                    DataTable dt = DB.ExecuteDataset(query, (int.Parse(c.Request["page"]) - 1) * int.Parse(c.Request["display"]), int.Parse(c.Request["display"]), true, DB.NewDBParameter("@unm", "%" + searchName + "%"), DB.NewDBParameter("@dom", c.Request["dom"]));
                    List<object> returnRows = new List<object>();
                    // The first element of the reply is the total count. Every element after it is
                    // a row of HTML-encoded cells.
                    returnRows.Add(assetCount.ToString(CultureInfo.InvariantCulture));
                    // Rows are added from the last to the first. Rows A, B, C are sent as count,
                    // C, B, A.
                    for (i = dt.Rows.Count - 1; i > -1; i--)
                    {
                        string[] rowString = new string[dt.Columns.Count];
                        for (j = 0; j < dt.Columns.Count; j++)
                        {
                            rowString[j] = HttpUtility.HtmlEncode(dt.Rows[i][j].ToString());
                        }
                        returnRows.Add(rowString);
                    }
                    c.Response.Clear();
                    c.Response.Write(JSONHelper.ToJSON(returnRows));
                }
                catch (Exception ex)
                {
                    c.Response.StatusCode = 500;
                    c.Response.Write(ex.Message);
                }
            }
            else if (c.Request["action"] == "editcustomfield")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                // data is a JSON object with the keys assetid, data, field and type. A missing key
                // makes the indexer throw.
                Dictionary<string, string> customField = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["data"]);

                JsReturnObject ret = new JsReturnObject();

                try
                {
                    int assetId = int.Parse(customField["assetid"]);
                    string data = customField["data"] ?? "";
                    string field = customField["field"];
                    string type = customField["type"];
                    // The asset's name is read before any update and is used in the log entry at
                    // the end of the branch.
                    var oldvalue = (string)DB.ExecuteScalar("select assetname from tblassets where assetid = @id", DB.NewDBParameter("@id", assetId));
                    if (field == "State")
                    {
                        DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "=@data WHERE AssetID=@assetid", DB.NewDBParameter("@data", data), DB.NewDBParameter("@assetid", assetId));
                    }
                    else if (field == "IPAddress")
                    {
                        // UpdateAssetUnique runs first. An empty address then clears IPNumeric,
                        // resets LocationID to -1 and blanks IPAddress.
                        AssetController.UpdateAssetUnique(assetId, data, field);
                        if (data == "")
                        {
                            DB.ExecuteDataset("UPDATE tblAssets SET IPNumeric=@data, LocationID=-1, IPAddress='' WHERE AssetID=@assetid", DB.NewDBParameter("@data", DBNull.Value), DB.NewDBParameter("@assetid", assetId));
                        }
                        else
                        {
                            object ipNumeric = General.IPtoIPnumeric(data);
                            int locationID = -1;
                            // The address is converted to its numeric form and matched against the
                            // StartIP and EndIP ranges. When no range matches, the location stays
                            // -1.
                            var tempLocationId = DB.ExecuteScalar("SELECT LocationID FROM tsysIPLocations WHERE @IP BETWEEN StartIP AND EndIP", DB.NewDBParameter("@IP", ipNumeric));
                            if (tempLocationId != null)
                            {
                                // TryParse writes 0 when the value does not parse, so a
                                // non-numeric LocationID stores 0, not -1.
                                int.TryParse(tempLocationId.ToString(), out locationID);
                            }
                            DB.ExecuteDataset("UPDATE tblAssets SET IPNumeric=@data, LocationID=@LocationID, IPAddress=@IPAdress WHERE AssetID=@assetid", DB.NewDBParameter("@data", ipNumeric), DB.NewDBParameter("@assetid", assetId), DB.NewDBParameter("@LocationID", locationID), DB.NewDBParameter("@IPAdress", data));
                        }
                    }
                    else if (field == "FQDN" || field == "Mac" || field == "Description")
                    {
                        if (field == "Mac")
                        {
                            // Windows assets, type -1, must keep a MAC address. Other assets have
                            // a non-empty MAC checked for duplicates before AssetUnique is
                            // updated, and then recorded through SaveAssetMac.
                            var currentAssetType = int.Parse(DB.ExecuteScalar("SELECT Assettype FROM tblAssets WHERE AssetID=@p1", DB.NewDBParameter("@p1", assetId)).ToString());
                            if (data == "" && currentAssetType == -1)
                            {
                                throw new CustomException("Windows assets require a MAC address.", "");
                            }
                            if (data != "" && currentAssetType != -1)
                            {
                                AssetController.ValidateAssetMac(data, assetId);
                            }
                            AssetController.UpdateAssetUnique(assetId, data, field);
                            if (data != "" && currentAssetType != -1)
                            {
                                AssetController.SaveAssetMac(data, assetId);
                            }
                        }
                        // The column name comes from the branch test, so only FQDN, Mac or
                        // Description can be written here.
                        DB.ExecuteDataset("UPDATE tblAssets SET " + field + "=@data WHERE AssetID=@id", DB.NewDBParameter("@data", data), DB.NewDBParameter("@id", assetId));
                        if (field == "Description")
                        {
                            // A hand-edited description gets a lock flag on tblAssets.
                            DB.ExecuteDataset("UPDATE tblAssets SET DescriptionLock=@locked WHERE AssetID=@assetid", DB.NewDBParameter("@locked", 1), DB.NewDBParameter("@assetid", assetId));
                        }
                    }
                    else if (field == "PreventCleanup")
                    {
                        DB.ExecuteNonQuery("UPDATE tblAssetCustom SET PreventCleanup=@PreventCleanup WHERE AssetID=@AssetID",                             
                            DB.NewDBParameter("@PreventCleanup", data == "on" ? 1 : 0),
                            DB.NewDBParameter("@AssetID", assetId));
                    }
                    else if (field == "Assettype")
                    {
                        // data here is the numeric type. Its 10-pixel icon is returned so the page
                        // can update the asset's icon.
                        AssetController.UpdateAssetUnique(assetId, data, field);

                        DB.ExecuteNonQuery("UPDATE tblAssets SET Assettype = @Assettype WHERE AssetID = @AssetID",
                            DB.NewDBParameter("@Assettype", data),
                            DB.NewDBParameter("@AssetID", assetId));

                        var assetIcon = (string)DB.ExecuteScalar("SELECT AssetTypeIcon10 FROM tsysAssetTypes WHERE AssetType = @assetType", DB.NewDBParameter("@assetType", data));
                        ret.ReturnValue = assetIcon;
                    }
                    else if (field == "Scanserver")
                    {
                        // A value of "-1" stores NULL, which clears the scan server.
                        DB.ExecuteNonQuery("UPDATE tblAssets SET Scanserver = @Scanserver WHERE AssetID = @AssetID",
                            DB.NewDBParameter("@Scanserver", data == "-1" ? DBNull.Value : (object)data),
                            DB.NewDBParameter("@AssetID", assetId));
                    }
                    else if (field == "Domain")
                    {
                        DataTable dt = DB.ExecuteDataset("SELECT Assettype, AssetName, AssetUnique FROM tblAssets WHERE AssetID = @p1", DB.NewDBParameter("@p1", assetId));
                        // For Windows assets, the new domain\name\1 key must not belong to another
                        // asset. Other asset types keep their stored AssetUnique.
                        if (dt.Rows[0]["Assettype"].ToString() == "-1" && DB.ExecuteDataset("SELECT AssetID FROM tblAssets WHERE AssetUnique = @p1 AND AssetID <> @p2", DB.NewDBParameter("@p1", data + "\\" + dt.Rows[0]["AssetName"] + @"\1"), DB.NewDBParameter("@p2", assetId)).Rows.Count > 0)
                        {
                            throw new CustomException("There already is another asset with this domain and assetname.", "");
                        }
                        // Domain and AssetUnique are written in one statement, so the two cannot
                        // drift apart.
                        DB.ExecuteNonQuery("UPDATE tblAssets SET Domain = @Domain, AssetUnique = @AssetUnique WHERE AssetID = @AssetID",
                            DB.NewDBParameter("@Domain", data),
                            DB.NewDBParameter("@AssetUnique", (dt.Rows[0]["Assettype"].ToString() == "-1" ? data + "\\" + dt.Rows[0]["AssetName"] + @"\1" : dt.Rows[0]["AssetUnique"])),
                            DB.NewDBParameter("@AssetID", assetId));
                    }
                    else
                    {
                        bool isCustom = false;
                        try
                        {
                            int firstDigit;
                            // isCustom is true for names such as "Custom3". A name shorter than
                            // seven characters, such as "Model", makes Substring throw, and the
                            // empty catch leaves the flag false.
                            isCustom = field.Substring(0, 6) == "Custom" && int.TryParse(field.Substring(6, 1), out firstDigit);
                        }
                        catch { }

                        if (!Regex.IsMatch(field, "^[A-Za-z0-9]+$"))
                        {
                            throw new CustomException("Invalid field.", "");
                        }

                        // Type "3" stores "yes" when data is "on" and "no" otherwise. Type "2"
                        // goes through GetSaveDate, passed as its text form for custom fields and
                        // as the DateTime itself for built-in fields. Any other type stores the
                        // raw text.
                        DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "=@data WHERE AssetID=@assetid", DB.NewDBParameter("@data", (type == "3" ? (data == "on" ? "yes" : "no") : (type == "2" ? (isCustom ? (object)General.GetSaveDate(data, false).ToString() : General.GetSaveDate(data, false)) : data))), DB.NewDBParameter("@assetid", assetId));
                        // After a hand edit, only the listed built-in fields get their lock flag
                        // set.
                        if (field == "Manufacturer" || field == "Location" || field == "Contact" || field == "Model" || field == "Serialnumber" || field == "Warrantydate" || field == "PurchaseDate")
                        {
                            DB.ExecuteDataset("UPDATE tblAssetCustom SET " + field + "Lock=@locked WHERE AssetID=@assetid", DB.NewDBParameter("@locked", 1), DB.NewDBParameter("@assetid", assetId));
                        }
                        c.Response.Clear();
                    }
                    // Runs after every branch of this action that completed, using the name read
                    // at its start.
                    LoggingController.InsertLogItem(1, "Altered asset with name '" + oldvalue + "'. (Assets)", User.Current());
                }
                catch (Exception ex)
                {
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }

                c.Response.Write(JSONHelper.ToJSON(ret));
            }
            #endregion
            #region Relationship
            else if (p.IsPostBack && c.Request["action"] == "addrelation")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                c.Response.Clear();
                bool success = true;
                try
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // The assets arrive under the key "AddRelation(s)", as a JSON object keyed by
                    // asset ID. typeSelect gives the relation type stored with each new row.
                    Dictionary<string, string> addRelations = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["AddRelation(s)"]);

                    var typeselect = int.Parse(c.Request["typeSelect"]);
                    DateTime startDate = DateTime.Now;
                    // TryParseExact leaves DateTime.MinValue on failure, so the current time is
                    // set again. The start date falls back to now when the date is missing or does
                    // not match the user's format.
                    if (!DateTime.TryParseExact(c.Request["startdate"], User.Current().DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate)) startDate = DateTime.Now;
                    // Mode "-1" links each asset to the AD user with the most logons on it in
                    // tblCPlogoninfo. An asset with no matching logons is skipped.
                    if (c.Request["assetOrUser"] == "-1")
                    {
                        foreach (var addRelation in addRelations)
                        {
                            DataTable ta =
                                DB.ExecuteDataset(
                                    "SELECT tblCPlogoninfo.Username, tblCPlogoninfo.Domain, COUNT(tblCPlogoninfo.AssetID) AS cnt\r\nFROM tblCPlogoninfo INNER JOIN\r\ntblADusers ON tblCPlogoninfo.Username = tblADusers.Username AND tblCPlogoninfo.Domain = tblADusers.Userdomain\r\nWHERE (tblCPlogoninfo.AssetID = @p1)\r\nGROUP BY tblCPlogoninfo.Username, tblCPlogoninfo.Domain\r\nORDER BY cnt DESC",
                                    DB.NewDBParameter("@p1", addRelation.Key));
                            if (ta.Rows.Count > 0)
                            {
                                var un = ta.Rows[0]["Username"].ToString();
                                // The domain of the top row is stored in lower case.
                                var dom = ta.Rows[0]["Domain"].ToString().ToLower();
                                try
                                {
                                    // A failed insert, for example one the table rejects, is
                                    // ignored for that asset alone, and the loop goes on.
                                    DB.ExecuteNonQuery("INSERT tblAssetUserRelations (Username, Userdomain, AssetID, Type, Comments, StartDate) VALUES (@Username,@Userdomain,@AssetID,@Type,@Comments,@StartDate)",
                                        DB.NewDBParameter("@Username", un),
                                        DB.NewDBParameter("@Userdomain", dom),
                                        DB.NewDBParameter("@AssetID", addRelation.Key),
                                        DB.NewDBParameter("@Type", typeselect),
                                        DB.NewDBParameter("@Comments", c.Request["comments"]),
                                        DB.NewDBParameter("@StartDate", startDate));
                                }
                                catch { }
                            }
                        }
                    }
                    else if (c.Request["assetOrUser"] == "1")
                    {

                        // Mode "1" links assets to a parent asset. All children are checked before
                        // anything is inserted, so one bad child means no rows are inserted.
                        var parentAsset = c.Request["assetOrUserData"];
                        foreach (var child in addRelations)
                        {

                            // Type 66 is the location asset type; savemap creates locations with
                            // it. A location can't be the child in such a relation.
                            if (DB.ExecuteDataset("SELECT AssetType FROM tblAssets WHERE AssetID=@id",
                                DB.NewDBParameter("@id", child.Key)).Rows[0][0].ToString() == "66")
                            {
                                throw new CustomException("Locations can't have relations.", "");
                            }
                            if (parentAsset == child.Key)
                            {
                                throw new CustomException("Could not complete the action: the selected parent asset was found in the group of selected assets.", "");
                            }
                        }
                        foreach (var addRelation in addRelations)
                        {

                            DB.ExecuteNonQuery("INSERT tblAssetRelations (ParentAssetID, ChildAssetID, Type, Comments, StartDate) VALUES (@ParentAssetID,@ChildAssetID,@Type,@Comments,@StartDate)",
                                DB.NewDBParameter("@ParentAssetID", parentAsset),
                                DB.NewDBParameter("@ChildAssetID", addRelation.Key),
                                DB.NewDBParameter("@Type", typeselect),
                                DB.NewDBParameter("@Comments", c.Request["comments"]),
                                DB.NewDBParameter("@StartDate", startDate));
                        }
                    }
                    else
                    {
                        // In user mode, assetOrUserData holds "username|||domain". A value without
                        // "|||" throws at index [1].
                        string assetOrUserData1 = c.Request["assetOrUserData"].Split(new string[] { "|||" }, StringSplitOptions.None)[0];
                        string assetOrUserData2 = c.Request["assetOrUserData"].Split(new string[] { "|||" }, StringSplitOptions.None)[1];

                        foreach (var addRelation in addRelations)
                        {
                            DB.ExecuteNonQuery("INSERT tblAssetUserRelations (Username, Userdomain, AssetID, Type, Comments, StartDate) VALUES (@Username,@Userdomain,@AssetID,@Type,@Comments,@StartDate)",
                                DB.NewDBParameter("@Username", assetOrUserData1),
                                DB.NewDBParameter("@Userdomain", assetOrUserData2),
                                DB.NewDBParameter("@AssetID", addRelation.Key),
                                DB.NewDBParameter("@Type", typeselect),
                                DB.NewDBParameter("@Comments", c.Request["comments"]),
                                DB.NewDBParameter("@StartDate", startDate));
                        }
                    }



                }
                catch (Exception ex)
                {
                    success = false;
                    c.Response.Write(ex.Message);
                }
                // Success writes the plain text "ok". A failure writes the exception message
                // instead.
                if (success)
                {
                    c.Response.Write("ok");
                    return;
                }
            }
            else if (!p.IsPostBack && c.Request["action"] == "getassets")
            {

                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                var ret = new JsReturnObject();
                try
                {
                    var top = int.Parse(c.Request["top"]);
                    // Page size is capped at 5000 rows.
                    if (top > 5000) { top = 5000; }
                    // Converts the 1-based page into a row offset. Page 2 with top 50 starts at
                    // row 50.
                    var start = (int.Parse(c.Request["page"]) - 1) * top;
                    // A missing type exclusion becomes -2, which adds no exclusion filter. Any
                    // higher value removes that asset type.
                    var typeExclusion = int.Parse(string.IsNullOrEmpty(c.Request["typeexclusion"]) ? "-2" : c.Request["typeexclusion"]);
                    // The request keys s0 to s8 fill @s1 to @s9. Every key except s3 is wrapped as
                    // "%value%" for LIKE; s3 binds the state exactly to @s4.
                    string[] search = new string[9];
                    for (j = 0; j < 9; j++)
                    {
                        if (j == 3)
                        {
                            search[j] = c.Request["s" + j];
                        }
                        else
                        {
                            search[j] = "%" + c.Request["s" + j] + "%";
                        }
                    }

                    string query = "SELECT DISTINCT s.AssetID, tsysAssetTypes.AssetTypename, s.IPAddress, tblAssetCustom.Model, tblAssetCustom.Manufacturer, tsysOS.OSname, tsysAssetTypes.AssetTypeIcon16, \r\n                        s.Domain, COALESCE (tblADComputers.OU, '') AS OU, s.AssetName, tblstate.State, tblstate.Statename\r\n                        FROM tblAssets AS s INNER JOIN\r\n                        tsysAssetTypes ON s.Assettype = tsysAssetTypes.AssetType LEFT OUTER JOIN\r\n                        tblADComputers ON s.AssetID = tblADComputers.AssetID INNER JOIN\r\n                        tblAssetCustom ON s.AssetID = tblAssetCustom.AssetID INNER JOIN\r\n                        tblstate ON tblAssetCustom.State = tblstate.State LEFT OUTER JOIN\r\n                        tsysOS ON s.OScode = tsysOS.OScode\r\n                        WHERE (COALESCE (s.AssetName, '') LIKE @s1) AND (COALESCE (s.Domain, '') LIKE @s2) AND (COALESCE (tsysAssetTypes.AssetTypename, '') LIKE @s3) AND \r\n                        (COALESCE (tblADComputers.OU, '') LIKE @s5) AND (COALESCE (s.IPAddress, '') LIKE @s6) AND (COALESCE (tblAssetCustom.Model, '') LIKE @s7) AND \r\n                        (COALESCE (tblAssetCustom.Manufacturer, '') LIKE @s8) AND (COALESCE (tsysOS.OSname, '') LIKE @s9) AND tblstate.State = @s4 ";
                    if (typeExclusion > -2)
                    {
                        // The @typeExclusion parameter is always passed, but it appears in the SQL
                        // only when this clause is added.
                        query += " AND tsysAssetTypes.AssetType <> @typeExclusion ";
                    }
                    if (c.Request["type"] == "location")
                    {
                        // Location pickers leave out assets that are already the child of a type
                        // 14 relation.
                        query += "AND (NOT EXISTS\r\n                                                                  (SELECT     ChildAssetID\r\n                                                                    FROM          tblAssetRelations\r\n                                                                    WHERE      (Type = 14) AND (ChildAssetID = s.AssetID))) ";
                    }
                    if (c.Request["type"] == "relation")
                    {
                        // Relation pickers leave out location assets, type 66.
                        query += "AND tsysAssetTypes.AssetType <> 66 ";
                    }




                    // Only these fixed column names are appended, so orderby cannot put arbitrary
                    // SQL into the query. Unknown values sort by AssetName.
                    switch (c.Request["orderby"])
                    {
                        case "2":
                            query += " ORDER BY AssetName";
                            break;
                        case "3":
                            query += " ORDER BY Domain";
                            break;
                        case "4":
                            query += " ORDER BY AssetTypename";
                            break;
                        case "5":
                            query += " ORDER BY tblstate.Statename";
                            break;
                        case "6":
                            query += " ORDER BY OU";
                            break;
                        case "7":
                            query += " ORDER BY IPAddress";
                            break;
                        case "8":
                            query += " ORDER BY Model";
                            break;
                        case "9":
                            query += " ORDER BY Manufacturer";
                            break;
                        case "10":
                            query += " ORDER BY OSname";
                            break;
                        default:
                            query += " ORDER BY AssetName";
                            break;
                    }
                    if (c.Request["dir"] == "desc")
                    {
                        query += " DESC";
                    }
                    else
                    {
                        query += " ASC";
                    }


                    // The full filtered result is fetched, and paging is done afterwards in
                    // memory.
                    DataTable dt = DB.ExecuteDataset(query,
                        DB.NewDBParameter("@s1", search[0]), DB.NewDBParameter("@s2", search[1]),
                        DB.NewDBParameter("@s3", search[2]), DB.NewDBParameter("@s4", search[3]),
                        DB.NewDBParameter("@s5", search[4]), DB.NewDBParameter("@s6", search[5]),
                        DB.NewDBParameter("@s7", search[6]), DB.NewDBParameter("@s8", search[7]),
                        DB.NewDBParameter("@s9", search[8]), DB.NewDBParameter("@typeExclusion", typeExclusion));


                    int end = start + top;
                    // Caps the page at the number of rows. With 120 rows, start 100 and top 50,
                    // end becomes 120 and 20 rows are sent. A start past the end sends none.
                    if (end > dt.Rows.Count) { end = dt.Rows.Count; }
                    for (i = start; i < end; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        ret.AddedRows.Add(new[] { dr["AssetID"].ToString(), c.Server.HtmlEncode(dr["AssetTypeIcon16"].ToString()), c.Server.HtmlEncode(dr["AssetName"].ToString()), c.Server.HtmlEncode(dr["Domain"].ToString()), c.Server.HtmlEncode(dr["AssetTypename"].ToString()), c.Server.HtmlEncode(dr["Statename"].ToString()), c.Server.HtmlEncode(dr["OU"].ToString()), c.Server.HtmlEncode(dr["IPAddress"].ToString()), c.Server.HtmlEncode(dr["Model"].ToString()), c.Server.HtmlEncode(dr["Manufacturer"].ToString()), c.Server.HtmlEncode(dr["OSname"].ToString()) });
                    }
                    // The total number of matching rows travels back to the client in Emsg.
                    ret.Emsg = dt.Rows.Count.ToString();
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Emsg = ex.Message;
                    ret.Error = true;
                }
                p.Response.Write(ret.GetJson());
            }
            #endregion
            #region ImageUploads
            else if (c.Request["action"] == "imgupload" && p.IsPostBack)
            {

                User.Current().CheckRoleRedirect(Permission.EditData);
                // The upload control is found by its ID, "FileText", on the current page and not
                // passed in like fileup.
                FileUpload upload = (FileUpload)p.FindControl("FileText");
                String error = "";
                var ret = new JsReturnObject();
                c.Response.Clear();
                try
                {
                    if (upload.PostedFile == null || upload.PostedFile.ContentLength == 0)
                    {
                        throw new CustomException("No file selected.", "");
                    }
                    string extension = Path.GetExtension(upload.FileName).ToLower();
                    // Only the four listed image extensions are accepted, compared in lower case.
                    if (extension != ".jpg" && extension != ".png" && extension != ".gif" && extension != ".bmp")
                    {
                        error += "Only file extension .jpg, .png, .gif and .bmp are allowed.";
                        throw new CustomException(error, "");
                    }
                    // A folder named after the posted userdomain is created under assetpictures if
                    // missing. The picture itself is saved at the path built on the next line.
                    String folder = General.PathPrefix() + @"assetpictures\" + c.Request["userdomain"];

                    if (!Directory.Exists(c.Server.MapPath(folder)))
                    {
                        Directory.CreateDirectory(c.Server.MapPath(folder));
                    }

                    String folder2 = c.Server.MapPath("~/assetpictures\\" + int.Parse(c.Request["assetid"]));

                    // The upload is stored as "<assetid>(temp).jpg" whatever its format, so asset
                    // 42 gets "...\assetpictures\42(temp).jpg". savemap and savemap2 later turn
                    // the temp file into the final "<id>.jpg".
                    upload.SaveAs(folder2 + "(temp).jpg");

                    // The "assetpictures" Application hashtable is locked, then the entry keyed by
                    // the lower-cased path + ".jpg-100" is removed, so the old cached picture for
                    // this asset is no longer served.
                    lock (HttpContext.Current.Application["assetpictures"])
                    {
                        ((Hashtable)HttpContext.Current.Application["assetpictures"]).Remove(folder2.ToLowerInvariant() + ".jpg" + "-" + "100");
                    } 

                    // Bumps the per-asset counter kept in Application["AssetThumbnailVersions"].
                    UpdateThumbnailVersion(int.Parse(c.Request["assetid"]));
                    c.Response.Write("<script>window.parent.closeIframe(" + ret.GetJson() + ");</script>");
                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                    // A failure reloads the upload form with the asset ID and userdomain
                    // URL-encoded and the error message appended.
                    c.Response.Redirect("AssetActions.aspx?action=imgupload&assetid=" + HttpUtility.UrlEncode(c.Request["assetid"]) + "&userdomain=" + HttpUtility.UrlEncode(c.Request["userdomain"]) + "&error=" + ex.Message);
                }
            }
            else if (c.Request["action"] == "savemap")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                // Relations maps relation IDs to "x;y" positions. delete lists relation IDs to
                // remove, and relationsadd is a ';'-separated list of "tempId|childAssetId" pairs
                // for new relations.
                Dictionary<string, string> Relations = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["Relations"]);
                string[] delete = jsSerializer.Deserialize<string[]>(c.Request["delete"]);
                string[] additional = c.Request["relationsadd"].Split(new char[] { ';' });
                int AssetID = int.Parse(c.Request["assetid"]);

                try
                {
                    // A negative ID means a new location. The asset is created with type 66, a
                    // fresh GUID as AssetUnique and the posted name, plus a tblAssetCustom row
                    // with State 1. AssetID then holds the new ID.
                    if (AssetID < 0)
                    {
                        DB.ExecuteInsert("INSERT tblAssets (Assettype, AssetUnique, AssetName) VALUES (66,@p1,@p2)", out AssetID, DB.NewDBParameter("@p1", Guid.NewGuid().ToString()), DB.NewDBParameter("@p2", c.Request["location"]));
                        DB.ExecuteNonQuery("INSERT tblAssetCustom (AssetID, State, Lastchanged) VALUES (@AssetID,@State,@Lastchanged)",
                            DB.NewDBParameter("@AssetID", AssetID),
                            DB.NewDBParameter("@State", 1),
                            DB.NewDBParameter("@Lastchanged", DateTime.Now));
                    }
                    foreach (var add in additional)
                    {
                        if (add != "")
                        {
                            // A pending addition whose temporary ID also appears in delete was
                            // added and removed before saving, so it is skipped.
                            bool found = false;
                            foreach (string d in delete)
                            {
                                if (add.Split(new char[] { '|' })[0] == d)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                int newRelationID = 0;
                                // Inserts a type 14 relation under the location, then copies the
                                // position that Relations holds for the same temporary ID onto the
                                // new row.
                                DB.ExecuteInsert("INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type) VALUES (@p2,@p3,14)", out newRelationID, DB.NewDBParameter("@p2", AssetID), DB.NewDBParameter("@p3", add.Split(new char[] { '|' })[1]));
                                foreach (KeyValuePair<string, string> Relation in Relations)
                                {
                                    if (Relation.Value != "" && Relation.Key == add.Split(new char[] { '|' })[0])
                                    {
                                        DB.ExecuteNonQuery("UPDATE tblAssetRelations SET posX=@posX, posY=@posY WHERE RelationID=@RelationID",
                                            DB.NewDBParameter("@posX", Relation.Value.Split(new char[] { ';' })[0]),
                                            DB.NewDBParameter("@posY", Relation.Value.Split(new char[] { ';' })[1]),
                                            DB.NewDBParameter("@RelationID", newRelationID));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    foreach (string de in delete)
                    {
                        // Only non-negative IDs refer to stored relations. A temporary negative ID
                        // has nothing to delete.
                        if (de != "" && int.Parse(de) > -1)
                        {
                            DB.ExecuteNonQuery("DELETE FROM tblAssetRelations WHERE RelationID=@RelationID", DB.NewDBParameter("@RelationID", de));
                        }
                    }
                    foreach (KeyValuePair<string, string> Relation in Relations)
                    {
                        // Positions are written only for stored relations, since negative keys
                        // were handled with the additions above.
                        if (Relation.Value != "" && int.Parse(Relation.Key) > -1)
                        {
                            DB.ExecuteNonQuery("UPDATE tblAssetRelations SET posX=@posX, posY=@posY WHERE RelationID=@RelationID",
                                DB.NewDBParameter("@posX", Relation.Value.Split(new char[] { ';' })[0]),
                                DB.NewDBParameter("@posY", Relation.Value.Split(new char[] { ';' })[1]),
                                DB.NewDBParameter("@RelationID", Relation.Key));
                        }
                    }



                    // Name and description are saved on every call, and Lastseen is set to now.
                    DB.ExecuteNonQuery("UPDATE tblAssets SET Description=@Description, Lastseen=@Lastseen, AssetName=@AssetName WHERE AssetID=@AssetID", DB.NewDBParameter("@Description", c.Request["description"]), DB.NewDBParameter("@Lastseen", DateTime.Now), DB.NewDBParameter("@AssetName", c.Request["location"]), DB.NewDBParameter("@AssetID", AssetID));
                    // Tests the posted ID, not AssetID. For an existing location, the temp picture
                    // replaces "<id>.jpg". For a new one, the temp file was saved under the
                    // negative ID and is written out as "<newId>.jpg": "-1(temp).jpg" becomes
                    // "57.jpg".
                    if (int.Parse(c.Request["assetid"]) > 0)
                    {
                        string folder1 = c.Server.MapPath("~/") + General.PathCombine("assetpictures", AssetID.ToString());

                        if (File.Exists(folder1 + "(temp).jpg"))
                        {
                            if (File.Exists(folder1 + ".jpg"))
                            {
                                File.Delete(folder1 + ".jpg");
                            }
                            // Image.FromFile keeps the source file open. Dispose is called before
                            // the temp file is deleted, since deleting an open file fails.
                            System.Drawing.Image img1 = System.Drawing.Image.FromFile(folder1 + "(temp).jpg");
                            img1.Save(folder1 + ".jpg");
                            img1.Dispose();
                            File.Delete(folder1 + "(temp).jpg");
                        }
                    }
                    else
                    {
                        String folder2 = c.Server.MapPath("~/") + General.PathCombine("assetpictures", int.Parse(c.Request["assetid"]).ToString());
                        if (File.Exists(folder2 + "(temp).jpg"))
                        {
                            System.Drawing.Image img1 = System.Drawing.Image.FromFile(folder2 + "(temp).jpg");
                            img1.Save(c.Server.MapPath("~/") + General.PathCombine("assetpictures", AssetID + ".jpg"));
                            img1.Dispose();
                            File.Delete(folder2 + "(temp).jpg");
                        }
                    }
                    // The client receives the location's ID, which for a new location is the one
                    // just created.
                    ret.AddedRows.Add(new[] { AssetID.ToString() });
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                c.Response.Write(ret.GetJson());
            }
            else if (c.Request["action"] == "savemap2")
            {
                // Same relation and picture handling as savemap, but it never creates an asset and
                // never changes the name or description.
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                Dictionary<string, string> Relations = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["Relations"]);
                string[] delete = jsSerializer.Deserialize<string[]>(c.Request["delete"]);
                string[] additional = c.Request["relationsadd"].Split(new char[] { ';' });
                int AssetID = int.Parse(c.Request["assetid"]);
                try
                {
                    foreach (var add in additional)
                    {
                        if (add != "")
                        {
                            bool found = false;
                            foreach (string d in delete)
                            {
                                if (add.Split(new char[] { '|' })[0] == d)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                int newRelationID = 0;
                                DB.ExecuteInsert("INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type) VALUES (@p2,@p3,14)", out newRelationID, DB.NewDBParameter("@p2", AssetID), DB.NewDBParameter("@p3", add.Split(new char[] { '|' })[1]));
                                foreach (KeyValuePair<string, string> Relation in Relations)
                                {
                                    if (Relation.Value != "" && Relation.Key == add.Split(new char[] { '|' })[0])
                                    {
                                        DB.ExecuteNonQuery("UPDATE tblAssetRelations SET posX=@posX, posY=@posY WHERE RelationID=@RelationID",
                                            DB.NewDBParameter("@posX", Relation.Value.Split(new char[] { ';' })[0]),
                                            DB.NewDBParameter("@posY", Relation.Value.Split(new char[] { ';' })[1]),
                                            DB.NewDBParameter("@RelationID", newRelationID));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    foreach (string de in delete)
                    {
                        if (de != "" && int.Parse(de) > -1)
                        {
                            DB.ExecuteNonQuery("DELETE FROM tblAssetRelations WHERE RelationID=@RelationID", DB.NewDBParameter("@RelationID", de));
                        }
                    }
                    foreach (KeyValuePair<string, string> Relation in Relations)
                    {
                        if (Relation.Value != "" && int.Parse(Relation.Key) > -1)
                        {
                            DB.ExecuteNonQuery("UPDATE tblAssetRelations SET posX=@posX, posY=@posY WHERE RelationID=@RelationID",
                                DB.NewDBParameter("@posX", Relation.Value.Split(new char[] { ';' })[0]),
                                DB.NewDBParameter("@posY", Relation.Value.Split(new char[] { ';' })[1]),
                                DB.NewDBParameter("@RelationID", Relation.Key));
                        }
                    }
                    if (int.Parse(c.Request["assetid"]) > 0)
                    {
                        String folder = c.Server.MapPath("~/") + General.PathCombine("assetpictures", AssetID.ToString());

                        if (File.Exists(folder + "(temp).jpg"))
                        {
                            if (File.Exists(folder + ".jpg"))
                            {
                                File.Delete(folder + ".jpg");
                            }
                            System.Drawing.Image img1 = System.Drawing.Image.FromFile(folder + "(temp).jpg");
                            img1.Save(folder + ".jpg");
                            img1.Dispose();
                            File.Delete(folder + "(temp).jpg");
                        }
                    }
                    else
                    {
                        String folder = c.Server.MapPath("~/") + General.PathCombine("assetpictures", AssetID.ToString());
                        if (File.Exists(folder + "(temp).jpg"))
                        {
                            System.Drawing.Image img1 = System.Drawing.Image.FromFile(folder + "(temp).jpg");
                            img1.Save(c.Server.MapPath("~/assetpictures\\" + AssetID + ".jpg"));
                            img1.Dispose();
                            File.Delete(folder + "(temp).jpg");
                        }
                    }
                    ret.AddedRows.Add(new[] { AssetID.ToString() });
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                c.Response.Write(ret.GetJson());
            }
            else if (c.Request["action"] == "addmapassets")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                string[] additional = jsSerializer.Deserialize<string[]>(c.Request["Assets"]);
                int AssetID = int.Parse(c.Request["assetid"]);
                c.Response.Clear();
                int newRelationID = 0;
                try
                {
                    foreach (var add in additional)
                    {
                        // Each ID in the Assets array becomes a type 14 child of the given parent.
                        // newRelationID ends up holding the last inserted ID.
                        DB.ExecuteInsert("INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type) VALUES (@p2,@p3,14)", out newRelationID, DB.NewDBParameter("@p2", AssetID), DB.NewDBParameter("@p3", add));
                    }
                    DB.ExecuteNonQuery("UPDATE tblAssets SET Lastseen=@Lastseen WHERE AssetID=@AssetID", DB.NewDBParameter("@Lastseen", DateTime.Now), DB.NewDBParameter("@AssetID", AssetID));
                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                }
                // Writes the last new relation ID, or 0 when the array was empty. After an error
                // it is written straight after the message text.
                c.Response.Write(newRelationID);
            }
            else if (c.Request["action"] == "addtolocation" && p.IsPostBack)
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                try
                {
                    string locationid = c.Request["locationSelect"];
                    // New location links start at position 10,10, with Lastchanged and Startdate
                    // set by the database clock.
                    DB.ExecuteDataset("INSERT tblAssetRelations (ParentAssetID, ChildAssetID, Type, posX, posY, Lastchanged, Startdate) VALUES (@p1,@p2,14,10,10,GETDATE(),GETDATE())", DB.NewDBParameter("@p1", locationid), DB.NewDBParameter("@p2", c.Request["assetid"]));
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Emsg = ex.Message;
                    ret.Error = true;
                }
                c.Response.Clear();
                c.Response.Write(ret.GetJson());
            }
            else if (c.Request["action"] == "removelocation")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                try
                {
                    // Removes every type 14 link in which the asset is the child, which detaches
                    // it from its location.
                    DB.ExecuteNonQuery("DELETE FROM tblAssetRelations WHERE Type=14 AND ChildAssetID=@ChildAssetID", DB.NewDBParameter("@ChildAssetID", c.Request["assetid"]));
                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                }
            }
            else if (c.Request["action"] == "haslocation")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                try
                {
                    DataTable dt = DB.ExecuteDataset("SELECT RelationID FROM tblAssetRelations WHERE ChildAssetID=@child AND Type=14", DB.NewDBParameter("@child", c.Request["assetid"]));
                    // Response.Write of a bool sends "True" or "False".
                    c.Response.Write((dt.Rows.Count > 0));
                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                }
            }
            else if (c.Request["action"] == "havelocation")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                string[] Assets = jsSerializer.Deserialize<string[]>(c.Request["Assets"]);
                c.Response.Clear();
                bool has = false;
                try
                {
                    // Stops at the first asset that already has a location and writes "True". With
                    // none found it writes "False".
                    foreach (string assetid in Assets)
                    {
                        DataTable dt = DB.ExecuteDataset("SELECT RelationID FROM tblAssetRelations WHERE ChildAssetID=@child AND Type=14", DB.NewDBParameter("@child", assetid));
                        if (dt.Rows.Count > 0)
                        {
                            has = true;
                            break;
                        }
                    }
                    c.Response.Write(has);
                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                }
            }
            else if (c.Request["action"] == "deletemap")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                try
                {
                    AssetController.DeleteAssetWithSubData(int.Parse(c.Request["assetid"]), true, false);

                }
                catch (Exception ex)
                {
                    c.Response.Write(ex.Message);
                }
            }
            #endregion
            #region Ports
            else if (c.Request["action"] == "editportname")
            {
                User.Current().CheckRoleRedirect(Permission.EditData);
                JsReturnObject ret = new JsReturnObject();
                try
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // ports maps an interface index to its new port name. The updated pairs are
                    // echoed back HTML-encoded, name first.
                    Dictionary<string, string> ports = jsSerializer.Deserialize<Dictionary<string, string>>(c.Request["ports"]);

                    int assetId = int.Parse(c.Request["assetid"]);
                    foreach (KeyValuePair<string, string> port in ports)
                    {
                        DB.ExecuteNonQuery("UPDATE tblSNMPInfo SET Portname=@Portname WHERE AssetID=@AssetID AND IfIndex=@IfIndex", DB.NewDBParameter("@Portname", port.Value), DB.NewDBParameter("@AssetID", assetId), DB.NewDBParameter("@IfIndex", port.Key));
                        ret.AddedRows.Add(new[] { HttpUtility.HtmlEncode(port.Value), HttpUtility.HtmlEncode(port.Key) });
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                c.Response.Write(ret.GetJson());
            }
            #endregion
            #region Eventlog
            else if (c.Request["action"] == "masseditinfo" && p.IsPostBack)
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                // A ticked "seenit" box stores 0 in MassEditInfo, and anything else stores 1.
                // UpdateController is then told that TsysConfig changed.
                DB.ExecuteNonQuery("UPDATE TsysConfig SET MassEditInfo=@MassEditInfo", DB.NewDBParameter("@MassEditInfo", c.Request["seenit"] == "on" ? 0 : 1));
                UpdateController.Update(UpdateItem.TsysConfig);
            }
            #endregion
            #region AssetManagement
            else if (c.Request["action"] == "setassetsexport")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                JsReturnObject ret = new JsReturnObject();
                try
                {
                    // Keeps the selected asset IDs in the session under "assetsexport" for a later
                    // request.
                    c.Session["assetsexport"] = c.Request["AssetIDS"];
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    ret.Error = true;
                    ret.Emsg = ex.Message;
                }
                p.Response.Write(ret.GetJson());
            }
            else if (c.Request["action"] == "rescanwarranty")
            {
                JsReturnObject ret = new JsReturnObject();
                User.Current().CheckRoleRedirect(Permission.Rescan);
                try
                {
                    int id = int.Parse(c.Request["id"]);

                    // The asset is queued only when it is not queued already, so repeated clicks
                    // add a single entry. Any failure sets Error without a message.
                    if (DB.ExecuteDataset("SELECT AssetID FROM tsysWarrantyQueue WHERE AssetId = @p1", DB.NewDBParameter("@p1", id)).Rows.Count == 0)
                    {
                        DB.ExecuteNonQuery("INSERT tsysWarrantyQueue (AssetId) VALUES (@AssetId)", DB.NewDBParameter("@AssetId", id));
                    }
                }
                catch
                {
                    ret.Error = true;
                }
                c.Response.Write(ret.GetJson());
            }
            else if (c.Request["action"] == "bannershown")
            {
                User.Current().CheckRoleRedirect(Permission.AccessAssetManagement);
                // Sets the session flag "bannershown" to "1" and writes no response.
                HttpContext.Current.Session["bannershown"] = "1";

            }
            else if (c.Request["action"] == "aboveassetlimit")
            {
                JsReturnObject ret = new JsReturnObject();
                int total = 0;

                // Counts assets with State 1 per asset type. Type "208" is left out of the total:
                // 100 of type -1, 20 of type 208 and 30 of type 1 give 130.
                foreach (DataRow r in DB.ExecuteDataset("SELECT tsysAssetTypes.AssetType, AssetCount.Total FROM " +
                                                        "(SELECT tblAssets.Assettype, COUNT(tblAssets.AssetID) AS Total FROM tblAssets \n                                                            INNER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID " +
                                                        "GROUP BY tblAssetCustom.State, tblAssets.Assettype                          HAVING        (tblAssetCustom.State = 1)) AssetCount INNER JOIN " +
                                                        "                         tsysAssetTypes ON AssetCount.Assettype = tsysAssetTypes.AssetType  ORDER BY tsysAssetTypes.AssetTypename").Rows)
                {
                    try
                    {
                        if (r["AssetType"].ToString() != "208")
                        {
                            total += (int)r["Total"];
                        }
                    }
                    catch { }
                }
                // The License object held in the cache decides whether the total is over the
                // limit, and Error is set if it is.
                if (((License)CacheController.GetFromCache(CacheItem.License)).AboveAssetLimit(total))
                {
                    ret.Error = true;
                }
                c.Response.Write(ret.GetJson());
            }
            #endregion
        }

        /// <summary>
        /// Runs the query built by BuildAssetsQuery twice: once to count matching assets, with the
        /// total placed in Emsg, and once to fetch the requested page. Every row is then formatted
        /// into a fixed-position string array. A failed query leaves dt empty, so only the error
        /// reaches the client.
        /// </summary>
        private static void Getallassets(HttpContext c, Page p)
        {
            string[] cells;
            var query = BuildAssetsQuery();

            DataTable dt = new DataTable();
            try
            {
                // The count wraps the distinct asset IDs under the same joins and WHERE clause as
                // the page query, so the pager total matches the filtered list.
                query.ReturnObject.Emsg = DB.ExecuteScalar("SELECT count(*) AS Count FROM (SELECT DISTINCT tblAssets.AssetID as Count FROM tblAssets" + query.Joins + query.WhereClause + ") assetsQuery", query.Parameters.ToArray()).ToString();
                dt = DB.ExecuteDataset("SELECT DISTINCT" + query.SelectClause + " FROM tblAssets " + query.Joins + query.WhereClause + query.Order, query.Start, query.Top, query.Parameters.ToArray());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                query.ReturnObject.Error = true;
                query.ReturnObject.Emsg = ex.Message;
            }
            DataTable types2 = DB.ExecuteDataset("SELECT Customname, Type FROM tsysCustomNames ORDER BY Customname ASC");
            var azureVmAssetTypeName = EnumExtension.GetDescription(AssetType.AzureResourceGroup);       
            foreach (DataRow r in dt.Rows)
            {
                // Rows with HostTypeId 3, except the type named by the AzureResourceGroup
                // description, have their IPAddress replaced with the VM's public address, or an
                // empty string when none comes back.
                if (!string.IsNullOrWhiteSpace(r["HostTypeId"]?.ToString())
                    && int.Parse(r["HostTypeId"].ToString()) == 3 
                    && !string.Equals(r["AssetTypeName"]?.ToString(), azureVmAssetTypeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var ipAddress = new AzureController(new AzureRepository()).GetAzureVmPublicIpAddress((int)r["AssetID"]) ?? string.Empty;
                    r["IPAddress"] = ipAddress;
                }

                // Each date is shown in the user's date-time format with the invariant culture. A
                // null or unparseable value shows as "".
                string firstSeen = DateTime.TryParse(r["Firstseen"].ToString(), out DateTime firstSeenDateTime) ? firstSeenDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string lastSeen = DateTime.TryParse(r["Lastseen"].ToString(), out DateTime lastSeenDateTime) ? lastSeenDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string lastTried = DateTime.TryParse(r["Lasttried"].ToString(), out DateTime lastTriedDateTime) ? lastTriedDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string purchaseDate = DateTime.TryParse(r["PurchaseDate"].ToString(), out DateTime purchaseDateDateTime) ? purchaseDateDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string warrantyDate = DateTime.TryParse(r["WarrantyDate"].ToString(), out DateTime warrantyDateDateTime) ? warrantyDateDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string patchDate = DateTime.TryParse(r["LastPatched"].ToString(), out DateTime patchDateDateTime) ? patchDateDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string backupData = DateTime.TryParse(r["LastFullBackup"].ToString(), out DateTime backupDataDateTime) ? backupDataDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";
                string imageData = DateTime.TryParse(r["LastFullimage"].ToString(), out DateTime imageDataDateTime) ? imageDataDateTime.ToString(User.Current().DateTimeFormat, CultureInfo.InvariantCulture) : "";

                cells = new string[20];
                var style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                            NumberStyles.AllowThousands;
                // Custom columns are read in Customname order. Names are two-digit, like
                // "Custom05" at the mass edit, so that order runs Custom01 to Custom20 and row i
                // describes column Custom(i + 1). Fewer than 20 rows in tsysCustomNames makes
                // Rows[i] throw.
                for (int i = 0; i < 20; i++)
                {
                    if (types2.Rows[i]["Type"].ToString() == "2")
                    {
                        // Type "2" custom values are shown as a date in the user's date format,
                        // without the time.
                        cells[i] = DateTime.TryParse(r["Custom" + (i + 1)].ToString(), out DateTime dateTime) ? dateTime.ToString(User.Current().DateFormat) : "";
                    }
                    else if (types2.Rows[i]["Type"].ToString() == "7" || types2.Rows[i]["Type"].ToString() == "8")
                    {
                        // Type "7" and "8" values are kept only if they parse as numbers, with
                        // sign, decimal point and thousands separators allowed. "1,234.5" is kept,
                        // and "abc" becomes "".
                        cells[i] = double.TryParse(r["Custom" + (i + 1)].ToString(), style, CultureInfo.InvariantCulture, out double j) ? r["Custom" + (i + 1)].ToString() : "";
                    }
                    else
                    {
                        cells[i] = HttpUtility.HtmlEncode(r["Custom" + (i + 1)].ToString());
                    }
                }
                bool preventCleanup;
                // Unparseable or null values count as false, so the cell shows "no".
                bool.TryParse(r["PreventCleanup"].ToString(), out preventCleanup);
                try
                {

                    // The client reads this array by position, so any new cell must be added in
                    // the same place on both sides. A row whose array cannot be built is dropped
                    // by the empty catch.
                    query.ReturnObject.AddedRows.Add(new[]
                                        {
                                HttpUtility.HtmlEncode(r["AssetID"].ToString()),
                                HttpUtility.HtmlEncode(r["Icon"].ToString()),
                                HttpUtility.HtmlEncode(r["AssetName"].ToString()),
                                HttpUtility.HtmlEncode(r["AssetTypename"].ToString()),
                                HttpUtility.HtmlEncode(r["Domain"].ToString()),
                                HttpUtility.HtmlEncode(r["OS"].ToString()),
                                HttpUtility.HtmlEncode(r["Model"].ToString()),
                                HttpUtility.HtmlEncode(r["Manufacturer"].ToString()),
                                HttpUtility.HtmlEncode(r["IPAddress"].ToString()),
                                HttpUtility.HtmlEncode(r["IPLocation"].ToString()),
                                HttpUtility.HtmlEncode(r["Mac"].ToString()),
                                HttpUtility.HtmlEncode(r["OU"].ToString()),
                                HttpUtility.HtmlEncode(r["thestate"].ToString()),
                                firstSeen,
                                lastSeen,
                                lastTried,
                                HttpUtility.HtmlEncode(r["Description"].ToString()),
                                purchaseDate,
                                warrantyDate,
                                HttpUtility.HtmlEncode(r["FQDN"].ToString()),
                                HttpUtility.HtmlEncode(r["DNSName"].ToString()),
                                patchDate,
                                backupData,
                                imageData,
                                HttpUtility.HtmlEncode(r["Location"].ToString()),
                                HttpUtility.HtmlEncode(r["Building"].ToString()),
                                HttpUtility.HtmlEncode(r["Department"].ToString()),
                                HttpUtility.HtmlEncode(r["Branchoffice"].ToString()),
                                HttpUtility.HtmlEncode(r["Barcode"].ToString()),
                                HttpUtility.HtmlEncode(r["Contact"].ToString()),
                                HttpUtility.HtmlEncode(r["Serialnumber"].ToString()),
                                HttpUtility.HtmlEncode(r["Scanserver"].ToString()),
                                cells[0],
                                cells[1],
                                cells[2],
                                cells[3],
                                cells[4],
                                cells[5],
                                cells[6],
                                cells[7],
                                cells[8],
                                cells[9],
                                cells[10],
                                cells[11],
                                cells[12],
                                cells[13],
                                cells[14],
                                cells[15],
                                cells[16],
                                cells[17],
                                cells[18],
                                cells[19],
                                HttpUtility.HtmlEncode(r["LocationLock"].ToString()),
                                HttpUtility.HtmlEncode(r["ManufacturerLock"].ToString()),
                                HttpUtility.HtmlEncode(r["ContactLock"].ToString()),
                                HttpUtility.HtmlEncode(r["SerialnumberLock"].ToString()),
                                HttpUtility.HtmlEncode(r["ModelLock"].ToString()),
                                HttpUtility.HtmlEncode(r["assettype"].ToString()),
                                HttpUtility.HtmlEncode(r["PurchaseDateLock"].ToString()),
                                HttpUtility.HtmlEncode(r["WarrantyDateLock"].ToString()),
                                HttpUtility.HtmlEncode(r["State"].ToString()),
                                HttpUtility.HtmlEncode(r["OSRelease"].ToString()),
                                HttpUtility.HtmlEncode(r["Icon2"].ToString()),
                                HttpUtility.HtmlEncode(r["SystemVersion"].ToString()),
                                HttpUtility.HtmlEncode(r["Icon3"].ToString()),
                                preventCleanup ? "yes" : "no",
                                HttpUtility.HtmlEncode(r["Scanserver"].ToString()), HttpUtility.HtmlEncode(r["OrderNumber"].ToString()), HttpUtility.HtmlEncode(r["Username"].ToString()), HttpUtility.HtmlEncode(r["Userdomain"].ToString()), HttpUtility.HtmlEncode(r["lastuser"].ToString())
                    });
                }
                catch
                {
                }
            }
            p.Response.Write(query.ReturnObject.GetJson());
        }

        /// <summary>
        /// Fully resolves the target path and compares its directory with the base folder, ignoring
        /// case and trailing separators. For a folder "C:\s\DOCS\", "C:\s\DOCS\g_a.pdf" passes,
        /// while "C:\s\DOCS\g_sub\a.pdf" fails because its directory is "g_sub".
        /// </summary>
        private static bool IsFileInFolder(string path, string folder)
        {
            string fileFolder = Path.GetDirectoryName(Path.GetFullPath(path)) ?? "";
            string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fileFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes every asset keyed in the JSON object and returns the count reported by
        /// DeleteAssetsWithSubData. A null or empty object returns 0 without calling the
        /// controller, and a non-numeric key throws FormatException.
        /// </summary>
        private static int Removes(string jsAssetIds)
        {
            User.Current().CheckRoleRedirect(Permission.EditData);

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            Dictionary<string, string> assets = jsSerializer.Deserialize<Dictionary<string, string>>(jsAssetIds);

            int vmsDeleted = 0;
            if (assets != null && assets.Count > 0)
            {
                vmsDeleted = AssetController.DeleteAssetsWithSubData(assets.AsEnumerable().Select(x => int.Parse(x.Key)).ToList(), true);
            }

            return vmsDeleted;
        }

        /// <summary>
        /// Queues a type 2 scan-queue entry for each asset whose value names a server. Selections
        /// of more than one asset are first reduced to one asset per Intune container, and a Citrix
        /// pool ID is swapped for its master host. Keys that are not integers, and failed inserts,
        /// are skipped.
        /// </summary>
        private static void Rescans(string p)
        {
            User.Current().CheckRoleRedirect(Permission.Rescan);
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            Dictionary<string, string> assets = jsSerializer.Deserialize<Dictionary<string, string>>(p);
            if (assets.Count > 1)
            {
                assets = RescanIntuneContainersOnlyOnce(assets);
            }
            
            foreach (KeyValuePair<string, string> asset in assets)
            {
                if (Int32.TryParse(asset.Key, out int assetId)) //Check if AssetId is a integer
                {
                    var poolForAsset = CitrixPoolController.GetPoolByAssetId(assetId); //return pool if this assetId represents a pool 
                    if (poolForAsset != null) //if pool found
                    {
                        var masterId = CitrixPoolController.GetMasterHostAssetIdByAssetId(poolForAsset.AssetId); //find master for rescan  
                        // When a pool has no master host, 0 is queued in its place.
                        assetId = masterId ?? 0;
                    }

                    // An empty server name means the asset is not queued.
                    if (asset.Value != "")
                    {
                        try
                        {
                            DB.ExecuteNonQuery("INSERT INTO tsysscanqueue (Scantarget, Type, Servername) VALUES(@AssetId, 2, @server )",
                            DB.NewDBParameter("@AssetId", assetId),
                            DB.NewDBParameter("@server", asset.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Intune or MsGraph API rescan works on tenant level, so for each container we can only rescan one asset.
        /// We dont have to rescan all containers for rescanning a asset.
        /// So here we remove containerId duplicates and return unique assets to rescan.
        /// </summary>
        private static Dictionary<string, string> RescanIntuneContainersOnlyOnce(Dictionary<string, string> assetsToRescan)
        { 
            // Keys that are not numeric become -1 and, like 0, are dropped by the filter.
            var assetIds = new List<int>(assetsToRescan.Select(x=>
            {
                return Int32.TryParse(x.Key, out var assetId) ? assetId : -1;
            }).Where(x=>x>0));

            var containerAssetIds = new IntuneConfigController().GetContainerIdsFromAssetIds(assetIds);

            var containerIds = new List<int>();
            // The first asset seen in each container is kept and later ones are removed from the
            // passed dictionary itself. If assets 10 and 12 share container 5, whichever of them
            // comes second in containerAssetIds is removed.
            foreach (var item in containerAssetIds)
            {
                if (containerIds.Contains(item.Value))
                {
                    assetsToRescan.Remove(item.Key.ToString());
                }
                else
                {
                    containerIds.Add(item.Value);
                }
            }

            return assetsToRescan;
        }

        /// <summary>
        /// Queues a type 5 scan-queue entry for each asset with a server name. The key is parsed to
        /// int before being joined into the statement, so a non-numeric key throws, and the empty
        /// catch skips that asset.
        /// </summary>
        private static void Wol(string p)
        {
            User.Current().CheckRoleRedirect(Permission.WakeOnLan);
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            Dictionary<string, string> assets = jsSerializer.Deserialize<Dictionary<string, string>>(p);
            foreach (KeyValuePair<string, string> asset in assets)
            {
                if (asset.Value != "")
                {
                    try
                    {
                        DB.ExecuteNonQuery("INSERT INTO tsysscanqueue (Scantarget, Type, Servername) VALUES("
                            + int.Parse(asset.Key) + ",5, @server )",
                            DB.NewDBParameter("@server", asset.Value));
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Turns a typed date filter into a LIKE pattern in month/day/year order, with leading
        /// zeros removed from day and month. Text with no '/' or '-' becomes "%text%". Any
        /// exception, such as an empty part reaching Substring(0, 1), returns the match-all "%%".
        /// </summary>
        internal static string ConvertDateString(string date, HttpContext c)
        {
            string s = "%%";
            try
            {
                WebUser wu = (WebUser)c.Session["Webuser"];
                if (date.IndexOf('/') == -1 && date.IndexOf('-') == -1)
                {
                    s = "%" + date + "%";
                }
                else if (wu.DateFormat == "MM'/'dd'/'yyyy")
                {
                    // Three parts: for "mm/dd/yyyy" the first '/' is at index 2 and the next lies
                    // 2 further, so the year starts at 2 + 2 + 2 = 6. The result is "%m/d/yyyy%".
                    if (date.Split(new[] { '/' }).Length > 2)
                    {
                        string mm = date.Substring(0, date.IndexOf('/'));
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        string dd = date.Substring(date.IndexOf('/') + 1, date.Substring(date.IndexOf('/') + 1).IndexOf('/'));
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        string yyyy = date.Substring(date.Substring(date.IndexOf('/') + 1).IndexOf('/') + 2 + date.IndexOf('/'));
                        s = "%" + mm + "/" + dd + "/" + yyyy + "%";
                    }
                    else
                    {
                        // Two parts are read as month/day, giving "%m/d%".
                        string mm = date.Substring(0, date.IndexOf('/'));
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        string dd = date.Substring(date.IndexOf('/') + 1);
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        s = "%" + mm + "/" + dd + "%";
                    }
                }
                else if (wu.DateFormat == "dd'/'MM'/'yyyy")
                {
                    // Three parts in day/month order are swapped, so "dd/mm/yyyy" becomes
                    // "%m/d/yyyy%".
                    if (date.Split(new[] { '/' }).Length > 2)
                    {
                        string dd = date.Substring(0, date.IndexOf('/'));
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        string mm = date.Substring(date.IndexOf('/') + 1, date.Substring(date.IndexOf('/') + 1).IndexOf('/'));
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        string yyyy = date.Substring(date.Substring(date.IndexOf('/') + 1).IndexOf('/') + 2 + date.IndexOf('/'));
                        s = "%" + mm + "/" + dd + "/" + yyyy + "%";
                    }
                    else
                    {
                        string dd = date.Substring(0, date.IndexOf('/'));
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        string mm = date.Substring(date.IndexOf('/') + 1);
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        // A second part longer than two characters is taken as a year. The first
                        // part then becomes the leading value with a wildcard middle: "dd/yyyy"
                        // becomes "%d/%/yyyy%".
                        if (mm.Length > 2)
                        {
                            s = "%" + dd + "/%/" + mm + "%";
                        }
                        else
                            s = "%" + mm + "/" + dd + "%";
                    }
                }
                else if (wu.DateFormat == "yyyy'-'MM'-'dd")
                {
                    // Three dash-separated parts are reordered, so "yyyy-mm-dd" becomes
                    // "%m/d/yyyy%".
                    if (date.Split(new[] { '-' }).Length > 2)
                    {
                        string yyyy = date.Substring(0, date.IndexOf('-'));
                        string mm = date.Substring(date.IndexOf('-') + 1, date.Substring(date.IndexOf('-') + 1).IndexOf('-'));
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        string dd = date.Substring(date.Substring(date.IndexOf('-') + 1).IndexOf('-') + 2 + date.IndexOf('-'));
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        s = "%" + mm + "/" + dd + "/" + yyyy + "%";
                    }
                    else
                    {
                        string dd = date.Substring(0, date.IndexOf('-'));
                        if (dd.Substring(0, 1) == "0") dd = dd.Substring(1);
                        string mm = date.Substring(date.IndexOf('-') + 1);
                        if (mm.Substring(0, 1) == "0") mm = mm.Substring(1);
                        // A first part longer than two characters is a year, so "yyyy-mm" becomes
                        // "%m/%/yyyy%". Otherwise the two parts are kept in order with a slash,
                        // and "m-d" becomes "%m/d%".
                        if (dd.Length > 2)
                        {
                            s = "%" + mm + "/%/" + dd + "%";
                        }
                        else
                            s = "%" + dd + "/" + mm + "%";
                    }
                }
            }
            catch { }
            return s;
        }

        /// <summary>
        /// Keeps an application-wide counter per asset ID. The dictionary is created on first use,
        /// a new ID starts at 1, and each call after that adds 1.
        /// </summary>
        internal static void UpdateThumbnailVersion(int assetID)
        {
            HttpContext app = HttpContext.Current;

            if (app.Application["AssetThumbnailVersions"] == null)
            {
                app.Application["AssetThumbnailVersions"] = new Dictionary<int, int>();
            }

            if (((Dictionary<int, int>)app.Application["AssetThumbnailVersions"]).ContainsKey(assetID))
            {
                ((Dictionary<int, int>)app.Application["AssetThumbnailVersions"])[assetID] = ((Dictionary<int, int>)app.Application["AssetThumbnailVersions"])[assetID] + 1;
            }
            else
            {
                ((Dictionary<int, int>)app.Application["AssetThumbnailVersions"]).Add(assetID, 1);
            }
        }

        internal static AssetsQuery BuildAssetsQuery(bool export = false)
        {
            List<string> selectClause, whereClause;
            HttpContext c = HttpContext.Current;
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            string yearExtraction = "";
            string dateFormat = User.Current().DateFormat;
            // These are SQL Server CONVERT styles: 101 is mm/dd/yyyy, 120 is yyyy-mm-dd with time,
            // and 103, the default, is dd/mm/yyyy. The date filters below add style 108, the time,
            // after a space.
            switch (dateFormat)
            {
                case "MM'/'dd'/'yyyy":
                    yearExtraction = "101";
                    break;
                case "yyyy'-'MM'-'dd":
                    yearExtraction = "120";
                    break;
                default:
                    yearExtraction = "103";
                    break;
            }
            selectClause = new List<string>();
            whereClause = new List<string>();
            var returnObject = new JsReturnObject();
            // Holds the lower-case export column names. A custom display name that clashes gets a
            // number appended: a custom "Model" becomes "Model1" and a second one "Model2", while
            // a new name such as "Room" is added at 0.
            Dictionary<string, int> columns = new Dictionary<string, int>() { { "ipnumeric", 0 }, { "name", 0 }, { "type", 0 }, { "domain", 0 }, { "last user", 0 }, { "os", 0 }, { "model", 0 }, { "manufacturer", 0 }, { "ip address", 0 }, { "ip location", 0 }, { "mac address", 0 }, { "ou", 0 }, { "state", 0 }, { "firstseen", 0 }, { "lastseen", 0 }, { "lasttried", 0 }, { "description", 0 }, { "purchase date", 0 }, { "warranty date", 0 }, { "fqdn", 0 }, { "dns name", 0 }, { "last patched", 0 }, { "last full backup", 0 }, { "last full image", 0 }, { "location", 0 }, { "building", 0 }, { "department", 0 }, { "branchoffice", 0 }, { "barcode", 0 }, { "contact", 0 }, { "serialnumber", 0 }, { "preventcleanup", 0 }, { "scanserver", 0 } };
            var order = c.Request["orderby"];
            string orderDir = c.Request["order"];
            var top = int.Parse(c.Request["top"]);
            DataTable customNames = DB.ExecuteDataset("SELECT Customname, Type, Displayname FROM tsysCustomNames ORDER BY Customname ASC");
            List<string> customNamesSelect = new List<string>();
            // Converts the 1-based page into a row offset. Page 3 with top 50 gives 100.
            var page = (int.Parse(c.Request["page"]) * top) - top;
            string[] search = new string[31];
            int index;
            // @s1 to @s31 come from the request keys s1 to s31, each passed through SearchReplace
            // and wrapped in '%'.
            for (index = 1; index < 32; index++)
            {
                parameters.Add(DB.NewDBParameter("@s" + index, "%" + General.SearchReplace(c.Request["s" + index]) + "%"));
            }

            try
            {
                // Custom columns Custom1 to Custom20 are filtered through @s32 to @s51, taken from
                // the request keys s32 to s51. Row index of the Customname-ordered table maps to
                // Custom(index + 1).
                for (index = 0; index < 20; index++)
                {
                    string custom = "tblAssetCustom.Custom" + (index + 1);
                    if (customNames.Rows[index]["Displayname"].ToString() != "")
                    {
                        string name = customNames.Rows[index]["Customname"].ToString();
                        // Only exports rename custom columns to their display names, so the grid
                        // keeps the fixed Custom1 to Custom20 names that Getallassets reads.
                        if (export && !string.IsNullOrEmpty(customNames.Rows[index]["Displayname"].ToString()))
                        {
                            //handle duplicates
                            if (columns.ContainsKey(customNames.Rows[index]["Displayname"].ToString().ToLowerInvariant()))
                            {
                                name = customNames.Rows[index]["Displayname"].ToString() + (++columns[customNames.Rows[index]["Displayname"].ToString().ToLowerInvariant()]);
                            }
                            else
                            {
                                name = customNames.Rows[index]["Displayname"].ToString();
                                columns.Add(customNames.Rows[index]["Displayname"].ToString().ToLowerInvariant(), 0);
                            }
                            custom = custom + " AS [" + name + "]";
                        }
                    }
                    customNamesSelect.Add(custom);
                    whereClause.Add("COALESCE(Custom" + (index + 1) + ",'') LIKE @s" + (32 + index));
                    if (customNames.Rows[index]["Type"].ToString() == "2")
                    {
                        // Date-type custom filters go through ConvertDateString, and an empty
                        // filter becomes "%%".
                        parameters.Add(DB.NewDBParameter("@s" + (32 + index), c.Request["s" + (32 + index)] == "" ? "%%" : AssetActions.ConvertDateString(c.Request["s" + (32 + index)], c)));
                    }
                    else
                    {
                        parameters.Add(DB.NewDBParameter("@s" + (32 + index), "%" + General.SearchReplace(c.Request["s" + (32 + index)]) + "%"));
                    }
                }

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
            // "-1" means no filter on PreventCleanup. Any other value has its first
            // space-separated token parsed as an int, so "1 x" filters on 1.
            if (c.Request["s52"] != "-1")
            {
                whereClause.Add("tblAssetCustom.PreventCleanup = @cleanup");
                parameters.Add(DB.NewDBParameter("@cleanup", int.Parse(c.Request["s52"].Split(new[] { ' ' })[0])));
            }
            // The scan server filter comes from request key s53 but binds to @s52. Order keys "52"
            // and "53" below stand for PreventCleanup and Scanserver.
            parameters.Add(DB.NewDBParameter("@s52", "%" + General.SearchReplace(c.Request["s53"]) + "%"));

            // Shows the AD display name when one is known, and otherwise "Userdomain\Username"
            // from the asset row.
            string lastUser = "CASE WHEN tblADusers.Userdomain IS NULL OR tblADusers.Displayname IS NULL OR tblADusers.Displayname = '' THEN tblAssets.Userdomain + '\\' + tblAssets.Username ELSE tblADusers.Displayname END";

            if (export)
            {
                // Export columns use readable aliases and no icons or lock flags, and the custom
                // columns go between the built-in fields and the last two.
                selectClause.AddRange(new List<string>() {
                "tblAssets.IPNumeric",
                "tblAssets.AssetName AS Name",
                "tsysAssetTypes.AssetTypename AS Type",
                "tblAssets.Domain",
                lastUser + " AS lastuser",
                @"CASE WHEN (tblAssets.Assettype = - 1 AND tblAssets.OScode IS NULL) OR (tblAssets.Assettype = 11 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') 
                        AND (tblLinuxSystem.OSRelease IS NULL OR tblLinuxSystem.OSRelease = '')) OR (tblAssets.Assettype = 13 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') 
                        AND (tblMacOSInfo.SystemVersion IS NULL OR tblMacOSInfo.SystemVersion = '')) THEN 'Not scanned' ELSE (CASE WHEN tblAssets.Assettype = 11 THEN tblLinuxSystem.OSRelease
                        ELSE (CASE WHEN tblAssets.Assettype = 13 THEN tblMacOSInfo.SystemVersion ELSE OSName END) END) END AS OS",
                "tblAssetCustom.Model",
                "tblAssetCustom.Manufacturer",
                "tblAssets.IPAddress AS [IP Address]",
                "tsysIPLocations.IPLocation AS [IP Location]",
                "tblAssets.Mac AS [MAC Address]",
                "tblADComputers.OU",
                "tblState.Statename AS [State]",
                "tblAssets.Firstseen",
                "tblAssets.Lastseen",
                "tblAssets.Lasttried AS [LastTried]",
                "tblAssets.Description",
                "tblAssetCustom.PurchaseDate AS [Purchase Date]",
                "tblAssetCustom.WarrantyDate AS [Warranty Date]",
                "tblAssets.FQDN",
                "tblAssetCustom.DNSName AS [DNS Name]",
                "tblAssetCustom.LastPatched AS [Last Patched]",
                "tblAssetCustom.LastFullBackup AS [Last Full Backup]",
                "tblAssetCustom.LastFullimage AS [Last Full Image]",
                "tblAssetCustom.Location",
                "tblAssetCustom.Building",
                "tblAssetCustom.Department",
                "tblAssetCustom.Branchoffice",
                "tblAssetCustom.Barcode",
                "tblAssetCustom.Contact",
                "tblAssetCustom.Serialnumber",
                "tblAssetCustom.OrderNumber AS [Order Number]"
            });
                selectClause.AddRange(customNamesSelect);
                selectClause.AddRange(new List<string>() {
                "tblAssetCustom.PreventCleanup AS [Not Affected by Cleanup Options]",
                "tblAssets.Scanserver"});
            }
            else
            {
                // Grid columns must keep the names Getallassets reads, such as Icon, thestate,
                // Icon2, Icon3 and HostTypeId.
                selectClause.AddRange(new List<string>() {
                @"CASE WHEN tblassets.Assettype = - 1 AND tblAssets.OScode IS NULL THEN 'notscanned.png' ELSE AssetTypeIcon16 END AS Icon",
                "tblAssets.AssetID",
                "tblAssets.AssetName",
                "tblassets.Assettype",
                "tsysAssetTypes.AssetTypename",
                "tblAssets.Domain",
                "tblAssets.Lasttried",
                "tblAssets.FQDN",
                "tblAssets.Description",
                "tblAssetCustom.OrderNumber",
                @"CASE WHEN (tblAssets.Assettype = - 1 AND tblAssets.OScode IS NULL) OR (tblAssets.Assettype = 11 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') 
                        AND (tblLinuxSystem.OSRelease IS NULL OR tblLinuxSystem.OSRelease = '')) OR (tblAssets.Assettype = 13 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') 
                        AND (tblMacOSInfo.SystemVersion IS NULL OR tblMacOSInfo.SystemVersion = '')) THEN 'Not scanned' ELSE (CASE WHEN tblAssets.Assettype = 11 THEN tblLinuxSystem.OSRelease 
                        ELSE (CASE WHEN tblAssets.Assettype = 13 THEN tblMacOSInfo.SystemVersion ELSE OSName END) END) END AS OS",
                "tblAssetCustom.Model",
                "tblAssetCustom.ModelLock",
                "tblAssetCustom.Manufacturer",
                "tblAssetCustom.ManufacturerLock",
                "tblAssetCustom.PurchaseDate",
                "tblAssetCustom.WarrantyDate",
                "tblAssets.Mac"
            });
                selectClause.AddRange(customNamesSelect);
                selectClause.AddRange(new List<string>() {
                "tblState.Statename AS thestate",
                "tblState.State",
                "tblAssets.IPAddress",
                "tblAssets.IPNumeric",
                "tblAssets.Scanserver",
                "tsysIPLocations.IPLocation",
                "tblAssetCustom.LastPatched",
                "tblAssetCustom.LastFullBackup",
                "tblAssetCustom.LastFullimage",
                "tblAssetCustom.Building",
                "tblAssetCustom.Department",
                "tblAssetCustom.Branchoffice",
                "tblAssetCustom.Barcode",
                "tblAssetCustom.Contact",
                "tblAssetCustom.ContactLock",
                "tblAssetCustom.Location",
                "tblAssetCustom.DNSName",
                "tblAssetCustom.LocationLock",
                "tblAssetCustom.WarrantyDateLock",
                "tblAssetCustom.PurchaseDateLock",
                "tblAssetCustom.Serialnumber",
                "tblAssetCustom.SerialnumberLock",
                "tblADComputers.OU",
                "tblAssets.Firstseen",
                "tblAssets.Lastseen",
                "tblLinuxSystem.OSRelease",
                @"CASE WHEN tblassets.Assettype = 11 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') AND 
                        (tblLinuxSystem.OSRelease IS NULL OR tblLinuxSystem.OSRelease = '') THEN 'notscanned.png' ELSE AssetTypeIcon16 END AS Icon2",
                "tblMacOSInfo.SystemVersion",
                @"CASE WHEN tblassets.Assettype = 13 AND (tblAssetCustom.SnmpOID IS NULL OR tblAssetCustom.SnmpOID = '') AND (tblMacOSInfo.SystemVersion IS NULL OR 
                        tblMacOSInfo.SystemVersion = '') THEN 'notscanned.png' ELSE AssetTypeIcon16 END AS Icon3",
                "tblAssetCustom.PreventCleanup",
                "tblAssets.Scanserver",
                "tblAssets.Userdomain",
                "tblAssets.Username",
                lastUser + " AS lastuser",
                "tblAssets.HostTypeId"
            });
            }
            // The custom-column filters built above are saved, then the built-in filters are added
            // first and the custom ones appended after them.
            var where_clause = whereClause;
            whereClause = new List<string>();
            whereClause.Add("COALESCE(AssetName,'') LIKE @s1");
            whereClause.Add("COALESCE(AssetTypename,'') LIKE @s2");
            whereClause.Add("COALESCE(Domain,'') LIKE @s3");
            whereClause.Add("(" + (search[30] == "%%" ? "tblADusers.Displayname IS NULL OR " : "") + "COALESCE(" + lastUser + ",'') LIKE @s4)");
            whereClause.Add(@"COALESCE(CASE WHEN (tblAssets.Assettype = - 1 AND tblAssets.OScode IS NULL) OR (tblAssets.Assettype = 11 AND 
                    (tblLinuxSystem.OSRelease IS NULL OR tblLinuxSystem.OSRelease = '')) OR (tblAssets.Assettype = 13 AND 
                    (tblMacOSInfo.SystemVersion IS NULL OR tblMacOSInfo.SystemVersion = '')) THEN 'Not scanned'
				    ELSE (CASE WHEN tblAssets.Assettype = 11 THEN tblLinuxSystem.OSRelease ELSE (CASE WHEN tblAssets.Assettype = 13 
                    THEN tblMacOSInfo.SystemVersion ELSE OSName END) END) END,'') LIKE @s5");
            whereClause.Add("COALESCE(Model,'') LIKE @s6");
            whereClause.Add("COALESCE(tblAssetCustom.Manufacturer,'') LIKE @s7");
            whereClause.Add("COALESCE(IPAddress,'') LIKE @s8");
            whereClause.Add("COALESCE(IPLocation,'') LIKE @s9");
            whereClause.Add("COALESCE(Mac,'') LIKE @s10");
            whereClause.Add("COALESCE(tblADComputers.OU,'') LIKE @s11");
            whereClause.Add("COALESCE(Statename,'') LIKE @s12");
            // Date filters compare against the date in the user's style plus a space plus the
            // time, so a partial value typed by the user matches anywhere in that text.
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),Firstseen," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),Firstseen,108),'') LIKE @s13");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),Lastseen," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),Lastseen,108),'') LIKE @s14");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),Lasttried," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),Lasttried,108),'') LIKE @s15");
            whereClause.Add("COALESCE(tblAssets.Description,'') LIKE @s16");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),PurchaseDate," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),PurchaseDate,108),'') LIKE @s17");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),WarrantyDate," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),WarrantyDate,108),'') LIKE @s18");
            whereClause.Add("COALESCE(FQDN,'') LIKE @s19");
            whereClause.Add("COALESCE(DNSName,'') LIKE @s20");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),LastPatched," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),LastPatched,108),'') LIKE @s21");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),LastFullBackup," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),LastFullBackup,108),'') LIKE @s22");
            whereClause.Add("COALESCE(CONVERT(nvarchar(24),LastFullimage," + yearExtraction + ") + ' ' + CONVERT(nvarchar(24),LastFullimage,108),'') LIKE @s23");
            whereClause.Add("COALESCE(tblAssetCustom.Location,'') LIKE @s24");
            whereClause.Add("COALESCE(Building,'') LIKE @s25");
            whereClause.Add("COALESCE(tblAssetCustom.Department,'') LIKE @s26");
            whereClause.Add("COALESCE(Branchoffice,'') LIKE @s27");
            whereClause.Add("COALESCE(Barcode,'') LIKE @s28");
            whereClause.Add("COALESCE(Contact ,'') LIKE @s29");
            whereClause.Add("COALESCE(Serialnumber,'') LIKE @s30");
            whereClause.Add("COALESCE(OrderNumber,'') LIKE @s31");
            whereClause.Add("COALESCE(Scanserver,'') LIKE @s52");
            whereClause.AddRange(where_clause);

            //sorting
            Dictionary<string, string> orderClauses = new Dictionary<string, string>() { { "1", "AssetName" }, { "2", "AssetTypename" }, { "3", "Domain" }, { "4", lastUser }, { "5", "OS" }, { "6", "Model" }, { "7", "Manufacturer" }, { "8", "IPNumeric" }, { "9", "IPLocation" }, { "10", "Mac" }, { "11", "OU" }, { "12", "Statename" }, { "13", "Firstseen" }, { "14", "Lastseen" }, { "15", "Lasttried" }, { "16", "Description" }, { "17", "PurchaseDate" }, { "18", "WarrantyDate" }, { "19", "FQDN" }, { "20", "DNSName" }, { "21", "LastPatched" }, { "22", "LastFullBackup" }, { "23", "LastFullimage" }, { "24", "Location" }, { "25", "Building" }, { "26", "Department" }, { "27", "Branchoffice" }, { "28", "Barcode" }, { "29", "Contact" }, { "30", "Serialnumber" }, { "31", "OrderNumber" }, { "52", "tblAssetCustom.PreventCleanup" }, { "53", "tblAssets.Scanserver" } };

            // An orderby key missing from the dictionary is read as a custom column number: "32"
            // sorts by Custom1 and "51" by Custom20. Every sort except "1" adds AssetName as a
            // tiebreak. The INNER JOINs drop assets with no IP location, custom row or state,
            // while the LEFT JOINs keep assets with no AD, Linux, macOS or user data.
            return new AssetsQuery
            {
                SelectClause = " " + string.Join(", ", selectClause),
                WhereClause = " WHERE " + string.Join(" AND ", whereClause),
                Parameters = parameters,
                ReturnObject = returnObject,
                Order = " ORDER BY " + (orderClauses.ContainsKey(order) ? orderClauses[order] : ("Custom" + (int.Parse(order) - 31))) + (orderDir == "desc" ? " DESC" : " ASC") + (order != "1" ? ", tblAssets.AssetName " + (orderDir == "desc" ? " DESC" : " ASC") : ""),
                Top = top,
                Start = page,
                Joins = @" INNER JOIN tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType 
                        LEFT OUTER JOIN tsysOS ON tblAssets.OScode = tsysOS.OScode 
                        INNER JOIN tsysIPLocations ON tblAssets.locationid = tsysIPLocations.locationid 
                        INNER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID INNER JOIN tblState ON tblAssetCustom.State = tblState.State 
                        LEFT OUTER JOIN tblADComputers ON tblADComputers.AssetID = tblAssets.AssetID 
                        LEFT OUTER JOIN tblLinuxSystem ON tblLinuxSystem.AssetID = tblAssets.AssetID 
                        LEFT OUTER JOIN tblMacOSInfo ON tblMacOSInfo.AssetID = tblAssets.AssetID 
                        LEFT OUTER JOIN tblADusers ON tblAssets.Userdomain = tblADusers.Userdomain AND tblAssets.Username = tblADusers.Username"
            };
        }

        #endregion
    }
}
