/*
 * Handles the configuration requests from the webserver security and login page layout settings,
 * choosing a branch from the "action" request value. Load checks the EditConfiguration permission
 * first, then runs the first branch that matches. Each branch reads or updates rows in
 * tsysWebRoles, TsysConfig or TsysCustomLayout and records an audit entry through
 * LoggingController. Most branches then write a JsReturnObject to the response as JSON and return.
 * Every branch except toggleHttps catches exceptions into Error and Emsg. The tsysWebroles,
 * customlogin and setbanner branches also write any exception that is not exactly a
 * CustomException to the error log. setbanner also updates the application-wide "banner" entry
 * that other requests can read.
 */
namespace GARTATRO.CF
{
	using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using GARTATRO.WS;
    using GARTATRO.WS.Exclude;
    using GARTATRO.CF;
    using GARTATRO.Enums;
    using Newtonsoft.Json.Linq;
    using GARTATRO.Controllers;
    using GARTATRO.Exceptions;

    public static class WebUserActions
    {
        /// <summary>
        /// The sender and e arguments are not read. Every input comes from HttpContext.Current. At
        /// most one action branch runs per call, because each branch that writes a reply returns
        /// straight after writing it.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            
            // The page is taken from the current handler so that branches can write to its
            // Response and test IsPostBack.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // The permission check is called before any action is dispatched, so it applies to
            // every branch below.
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);


