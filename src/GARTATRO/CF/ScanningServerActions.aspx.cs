/*
 * Runs the scanning-server actions page, picking a handler from the request's "action" value. Each
 * handler reads its inputs from HttpContext.Current.Request, changes scanning tables through DB,
 * and then calls UpdateController.Update with the matching UpdateItem. Load sends the first GET to
 * one set of handlers and a postback to another, so one action name can load a form first and save
 * it later. The ref parameters return loaded data to the calling page. Handlers that answer Ajax
 * calls fill a JsReturnObject and show CustomException messages as they are; other exceptions are
 * also logged to file.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Web.Caching;
using GARTATRO.Enums;
using System.Linq;

using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Exceptions;

namespace GARTATRO.CF
{
public static partial class ScanningServerActions
{

    /// <summary>
    /// Each read builds a new controller over a new CredentialRepository, so no instance is shared
    /// between calls or requests.
    /// </summary>
    private static Controllers.CredentialController CredentialController
    {
        get
        {
            return new Controllers.CredentialController(new DAL.CredentialRepository());
        }
    }

    /// <summary>
    /// Method that will load data passed by reference by other page
    /// Data is loaded into
    ///  DataTable assettypes = new DataTable();
    ///  DataTable assetGroups = new DataTable();
    ///  DataTable reports = new DataTable();
    ///  DataRow CurrentInformation = null;
    /// </summary>
    /// <param name="assettypes"></param>
    /// <param name="assetGroups"></param>
    /// <param name="reports"></param>
    /// <param name="CurrentInformation"></param>
    public static void Load(ref DataTable assettypes, ref DataTable assetGroups, ref DataTable reports, ref DataRow CurrentInformation, ref DataTable OUFilters, ref DataTable SiteFilters, ref DataRow CurrentDomainController, ref List<AwsRegion> awsRegions, ref bool serverHasO365Target, ref bool serverHasIntuneTarget, ref bool serverHasAllAwsRegions, ref AzureFilter ResourceGroupFilter, ref ScanServer scanServer)
    {
        // The handler is cast to Page only to read IsPostBack; the hard cast throws if the current
        // handler is not a Page.
        Page page = (Page)HttpContext.Current.Handler;
        // Request[...] searches query string, form, cookies and server variables, so the action
        // can come from the URL or the posted form; a missing action is null, matches no case, and
        // leaves every ref argument unchanged.
        string currentAction = HttpContext.Current.Request["action"];
        // A first GET either runs a one-shot command or fills the ref outputs for a form; the
        // postback branch below handles the submitted forms.
        if (!page.IsPostBack)
        {
            switch (currentAction)
            {
                /* Active scanning begin */
                case "editASsettings":
                    EditActiveScanningSettings();
                    break;
                case "scanAllIpranges":
                    ScanAllIpRanges();
                    break;
                case "scanschedulenow":
                    Scanschedulenow();
                    break;
                case "scanmethodsstatus":
                    ScanMethodsStatus();
                    break;
                case "delserver":
                    DelServer();
                    break;
                case "rescanfailedwarranties":
                    Rescanfailedwarranties();
                    break;
                case "rescanallwarranties":
                    Rescanallwarranties();
                    break;
                /* Active scanning end */

                case "batchscanning": //Scanning ranges
                    BatchScanning();
                    break;
                case "addtoscanqueue":
                    InsertIntoScanQueue();
                    break;

                case "addassetgroup": //Scanning targets
                    // The addassetgroup and actaddscanningtarget cases load the same add-target
                    // form data, but only actaddscanningtarget has a postback case, which calls
                    // AddScanningTargets.
                    LoadAddGroup(ref assettypes, ref assetGroups, ref reports, ref awsRegions, ref serverHasO365Target, ref serverHasIntuneTarget, ref serverHasAllAwsRegions, ref scanServer);
                    break;
                case "enableallassetgroups":
                    ToggleAllAssetGroups();
                    break;
                case "addtypeexclusion":
                    // On GET both addtypeexclusion and acteditexclusion only fill assettypes; on
                    // postback they split into AddTypeExclusion and EditExclusions.
                    LoadTypeExclusion(ref assettypes);
                    break;
                case "delExcludedType":
                    DelExcludedType();
                    break;
                case "getscantime":
                    GetScanTime();
                    break;
                case "acteditexclusion":
                    LoadTypeExclusion(ref assettypes);
                    break;
                case "actaddscanningtarget":
                    LoadAddGroup(ref assettypes, ref assetGroups, ref reports, ref awsRegions, ref serverHasO365Target, ref serverHasIntuneTarget, ref serverHasAllAwsRegions, ref scanServer);
                    break;
                case "actDelScanTarget":
                    DelScanTargets();
                    break;
                case "actEditScanTarget":
                    // Editing a scanning target fills the most outputs, including
                    // CurrentInformation, the OU and site filter tables, awsRegions and
                    // ResourceGroupFilter.
                    GetScanTargetInformation(ref assettypes, ref assetGroups, ref reports, ref CurrentInformation, ref OUFilters, ref SiteFilters, ref awsRegions, ref ResourceGroupFilter);
                    break;
                case "CHKactaddscanningtarget":
                    EnabledScanningTarget();
                    break;
                case "enableallscanningtargets":
                    EnableAllScanningTargets();
                    break;
                case "scantargetnow":
                    ScanningTargetScanNow();
                    break;
                case "scanactivescanning":
                    ScanActiveScanning();
                    break;
                case "scanworkgroup":
                    ScanWorkgroup();
                    break;
                case "scaniprange":
                    ScanIPRange();
                    break;
                case "scanassetgroup":
                    ScanAssetGroup();
                    break;
                case "scanassettype":
                    ScanAssetType();
                    break;
                case "scanassetreport":
                    ScanAssetReport();
                    break;
                case "scanwindowscomputer":
                    ScanWindowsComputer();
                    break;
                case "scancomputerpath":
                    ScanComputerPath();
                    break;
                case "scanuserpath":
                    ScanUserPath();
                    break;
                case "scaneventlogcomputer":
                    ScanEventlogComputer();
                    break;
                case "scaneventlogpath":
                    ScanEventlogPath();
                    break;
                case "scantimerange":
                    ScanTimeRange();
                    break;
                case "getsubnettime":
                    GetSubnetTime();
                    break;
                case "delPrefDomainController":
                    DeletePrefDomainController();
                    break;
                case "EditPreferredDomainController":
                    // Only this GET case fills CurrentDomainController; on postback the Add and
                    // Edit preferred domain controller actions both go to
                    // AddOrEditPrefDomainController.
                    LoadEditPrefDomainController(ref CurrentDomainController);
                    break; //Preferred scanning DCs
                case "scanspecificassettype":
                    ScanSpecificAssetType();
                    break;
            }
        }
        else
        {
            // Postback actions save submitted forms; any action name not listed here does nothing
            // on postback, even if it has a GET case.
            switch (currentAction)
            {
                /* Exclusions page */
                case "ipexcludeadd":
                    AddIPexclude();
                    break;
                case "frmaddexclusion":
                    Addexclusion();
                    break;
                case "addscanningtext":
                    GetText();
                    break;
                case "addDomainExclusion":
                    AddDomainExclude();
                    break;
                case "addtypeexclusion":
                    AddTypeExclusion();
                    break;

                case "loadimportranges":
                    ImportScanningRanges();
                    break;

                case "acteditexclusion":
                    EditExclusions();
                    break;
                case "actaddscanningtarget":
                    AddScanningTargets();
                    break;
                case "actEditScanTarget":
                    EditScanTarget();
                    break;
                case "AddPreferredDomainController":
                    AddOrEditPrefDomainController();
                    break;
                case "EditPreferredDomainController":
                    AddOrEditPrefDomainController();
                    break;
                case "changeExclusionServers":
                    ChangeExclusionServers();
                    break;
                case "delExclude":
                    DelExclusions();
                    break;
            }
        }
    }

    /// <summary>
    /// Queues a warranty lookup for every asset whose tblAssetCustom.State is 1, inserting one
    /// tsysWarrantyQueue row per asset stamped with the database server's getdate().
    /// </summary>
    private static void Rescanallwarranties()
    {
        DataTable assets = DB.ExecuteDataset("SELECT  tblAssets.AssetID  " +
        "FROM tblAssets INNER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID  " +
        "WHERE (tblAssetCustom.State = 1)");

        foreach (DataRow dr in assets.Rows)
        {
            // Each insert has its own try, so a failure for one asset is dropped and the loop goes
            // on to the next asset.
            try
            {
                DB.ExecuteNonQuery("INSERT INTO tsysWarrantyQueue VALUES(@AssetID, getdate())", DB.NewDBParameter("@AssetID", dr["AssetID"]));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Same queueing as Rescanallwarranties, limited to active assets that have a tblWarranty row
    /// with LastWarrantySuccess still NULL; the inner join leaves out assets with no tblWarranty
    /// row at all.
    /// </summary>
    private static void Rescanfailedwarranties()
    {
        DataTable assets = DB.ExecuteDataset("SELECT tblAssets.AssetID  " +
                                             "FROM tblAssets INNER JOIN tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID INNER JOIN tblWarranty ON tblAssets.AssetID = tblWarranty.AssetId  " +
                                             "WHERE (tblAssetCustom.State = 1) AND (tblWarranty.LastWarrantySuccess IS NULL)");

        foreach (DataRow dr in assets.Rows)
        {
            // As above, a failed insert for one asset is ignored and does not stop the rest.
            try
            {
                GARTATRO.DB.ExecuteNonQuery("INSERT INTO tsysWarrantyQueue VALUES(@AssetID, getdate())", GARTATRO.DB.NewDBParameter("@AssetID", dr["AssetID"]));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Deletes a scanning server unless it holds a role that must be kept, and writes a JSON result
    /// either way. When a checks fails, a CustomException ends the method before any delete, log or
    /// update happens.
    /// </summary>
    private static void DelServer()
    {
        HttpContext context = HttpContext.Current;

        GARTATRO.WS.Exclude.JsReturnObject result = new GARTATRO.WS.Exclude.JsReturnObject();

        try
        {
            string servername = context.Request["server"];
            // A server flagged as the helpdesk mailserver is never deleted; the message links to
            // the helpdesk email settings.
            if (DB.ExecuteDataset("SELECT mailserver FROM tsysASServers WHERE mailserver = 1 AND  Servername = @servername", DB.NewDBParameter("@servername", servername)).Rows.Count > 0)
            {
                //Cannot remove helpdesk mailserver
                throw new GARTATRO.Exceptions.CustomException("Cannot remove the helpdesk mailserver. <br/>You can change this setting <a href=\"" + General.PathPrefix() + "configuration/HelpdeskEmail/\">here</a>.", "");
            }
            // A matching row in tblDalteLorRelayConfig marks this server as the relay
            // synchronization server, and the next step depends on the cached license.
            if (DB.ExecuteDataset("SELECT Enabled FROM tblDalteLorRelayConfig WHERE Servername = @servername", DB.NewDBParameter("@servername", servername)).Rows.Count > 0)
            {
                //Cannot remove sync server
                if (!((License)Controllers.CacheController.GetFromCache(CacheItem.License)).HasAccessToFeatures())
                {
                    // Without feature access, the role is moved to the first other server by name,
                    // e.g. deleting B from servers A, B and C gives the role to A.
                    DataTable dt = DB.ExecuteDataset("SELECT Servername FROM tsysASservers WHERE Servername <> @servername ORDER BY Servername", DB.NewDBParameter("@servername", servername));
                    if (dt.Rows.Count == 0)
                    {
                        // With no other server left, the delete is refused so the role is not left
                        // without a server.
                        throw new GARTATRO.Exceptions.CustomException("Unable to delete the last Scanning server.", "");
                    }
                    else
                    {
                        //Set the preferred cloud relay synchronization server to the next available server.
                        DB.ExecuteNonQuery("UPDATE tblDalteLorRelayConfig SET Servername = @servername", DB.NewDBParameter("@servername", dt.Rows[0][0].ToString()));
                    }
                }
                else
                {
                    // With feature access, the relay sync server cannot be deleted here; the user
                    // is sent to the cloud relay configuration page.
                    throw new GARTATRO.Exceptions.CustomException("Cannot remove the Cloud Relay Synchronization Server. <br/>You can change this setting <a href=\"" + General.PathPrefix() + "Scanning/Echo/CloudRelayConfiguration.aspx\">here</a>.", "");
                }
            }
            // Only after every check passes: delete the row, log it at level 3, signal AsServers,
            // and remove the server's credential mappings.
            DB.ExecuteNonQuery("DELETE FROM tsysASServers WHERE Servername=@Servername", DB.NewDBParameter("@Servername", servername));
            Controllers.LoggingController.InsertLogItem(3, "Deleted Scanning server. (Scanning targets)", (object)servername, User.Current());
            Controllers.UpdateController.Update(UpdateItem.AsServers);
            Controllers.CredentialMappingsController.RemoveScanserverMappings(servername);
        }
        catch (Exception ex)
        {
            // An exact type comparison, so only CustomException itself goes unlogged; a subclass
            // of it would still be written to the error file.
            if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException))
            {
                ErrorLogging.LogToFile(ex, "");
            }
            result.Error = true;
            result.Emsg = ex.Message;
            // On error the request's UniqueInfo is returned, HTML-encoded, as the only added row.
            result.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["UniqueInfo"]) });
        }

        // The JSON is written on success too; then Error keeps its default and AddedRows stays as
        // constructed.
        context.Response.Write(result.GetJson());

    }

    /// <summary>
    /// Method used to enable / disable all scanning ranges for given server
    /// </summary>
    private static void Enableallipranges()
    {
        // Sets Enabled on every tsysIPScanRanges row of one server in a single UPDATE, then
        // signals IpScanRanges.
        HttpContext context = HttpContext.Current;
        // The server name is URL-decoded before it is used as the @server parameter.
        string servername = HttpUtility.UrlDecode(context.Request["servername"]);
        // Only the exact value "disable" turns ranges off; any other value, or a missing
        // parameter, turns them all on.
        if (context.Request["disable"] == "disable")
        {
            DB.ExecuteDataset("UPDATE tsysIPScanRanges SET Enabled=0 WHERE Servername=@server", DB.NewDBParameter("@server", servername));
        }
        else
        {
            DB.ExecuteDataset("UPDATE tsysIPScanRanges SET Enabled=1 WHERE Servername=@server", DB.NewDBParameter("@server", servername));
        }

        Controllers.UpdateController.Update(UpdateItem.IpScanRanges);
    }

    /// <summary>
    /// method used to update user path scanning
    /// </summary>
    /// <returns>result object with the updated row or the error message</returns>
    private static GARTATRO.WS.Exclude.JsReturnObject Userscanning()
    {

        // Saves an edited AD user path target by ScheduleID and returns the refreshed row, or an
        // error result with the id echoed back.
        HttpContext context = HttpContext.Current;
        GARTATRO.WS.Exclude.JsReturnObject result = new GARTATRO.WS.Exclude.JsReturnObject();

        try
        {
            // The schedule is built from the request before any validation, so a malformed
            // schedule fails here and ends in the catch.
            GARTATRO.Models.ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);

            // An HTML checkbox posts "on" when ticked and nothing when not, so any other value
            // means disabled (0).
            int enabled = context.Request["Enabled"] == "on" ? 1 : 0;
            string description = context.Request["Description"];
            // Null or blank descriptions pass; a description longer than 1000 characters stops the
            // update with a user-facing message.
            if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
            {
                throw new GARTATRO.Exceptions.CustomException("The allowed max. charachters of the description field is 1000.", "");
            }
            // The Adsi value goes through Utils.SplitTrimAndJoin with the comma and the dc=, ou=
            // and cn= markers; the result is what gets stored and echoed.
            string adsi = Utils.SplitTrimAndJoin(context.Request["Adsi"], new List<string> { ",", "dc=", "ou=", "cn=" });
            string netbiosdomaim = context.Request["Netbiosdomain"];
            // int.Parse throws when UniqueInfo is missing or not numeric; the catch turns that
            // into an error result.
            int uniqueinfo = int.Parse(context.Request["UniqueInfo"]);
            // The target, domain, enabled flag, description and all seven day flags and times are
            // overwritten in one statement for the matching ScheduleID.
            DB.ExecuteNonQuery("UPDATE tsysUserSchedule SET Scantarget=@Scantarget, Netbiosdomain=@Netbiosdomain, enabled=@enabled,  " +
                "Description=@Description, Day1 = @Day1, Day2 = @Day2, Day3 = @Day3, Day4 = @Day4, Day5 =@Day5, Day6 =@Day6, Day7 = @Day7, Day1time = @Day1time, " +
                "Day2time = @Day2time, Day3time = @Day3time, Day4time = @Day4time, Day5time = @Day5time, Day6time = @Day6time, Day7time =@Day7time " +
                "WHERE ScheduleID=@ScheduleID",
                GARTATRO.DB.NewDBParameter("@ScheduleID", uniqueinfo), GARTATRO.DB.NewDBParameter("@Scantarget", adsi), GARTATRO.DB.NewDBParameter("@Netbiosdomain", netbiosdomaim),
                GARTATRO.DB.NewDBParameter("@scantarget", adsi), GARTATRO.DB.NewDBParameter("@enabled", enabled), GARTATRO.DB.NewDBParameter("@Description", description),
                GARTATRO.DB.NewDBParameter("@Day1", scanSchedule.Day1), GARTATRO.DB.NewDBParameter("@Day2", scanSchedule.Day2), GARTATRO.DB.NewDBParameter("@Day3", scanSchedule.Day3),
                GARTATRO.DB.NewDBParameter("@Day4", scanSchedule.Day4), GARTATRO.DB.NewDBParameter("@Day5", scanSchedule.Day5), GARTATRO.DB.NewDBParameter("@Day6", scanSchedule.Day6),
                GARTATRO.DB.NewDBParameter("@Day7", scanSchedule.Day7), GARTATRO.DB.NewDBParameter("@Day1time", scanSchedule.Day1Time), GARTATRO.DB.NewDBParameter("@Day2time", scanSchedule.Day2Time),
                GARTATRO.DB.NewDBParameter("@Day3time", scanSchedule.Day3Time), GARTATRO.DB.NewDBParameter("@Day4time", scanSchedule.Day4Time), GARTATRO.DB.NewDBParameter("@Day5time", scanSchedule.Day5Time),
                GARTATRO.DB.NewDBParameter("@Day6time", scanSchedule.Day6Time), GARTATRO.DB.NewDBParameter("@Day7time", scanSchedule.Day7Time));
            Controllers.UpdateController.Update(UpdateItem.DomainUserScanning);
            // Cells are the target with the upper-cased domain, e.g. "X" and "corp" give
            // "X(CORP)", then the description, id, an empty cell and the enabled flag; a null
            // Netbiosdomain throws at ToUpper and ends in the error result.
            result.AddedRows.Add(new string[] { System.Web.HttpUtility.HtmlEncode(adsi + "(" + netbiosdomaim.ToUpper() + ")"), System.Web.HttpUtility.HtmlEncode(description), uniqueinfo.ToString(), "", enabled.ToString() });
        }
        catch (Exception ex)
        {
            if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException))
            {
                ErrorLogging.LogToFile(ex, "");
            }
            result.Error = true;
            result.Emsg = ex.Message;
            result.AddedRows.Add(new string[] { System.Web.HttpUtility.HtmlEncode(context.Request["UniqueInfo"]) });
        }
        return result;
    }

    
    /// <summary>
    /// Sets ScanNow on one user schedule and signals DomainUserScanning; the id comes from the "id"
    /// parameter, not UniqueInfo.
    /// </summary>
    private static void Scanusernow()
    {
        int uniqueinfo;

        uniqueinfo = int.Parse(HttpContext.Current.Request["id"]);

        DB.ExecuteNonQuery("UPDATE tsysUserSchedule SET ScanNow='1' WHERE ScheduleID=@ScheduleID", GARTATRO.DB.NewDBParameter("@ScheduleID", uniqueinfo));
        Controllers.UpdateController.Update(UpdateItem.DomainUserScanning);
    }

    /// <summary>
    /// Same as Scanusernow but for tsysAdsischedule, and it signals ScheduledComputerScanning
    /// instead.
    /// </summary>
    private static void Scanschedulenow()
    {
        int uniqueinfo;

        // A missing or non-numeric id throws here, and nothing in this method catches it.
        uniqueinfo = int.Parse(HttpContext.Current.Request["id"]);

        DB.ExecuteNonQuery("UPDATE tsysAdsischedule SET ScanNow='1' WHERE ScheduleID=@ScheduleID", GARTATRO.DB.NewDBParameter("@ScheduleID", uniqueinfo));
        Controllers.UpdateController.Update(UpdateItem.ScheduledComputerScanning);
    }

    /// <summary>
    /// Takes the context as a parameter and reads UniqueInfo, then deletes that user schedule and
    /// signals the change.
    /// </summary>
    private static void DelUserscan(HttpContext context)
    {
        int uniqueinfo;

        uniqueinfo = int.Parse(context.Request["UniqueInfo"]);

        DB.ExecuteNonQuery("DELETE tsysUserSchedule WHERE ScheduleID=@ScheduleID", GARTATRO.DB.NewDBParameter("@ScheduleID", uniqueinfo));
        Controllers.UpdateController.Update(UpdateItem.DomainUserScanning);
    }

    /// <summary>
    /// Method used to save userpath information from ajax call
    /// </summary>
    /// <returns>result object with the added row or the error message</returns>
    private static GARTATRO.WS.Exclude.JsReturnObject SaveFormAddUser()
    {
        // Adds an AD user path scanning target from the add form and returns the new table row, or
        // an error result.
        HttpContext context = HttpContext.Current;
        GARTATRO.WS.Exclude.JsReturnObject result = new GARTATRO.WS.Exclude.JsReturnObject();
        try
        {
            // The server name is URL-decoded once here and URL-encoded again wherever it goes into
            // the returned links.
            string serverName = HttpUtility.UrlDecode(context.Request["Servername"]);

            string kd = context.Request["Adsi"];
            string netdomain = context.Request["DomNetbios"];
            // Each checkbox becomes 1 only when posted as "on"; mon through sun become the Day1 to
            // Day7 flags.
            int enabled = (context.Request["enabledcheck"] == "on" ? 1 : 0);
            int mon = (context.Request["chMon"] == "on" ? 1 : 0);
            int tue = (context.Request["chTue"] == "on" ? 1 : 0);
            int wed = (context.Request["chWed"] == "on" ? 1 : 0);
            int thu = (context.Request["chThu"] == "on" ? 1 : 0);
            int fri = (context.Request["chFri"] == "on" ? 1 : 0);
            int sat = (context.Request["chSat"] == "on" ? 1 : 0);
            int sun = (context.Request["chSun"] == "on" ? 1 : 0);
            // _from through _showreceiptor hold txtMon through txtSun in order and are stored as
            // Day1time to Day7time.
            string _from = context.Request["txtMon"];
            string _to = context.Request["txtTue"];
            string _cc = context.Request["txtWed"];
            string _bcc = context.Request["txtThu"];
            string _dateformat = context.Request["txtFri"];
            string _showreceiptand = context.Request["txtSat"];
            string _showreceiptor = context.Request["txtSun"];
            string description = context.Request["Description"];
            //prevent too long description. It will throw a nice error message.
            if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
            {
                throw new GARTATRO.Exceptions.CustomException("The allowed max. charachters of the description field is 1000.", "");
            }
            // The checksum covers the raw Adsi value, the domain and all seven time fields joined
            // together; if it fails, nothing is inserted and the result has no error and no rows.
            if (General.ValidChecksum(context.Request["chksm"], kd + netdomain + _from + _to + _cc + _bcc + _dateformat + _showreceiptand + _showreceiptor))
            {
                // Normalizing happens after the checksum check, so the check always sees the Adsi
                // value exactly as posted.
                kd = Utils.SplitTrimAndJoin(kd, new List<string> { ",", "dc=", "ou=", "cn=" });

                // ExecuteInsert returns the new row's id in outnewids, and that id is used as the
                // UniqueInfo and ScheduleID in the links below.
                int outnewids;
                DB.ExecuteInsert("INSERT INTO tsysUserSchedule(Servername,Scantarget,Netbiosdomain,Enabled,Day1,Day2,Day3,Day4,Day5,Day6,Day7,\n" +
                                   "Day1time,Day2time,Day3time,Day4time,Day5time,Day6time,Day7time,Description) \n" +
                                   "VALUES(@servername,@scantarget,@netbiosdomain,@enabled,@day1,@day2,@day3,@day4,@day5,@day6,@day7,@day1time,@day2time,@day3time,@day4time,\n" +
                                   "@day5time,@day6time,@day7time,@description)", out outnewids,
                                   GARTATRO.DB.NewDBParameter("@servername", serverName),
                                   GARTATRO.DB.NewDBParameter("@scantarget", kd),
                                   GARTATRO.DB.NewDBParameter("@netbiosdomain", netdomain),
                                   GARTATRO.DB.NewDBParameter("@enabled", enabled),
                                   GARTATRO.DB.NewDBParameter("@day1", mon),
                                   GARTATRO.DB.NewDBParameter("@day2", tue),
                                   GARTATRO.DB.NewDBParameter("@day3", wed),
                                   GARTATRO.DB.NewDBParameter("@day4", thu),
                                   GARTATRO.DB.NewDBParameter("@day5", fri),
                                   GARTATRO.DB.NewDBParameter("@day6", sat),
                                   GARTATRO.DB.NewDBParameter("@day7", sun),
                                   GARTATRO.DB.NewDBParameter("@day1time", _from),
                                   GARTATRO.DB.NewDBParameter("@day2time", _to),
                                   GARTATRO.DB.NewDBParameter("@day3time", _cc),
                                   GARTATRO.DB.NewDBParameter("@day4time", _bcc),
                                   GARTATRO.DB.NewDBParameter("@day5time", _dateformat),
                                   GARTATRO.DB.NewDBParameter("@day6time", _showreceiptand),
                                   GARTATRO.DB.NewDBParameter("@day7time", _showreceiptor),
                                   GARTATRO.DB.NewDBParameter("@description", description)
                                   );
                Controllers.UpdateController.Update(UpdateItem.DomainUserScanning);

                // The cells are positional: scan-now link (type 9, disabled when not enabled),
                // server, id, enabled checkbox, icon, type label, target with domain, description,
                // schedule link, two blanks, edit link, delete link and a final blank.
                string[] newrow = new string[] {
                                "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=9"+
                                    "&amp;UniqueInfo="+ outnewids+"&amp;Servername="+HttpUtility.UrlEncode(serverName)+"' "+(enabled == 0 ? "disabled='disabled'": "")+
                                    " class='btn scannow scanbtn'><img alt='' src='"+General.PathPrefix()+"images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>",
                                HttpUtility.HtmlEncode(serverName),
                                outnewids.ToString(),
                                "<input type='checkbox' class='checkenabled aduserpathscanningenabled' name='chkEnabled' " + ConvertChecked(enabled) + " title='Enabled'/>",
                                "<img src='"+General.PathPrefix()+"images/user.png' width='16' height='16'>",
                                "Active Directory User Path",
                                HttpUtility.HtmlEncode(kd + "(" + netdomain + ")"),
                                HttpUtility.HtmlEncode(description),
                                "<a href='ShowSchedule.aspx?type=userschedule&amp;servername="+HttpUtility.UrlEncode(serverName)+"&amp;ScheduleID="+outnewids+"' class='ShowIPSchedule showdetails'><img width='9' height='9' src='"+General.PathPrefix()+"images/expand.gif'>Show schedule</a>",
                                "",
                                "",
                                "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=9&UniqueInfo="+outnewids+"&amp;Servername="+HttpUtility.UrlEncode(serverName)+"' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='"+General.PathPrefix()+"images/edit.png'/></a>",
                                "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='"+General.PathPrefix()+"images/delete16.png'></a>",
                                ""
                  };
                result.AddedRows.Add(newrow);
                // Logs the addition at level 2 with the normalized Adsi path and the domain as
                // posted.
                GARTATRO.Controllers.LoggingController.InsertLogItem(2, "Added Scanning target of type 'Active directory user / group path' with Adsi path '" + kd + "' and domain '" + netdomain + "'. (Scanning targets)", User.Current());
            }
        }
        catch (Exception ex)
        {
            if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException))
            {
                ErrorLogging.LogToFile(ex, "");
            }
            result.Error = true;
            result.Emsg = ex.Message;
            // On error this method echoes the request's originalvalue rather than UniqueInfo as
            // its single row.
            result.AddedRows.Add(new string[] { System.Web.HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
        }
        return result;
    }
}
}