            // Stores the member list of the web role with the given AuthID. The list arrives as a
            // comma-separated string, and each entry is normalised before the list is joined
            // again.
            if (context.Request["action"] == "tsysWebroles")
            {
                JsReturnObject jsret = new JsReturnObject();
                try
                {
                    // A missing or non-numeric AuthID makes int.Parse throw. The catch below then
                    // reports the error and echoes back originalvalue.
                    int authid = int.Parse(context.Request["AuthID"]);
                    string value = context.Request["value"];
                    string[] cwinggroups;
                    string authmembers = "";
                    // Entries are trimmed, and entries that are blank after trimming are dropped.
                    // For example, "Admins, DOMAIN\Ops, ," yields the entries "Admins" and
                    // "DOMAIN\Ops".
                    foreach (string item in value.Split(','))
                    {
                        string itemtrimmed = item.Trim();
                        if (itemtrimmed != "")
                        {
                            if (!(item.Contains("\\")))
                            {
                                // A bare name is matched against the current user's Windows groups
                                // by the whole name after the backslash, ignoring case, and the
                                // first hit wins. For example "Admins" could resolve to
                                // "DOMAIN\Admins", but not to a longer group name that ends the same way.
                                cwinggroups = (from i in User.Current().WindowsGroups.Cast<string>()
                                               where i.Equals(itemtrimmed, StringComparison.InvariantCultureIgnoreCase) || i.EndsWith("\\" + itemtrimmed, StringComparison.InvariantCultureIgnoreCase) select i).ToArray();

                                // When no Windows group of the current user matches, the bare name
                                // is kept as it was typed (trimmed).
                                if (cwinggroups.Length > 0)
                                {
                                    authmembers += cwinggroups[0] + ",";
                                }
                                else
                                {
                                    authmembers += itemtrimmed + ",";
                                }
                            }
                            else
                            {
                                // An entry that already contains a backslash is stored as given,
                                // without any lookup.
                                authmembers += itemtrimmed + ",";
                            }
                        }
                    }
                    // This removes the trailing comma. An input with no usable entries stays ""
                    // and is stored as an empty string. For example, "Admins, DOMAIN\Ops" could
                    // become "DOMAIN\Admins,DOMAIN\Ops".
                    if (authmembers.Length != 0)
                    {
                        authmembers = authmembers.Remove(authmembers.Length - 1, 1);
                    }

                    DB.ExecuteNonQuery("UPDATE tsysWebRoles SET AuthMembers=@AuthMembers WHERE AuthID=@AuthID", new[]
                                                                          	{
                                                                          		DB.NewDBParameter("@AuthID", authid),
                                                                          		DB.NewDBParameter("@AuthMembers", authmembers), 
                                                                          	});
                    // The normalised string is sent back as the single cell of one row, so the
                    // client receives the value that was actually stored.
                    jsret.AddedRows.Add(new[] { authmembers });
                }
                catch (Exception ex)
                {

                    // The test compares exact types, so a subclass of CustomException is still
                    // written to the error log.
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex);
                    }

                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                    // On failure the client's own originalvalue is returned in place of the stored
                    // list.
                    jsret.AddedRows.Add(new[] { context.Request["originalvalue"] });
                }
                page.Response.Write(jsret.GetJson());
                return;
            }

            // Sets TsysConfig.adminlogin from the adm flag. Turning it off (adm = 0) is refused in
            // two cases, and a warning is given in a third.
            if (context.Request["action"] == "customlogin")
            {
                JsReturnObject jsret = new JsReturnObject();
                try
                {
                    int adminlogin = int.Parse(context.Request["adm"]);

                    // Turning the flag off is refused while the current user is "Unauthenticated"
                    // in domain "..". The CustomException message "ex1" reaches Emsg without being
                    // written to the error log.
                    if (adminlogin == 0 && User.Current().UserName == "Unauthenticated" && User.Current().UserDomain == "..") {
                        throw new GARTATRO.Exceptions.CustomException("ex1");
                    }

                    // This counts users that have a non-empty name and domain, a positive userid,
                    // are not the "Unauthenticated"/".." account, and whose role holds both
                    // permission 1 and permission 5. The inner check runs only when that count is
                    // zero.
                    if (adminlogin == 0 && DB.ExecuteDataset("SELECT userid FROM htblusers WHERE (userdomain <> '..' OR username <> 'Unauthenticated') AND username IS NOT NULL AND userdomain IS NOT NULL AND username <> '' AND userdomain <> '' AND userid > 0 AND RoleID IN (SELECT RoleID from tsysRoles where RoleID IN (SELECT RoleID FROM tsysRolePermissions WHERE PermissionID = 1) AND RoleID IN (SELECT RoleID FROM tsysRolePermissions WHERE PermissionID = 5))").Rows.Count == 0)
                    {
                        // If no cached web role has any members either, the change is refused with
                        // "ex3". Otherwise the update goes ahead, but Emsg carries "ex2" while
                        // Error stays false.
                        if (!WebroleController.GetCachedWebRoles().Any(x => x.Value.Members.Count > 0))
                        {
                            throw new GARTATRO.Exceptions.CustomException("ex3");
                        }
                        jsret.Emsg = "ex2";
                    }

                    // Any non-zero adm value counts as true in the audit entry.
                    bool adminchecked = Convert.ToBoolean(adminlogin);

                    // The old value is read before the update so the audit entry can record the
                    // value before and after.
                    bool loginChecker = (bool)DB.ExecuteScalar("Select adminlogin from TsysConfig");
                    DB.ExecuteNonQuery("UPDATE TsysConfig SET adminlogin = @adminlogin",
                                       DB.NewDBParameter("@adminlogin", adminlogin));

                    LoggingController.InsertLogItem(1, "Altered 'Allow built-in admin' checkbox. (Webserver security)", loginChecker, adminchecked, User.Current(), "checkbox");
                }
                catch (Exception ex)
                {

                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex);
                    }

                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                }
                page.Response.Write(jsret.GetJson());
                return;
            }

            // Stores the banner flag and the banner text together in a single update. showbanner
            // is an integer where 0 means off.
            if (context.Request["action"] == "setbanner")
            {
                JsReturnObject jsret = new JsReturnObject();
                try
                {
                    int showbanner = int.Parse(context.Request["showbanner"]);
                    string banner = context.Request["banner"];
                    bool cbclickvalue = Convert.ToBoolean(showbanner);
                    bool cbvalue = (bool)DB.ExecuteScalar("Select showbanner from tsysconfig");
                    DB.ExecuteNonQuery("UPDATE TsysConfig SET showbanner = @showbanner, banner = @banner",
                                       DB.NewDBParameter("@showbanner", showbanner),
                                       DB.NewDBParameter("@banner", banner));
                    
                    // The audit entry records the old and new checkbox state only when the flag
                    // changed. An edit to the text alone gets a plain entry.
                    if (cbclickvalue != cbvalue)
                    {
                        LoggingController.InsertLogItem(1, "Altered 'Show the following page when a user first lands on the website' checkbox. (Login banner)", cbvalue, cbclickvalue, User.Current(), "checkbox");
                    }
                    else
                    {
                        LoggingController.InsertLogItem(1, "Altered 'Show the following page when a user first lands on the website'. (Login banner)", User.Current());
                    }

                    // The application cache is set only after the database update succeeds. When
                    // the banner is switched off, the cache is cleared to "" rather than removed.
                    if (showbanner == 1)
                    {
                        context.Application["banner"] = banner;
                    }
                    else
                    {
                        context.Application["banner"] = "";
                    }
                }
                catch (Exception ex)
                {

                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex);
                    }

                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                }
                page.Response.Write(jsret.GetJson());
                return;
            }

            // name selects one column of TsysCustomLayout and value is its new content. The pl*
            // locals hold the previous value of that column for the audit entry.
            if (context.Request["action"] == "loginlayout")
            {
                JsReturnObject jsret = new JsReturnObject();
                try
                {
                    string pll = "";
                    int plhh = 0; string plhi = "";
                    string plhc = "";
                    string plft = "";
                    string plftc = "";
                    int plfh = 0; string plfi = "";
                    string plfc = "";
                    string plm = "";
                    string plmc = "";
                    int plmp = 0;
                    string value = context.Request["value"];
                    // Characters other than letters, digits, spaces and hyphens are removed from
                    // name before it is placed in brackets in the SQL text.
                    string name = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9 -]").Replace(context.Request["name"], "");
                    // Heights are clamped to the range 16 to 75. For example, "120" becomes "75"
                    // and "5" becomes "16". A non-numeric height makes int.Parse throw, and the
                    // request gets an error reply.
                    if (name.ToLower() == "loginheaderheight" || name.ToLower() == "loginfooterheight")
                    {
                        if (int.Parse(value) > 75) { value = "75"; }
                        if (int.Parse(value) < 16) { value = "16"; }
                    }

                    // The three show* columns are checkboxes. Their value is parsed as an integer,
                    // any non-zero value counts as true, and the old value is read before the
                    // update for the audit entry.
                    if (name == "showloginheader" || name == "showloginfooter" || name == "showloginmessage")
                    {
                        bool cbclickvalue = Convert.ToBoolean(int.Parse(context.Request["value"]));
                        bool cbvalue = (bool)DB.ExecuteScalar("Select [" + name + "] from TsysCustomLayout");
                        DB.ExecuteDataset("UPDATE TsysCustomLayout SET [" + name + "] = @p1", DB.NewDBParameter("@p1", int.Parse(value)));
                        switch (name)
                        {
                            case "showloginheader":
                                LoggingController.InsertLogItem(1, "Altered 'Show header' checkbox. (Custom login page layout)", cbvalue, cbclickvalue, User.Current(), "checkbox");
                                break;

                            case "showloginfooter":
                                LoggingController.InsertLogItem(1, "Altered 'Show footer' checkbox. (Custom login page layout)", cbvalue, cbclickvalue, User.Current(), "checkbox");
                                break;
                            case "showloginmessage":
                                LoggingController.InsertLogItem(1, "Altered 'Show message' checkbox. (Custom login page layout)", cbvalue, cbclickvalue, User.Current(), "checkbox");
                                break;
                        }
                    }
                    // This reads the previous value of the named column. The switch selects the
                    // matching typed local, so later entries can log the old value next to the new
                    // one.
                    switch (name)
                    {
                        case "loginlogo":
                            pll = (string)DB.ExecuteScalar("Select loginlogo from TsysCustomLayout");
                            break;

                        case "loginheaderheight":
                            plhh = (int)DB.ExecuteScalar("Select loginheaderheight from TsysCustomLayout");
                            break;
                        case "loginheaderimg":
                            plhi = (string)DB.ExecuteScalar("Select loginheaderimg from TsysCustomLayout");
                            break;
                        case "loginheadercolor":
                            plhc = (string)DB.ExecuteScalar("Select loginheadercolor from TsysCustomLayout");
                            break;
                        case "loginfootertext":
                            plft = (string)DB.ExecuteScalar("Select loginfootertext from TsysCustomLayout");
                            break;
                        case "loginfootertextcolor":
                            plftc = (string)DB.ExecuteScalar("Select loginfootertextcolor from TsysCustomLayout");
                            break;
                        case "loginfooterheight":
                            plfh = (int)DB.ExecuteScalar("Select loginfooterheight from TsysCustomLayout");
                            break;
                        case "loginfooterimg":
                            plfi = (string)DB.ExecuteScalar("Select loginfooterimg from TsysCustomLayout");
                            break;
                        case "loginfootercolor":
                            plfc = (string)DB.ExecuteScalar("Select loginfootercolor from TsysCustomLayout");
                            break;
                        case "loginmessage":
                            plm = (string)DB.ExecuteScalar("Select loginmessage from TsysCustomLayout");
                            break;
                        case "loginmessagecolor":
                            plmc = (string)DB.ExecuteScalar("Select loginmessagecolor from TsysCustomLayout");
                            break;
                        case "loginmessageposition":
                            plmp = (int)DB.ExecuteScalar("Select loginmessageposition from TsysCustomLayout");
                            break;
                    }
                    // All names other than the checkbox columns are written here. Only
                    // loginmessage and loginfootertext pass through HtmlSanitizer; the other
                    // values are stored as received.
                    if (!(name == "showloginheader" || name == "showloginfooter" || name == "showloginmessage"))
                    {
                        DB.ExecuteDataset("UPDATE TsysCustomLayout SET [" + name + "] = @p1",
                                          DB.NewDBParameter("@p1", (name == "loginmessage" || name == "loginfootertext") ? Vereyon.Web.HtmlSanitizer.SanitizeHtml(value) : value));
                        switch (name)
                        {
                            case "loginlogo":
                                LoggingController.InsertLogItem(1, "Altered header logo. (Custom login page layout)", pll, value, User.Current());
                                break;

                            case "loginheaderheight":
                                LoggingController.InsertLogItem(1, "Altered header heigth. (Custom login page layout)", plhh, value, User.Current());
                                break;
                            case "loginheaderimg":
                                LoggingController.InsertLogItem(1, "Altered header image. (Custom login page layout)", plhi, value, User.Current());
                                break;
                            case "loginheadercolor":
                                LoggingController.InsertLogItem(1, "Altered header color. (Custom login page layout)", plhc, value, User.Current());
                                break;
                            case "loginfootertext":
                                LoggingController.InsertLogItem(1, "Altered footer text. (Custom login page layout)", plft, value, User.Current());
                                break;
                            case "loginfootertextcolor":
                                LoggingController.InsertLogItem(1, "Altered footer text color. (Custom login page layout)", plftc, value, User.Current());
                                break;
                            case "loginfooterheight":
                                LoggingController.InsertLogItem(1, "Altered footer height. (Custom login page layout)", plfh, value, User.Current());
                                break;
                            case "loginfooterimg":
                                LoggingController.InsertLogItem(1, "Altered footer image. (Custom login page layout)", plfi, value, User.Current());
                                break;
                            case "loginfootercolor":
                                LoggingController.InsertLogItem(1, "Altered footer color. (Custom login page layout)", plfc, value, User.Current());
                                break;
                            case "loginmessage":
                                // The login message is logged without its old or new text.
                                LoggingController.InsertLogItem(1, "Altered login message. (Custom login page layout)", User.Current());
                                break;
                            case "loginmessagecolor":
                                LoggingController.InsertLogItem(1, "Altered login message text color. (Custom login page layout)", plmc, value, User.Current());
                                break;
                            case "loginmessageposition":
                                // Position 1 is logged as "Top" and any other number as "Bottom",
                                // for both the old value and the new one.
                                string originalmp = "";
                                string valuemp = "";
                                if (int.Parse(value) == 1)
                                {
                                    valuemp = "Top";
                                }
                                else
                                {
                                    valuemp = "Bottom";
                                }
                                if (plmp == 1)
                                {
                                    originalmp = "Top";
                                }
                                else
                                {
                                    originalmp = "Bottom";
                                }
                                LoggingController.InsertLogItem(1, "Altered login message position. (Custom login page layout)", originalmp, valuemp, User.Current());
                                break;
                        }
                    }
                    // After the update the whole layout row is read back and returned as one row
                    // of 14 strings in this fixed order. Logo and image paths are URL-encoded, and
                    // the three flags become "1" or "0".
                    DataRow r = DB.ExecuteDataset("SELECT * FROM TsysCustomLayout", true).Rows[0];
                    jsret.AddedRows.Add(new[] { HttpUtility.UrlEncode(r["loginlogo"].ToString()), r["loginheaderheight"].ToString(), HttpUtility.UrlEncode(r["loginheaderimg"].ToString()), r["loginheadercolor"].ToString(), r["loginfootertext"].ToString(), r["loginfootertextcolor"].ToString(), r["loginfooterheight"].ToString(), HttpUtility.UrlEncode(r["loginfooterimg"].ToString()), r["loginfootercolor"].ToString(), r["loginmessage"].ToString(), r["loginmessagecolor"].ToString(), ((bool)r["showloginmessage"]) ? "1" : "0", ((bool)r["showloginheader"]) ? "1" : "0", ((bool)r["showloginfooter"]) ? "1" : "0" });
                }
                catch (Exception ex)
                {
                    // Unlike the branches above, this branch does not write exceptions to the
                    // error log.
                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                }
                page.Response.Write(jsret.GetJson());
                return;
            }

            // bool.Parse accepts only "true" or "false", ignoring case. This branch writes no JSON
            // reply and has no catch, so a parse or database error leaves the request unhandled.
            if (context.Request["action"] == "toggleHttps") {
                var isHttps = bool.Parse(context.Request["value"]);
                DB.ExecuteNonQuery("UPDATE tsysconfig SET ForceHttps = @ForceHttps", new[] {
                        DB.NewDBParameter("@ForceHttps", isHttps),
                    });
                return;
            }


            // The current WebsiteAccess value is read before it is cleared, so the audit entry can
            // show what was removed.
            if (context.Request["action"] == "clearwebsiteaccess")
            {
                JsReturnObject jsret = new JsReturnObject();
                try
                {
                    string originalvalue = DB.ExecuteScalar("SELECT TOP 1 WebsiteAccess FROM tsysConfig").ToString();
                    // The column is set to NULL rather than to an empty string.
                    DB.ExecuteNonQuery("UPDATE tsysConfig SET WebsiteAccess = NULL");
                    LoggingController.InsertLogItem(1, "Cleared website access. (Webserver security)", originalvalue, "", User.Current());
                }
                catch (Exception ex)
                {
                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                }
                page.Response.Write(jsret.GetJson());
                return;
            }

            // The access list is written only on postback. On any other request with this action
            // nothing is written, and Load returns without writing a reply.
            if (context.Request["action"] == "changewebsiteaccess")
            {
                if (page.IsPostBack)
                {
                    JsReturnObject jsret = new JsReturnObject();
                    try
                    {
                        string originalvalue = DB.ExecuteScalar("SELECT TOP 1 WebsiteAccess FROM tsysConfig").ToString();
                        // The raw comma-separated selectedgroups string is stored as received. The
                        // reply lists its non-empty entries one per row, HTML-encoded, so "A,,B"
                        // yields the rows "A" and "B".
                        DB.ExecuteNonQuery("UPDATE tsysConfig SET WebsiteAccess = @WebsiteAccess", DB.NewDBParameter("@WebsiteAccess", context.Request["selectedgroups"]));
                        foreach (string item in context.Request["selectedgroups"].Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            jsret.AddedRows.Add(new[] { HttpUtility.HtmlEncode(item) });
                        }
                        LoggingController.InsertLogItem(1, "Altered website access. (Webserver security)", originalvalue, context.Request["selectedgroups"], User.Current());
                    }
                    catch (Exception ex)
                    {
                        jsret.Error = true;
                        jsret.Emsg = ex.Message;
                    }
                    page.Response.Write(jsret.GetJson());
                    return;
                }
            }
            else if (context.Request["action"] == "refreshadgroups")
            {
                JsReturnObject jsRet = new JsReturnObject();
                try
                {
                    HelpdeskActions.SetADDomains();
                }
                catch (Exception ex)
                {

                    jsRet.Error = true;
                    jsRet.Emsg = ex.Message;

                }

                page.Response.Write(jsRet.GetJson());
            }
        }
    }
}
