/*
 * Serves the scanning-target requests of a page from the current HttpContext: adding, editing,
 * deleting, enabling and loading the details of each kind of target a scan server can have. Add,
 * edit and detail loading pick the kind by parsing a request number as ScanningTargetType. Delete
 * and enable pick it by the target's trimmed display text, such as "IP Range". Add and edit write
 * a JsReturnObject as JSON to the page response, and the other methods return their data through
 * ref parameters or write to the database directly. Each change is paired with an
 * UpdateController.Update call for the matching UpdateItem, and most actions also add an entry
 * through LoggingController.
 */
using System;
using System.Collections.Generic;
using System.Data;
using HtmlAgilityPack;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Extensions;
using GARTATRO.WS.Exclude;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Models.AWS;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers.Office365;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Models.Azure;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        /// <summary>
        /// Picks an add handler from the numeric ScanningTarget parameter and writes its
        /// JsReturnObject as JSON. Asset group, asset type and report all go to AddAssetGroup, with
        /// 1, 2 or 3 telling them apart. Windows computer and AD computer path go to AddSchedule
        /// with 1 or 2, and the two event log kinds go to AddEventlogscan with 1 or 2.
        /// </summary>
        internal static void AddScanningTargets()
        {
            // Starts as an empty object so the catch block still has something to fill if parsing
            // or a handler throws before js is assigned.
            var js = new JsReturnObject();
            var page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            try
            {
                // The parse sits inside the try, so a missing or non-numeric ScanningTarget ends
                // in the catch as an error reply. A number that matches no case leaves js empty,
                // and that empty object is written.
                switch ((ScanningTargetType)int.Parse(context.Request["ScanningTarget"]))
                {
                    case ScanningTargetType.ADDomain: js = ActiveScanningConfig(); break;
                    case ScanningTargetType.Workgroup: js = AddWorkgroup(); break;
                    case ScanningTargetType.IPRange: js = AddIPrange(); break;
                    case ScanningTargetType.AssetGroup: js = AddAssetGroup(1); break;
                    case ScanningTargetType.AssetType: js = AddAssetGroup(2); break;
                    case ScanningTargetType.Report: js = AddAssetGroup(3); break;
                    case ScanningTargetType.WindowsComputer: js = AddSchedule(1); break;
                    case ScanningTargetType.ADComputerPath: js = AddSchedule(2); break;
                    case ScanningTargetType.ADUserOrGroupPath: js = SaveFormAddUser(); break;
                    case ScanningTargetType.WindowsComputerEventlog: js = AddEventlogscan(1); break;
                    case ScanningTargetType.ADPathEventlog: js = AddEventlogscan(2); break;
                    case ScanningTargetType.AwsRegion: js = AddAwsRegion(); break;
                    case ScanningTargetType.Office365: js = AddOffice365Target(); break;
                    case ScanningTargetType.Azure: js = AddAzureTarget(); break;
                    case ScanningTargetType.Intune: js = AddIntuneTarget(); break;
                }
            }
            catch (Exception ex)
            {
                // This compares exact types, so only a plain CustomException skips the file log;
                // any other exception, including a subclass of CustomException, is logged.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                js.Error = true;
                js.Emsg = ex.Message;
                // Sends the submitted originalvalue back, HTML-encoded, as the reply's only added
                // row, next to the error message.
                js.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            // The reply is written on both the success and the error path.
            page.Response.Write(js.GetJson());
        }

        /// <summary>
        /// Deletes a target chosen by its display text rather than by the enum number. Labels must
        /// match these strings exactly after trimming. A missing TargetName throws on Trim before
        /// anything is deleted.
        /// </summary>
        private static void DelScanTargets()
        {
            var context = HttpContext.Current;

            string targetName = context.Request["TargetName"].Trim();
            switch (targetName)
            {
                case "Active Directory Domain": DeleteDomain(context); break;
                case "Workgroup": DelWorkgroup(context); break;
                case "IP Range": DelIprange(context); break;
                // Asset Group, Asset Type, Asset Report and Report all use DelAssetGroup.
                case "Asset Group":
                case "Asset Type":
                case "Asset Report":
                case "Report": DelAssetGroup(context); break;
                case "Windows Computer":
                case "Active Directory Computer Path": DelScheduledscan(context); break;
                case "Active Directory User Path": DelUserscan(context); break;
                case "Windows Computer (Eventlog only)":
                case "Active Directory Path (Eventlog only)": DelEventlogscan(context); break;
                case "AWS Region": DelAwsScanningRegion(context); break;
                case "Office 365": DelOffice365ScanningTarget(context); break;
                case "Azure": DelAzureScanningTarget(context); break;
                case "Intune": DeleteIntuneScanningTarget(context); break;                
            }
            // The log entry is written after the switch, even when the label matched no case and
            // nothing was deleted.
            LoggingController.InsertLogItem((int)LogType.Delete, string.Format("Deleted scanning target of type '{0}'. (Scanning targets)", targetName), User.Current());
        }

        /// <summary>
        /// Fills the edit form's data through ref parameters. Asset groups, asset types and reports
        /// are loaded on every call. CurrentInformation and the filter outputs are set only by the
        /// cases that need them, and every other ref argument keeps the value the caller passed.
        /// </summary>
        private static void GetScanTargetInformation(
            ref DataTable assettypes,
            ref DataTable assetGroups,
            ref DataTable reports,
            ref DataRow CurrentInformation,
            ref DataTable OUFilters,
            ref DataTable SiteFilters,
            ref List<AwsRegion> awsRegions,
            ref AzureFilter ResourceGroupFilter
            )
        {
            var context = HttpContext.Current;
            // Read with the lowercase "servername" key. Several cases below read "Servername"
            // instead.
            string servername = context.Request["servername"];
            //Fill all the dropdown boxes
            assetGroups = DB.ExecuteDataset("SELECT AssetGroupID, AssetGroup FROM tblAssetGroups");
            assettypes = DB.ExecuteDataset("SELECT AssetType, AssetTypename, AssetTypeIcon16 AS Icon FROM tsysAssetTypes");

            // The cast expects the IsSqlServer application value to be set to a bool.
            if ((bool)HttpContext.Current.Application["IsSqlServer"])
            {
                // Lists only reports whose query names a view that has a column whose name
                // contains AssetID, found by joining the system catalog tables sysobjects and
                // syscolumns.
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports r 
                                                JOIN sysobjects v ON v.name COLLATE DATABASE_DEFAULT = r.Reportquery COLLATE DATABASE_DEFAULT
                                                JOIN syscolumns c ON c.id = v.id 
                                                WHERE c.name LIKE '%AssetID%' AND v.type='v' 
                                                ORDER BY r.Reporttitle", DB.NewDBParameter("@servername", servername));
            }
            else
            {
                // Without SQL Server the catalog join isn't used. Instead, the stored text of the
                // report's database object must contain AssetID.
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports AS r 
                                            INNER JOIN tsysDBobjects AS o ON r.Reportquery = o.DBobjName 
                                            WHERE o.Query LIKE '%AssetID%'
                                            ORDER BY r.Reporttitle", DB.NewDBParameter("@servername", servername));
            }

            //Fill all the textboxes and hidden fields with value from the current selection
            switch ((ScanningTargetType)int.Parse(context.Request["type"]))
            {
                case ScanningTargetType.ADDomain:
                    // UniqueInfo must contain "|||". Without it, index [1] on the next line
                    // throws.
                    string domain = context.Request["UniqueInfo"].Split(new[] { "|||" }, StringSplitOptions.None)[0];
                    string netbiosName = context.Request["UniqueInfo"].Split(new[] { "|||" }, StringSplitOptions.None)[1];

                    // Rows[0] throws when no domain row matches the server and domain name, so the
                    // target must still exist. The same holds for every Rows[0] below.
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysASDomains WHERE Servername=@servername AND Domainname=@domainname", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@domainname", context.Request["UniqueInfo"].Split(new[] { "|||" }, StringSplitOptions.None)[0])).Rows[0];
                    // UniqueInfo for a domain is "dnsname|||netbiosname". Every label of the DNS
                    // name goes into the OU pattern, so "corp.example.com" gives
                    // "%,dc=corp,dc=example,dc=com", and OUs of a child domain are left out, as
                    // EditActiveScanning replaces them.
                    OUFilters = DB.ExecuteDataset("SELECT * FROM tsysASOU WHERE OU like @ou AND OU NOT LIKE @childou AND Servername=@servername", DB.NewDBParameter("@ou", "%,dc=" + string.Join(",dc=", domain.Split('.'))), DB.NewDBParameter("@childou", "%dc=%,dc=" + string.Join(",dc=", domain.Split('.'))), DB.NewDBParameter("@servername", servername));
                    SiteFilters = DB.ExecuteDataset("SELECT * FROM tsysASSites WHERE NetbiosName=@netbiosname AND Servername=@servername", DB.NewDBParameter("@netbiosname", netbiosName), DB.NewDBParameter("@servername", servername));
                    break;
                case ScanningTargetType.Workgroup:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysASWorkgroups WHERE Servername=@servername AND Workgroup=@workgroup", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@workgroup", context.Request["UniqueInfo"])).Rows[0]; break;
                case ScanningTargetType.IPRange:
                    string[] range = context.Request["UniqueInfo"].Split('-');
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysIPScanRanges WHERE Servername=@servername AND Ipstart=@ipstart AND Ipend=@ipend", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@ipstart", range[0]), DB.NewDBParameter("@ipend", range[1])).Rows[0]; break;
                case ScanningTargetType.AssetGroup:
                    // Asset group, asset type and report targets share tsysAssetGroupScan and are
                    // found by AssetGroupScanID and server.
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysAssetGroupScan WHERE AssetGroupScanID=@assetGroupScanId AND Servername=@servername ", DB.NewDBParameter("@assetGroupScanId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.AssetType:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysAssetGroupScan WHERE AssetGroupScanID=@assetGroupScanId AND Servername=@servername ", DB.NewDBParameter("@assetGroupScanId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.Report:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysAssetGroupScan WHERE AssetGroupScanID=@assetGroupScanId AND Servername=@servername", DB.NewDBParameter("@assetGroupScanId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.WindowsComputer:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysAdsischedule WHERE Servername = @servername AND ScheduleID = @scheduleId ", DB.NewDBParameter("@scheduleId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.ADComputerPath:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysAdsischedule WHERE Servername = @servername AND ScheduleID = @scheduleId ", DB.NewDBParameter("@scheduleId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.ADUserOrGroupPath:
                    // User path schedules are found by ScheduleID alone, without the server name.
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsysUserSchedule WHERE ScheduleID = @id", DB.NewDBParameter("@id", context.Request["UniqueInfo"])).Rows[0]; break;
                case ScanningTargetType.WindowsComputerEventlog:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsyslogschedule WHERE Servername = @servername AND ScheduleID = @scheduleId", DB.NewDBParameter("@scheduleId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.ADPathEventlog:
                    CurrentInformation = DB.ExecuteDataset("SELECT * FROM tsyslogschedule WHERE Servername = @servername AND ScheduleID = @scheduleId", DB.NewDBParameter("@scheduleId", context.Request["UniqueInfo"]), DB.NewDBParameter("@servername", context.Request["Servername"])).Rows[0]; break;
                case ScanningTargetType.AwsRegion:
                    // Joins the region row to its tsysScanSchedule row, so CurrentInformation
                    // holds the region's columns together with its schedule's columns.
                    CurrentInformation = DB.ExecuteDataset(@"SELECT tsysAWSScanningRegion.*, tsysScanSchedule.* FROM tsysAWSScanningRegion 
                                                            INNER JOIN tsysScanSchedule ON tsysScanSchedule.ScheduleId = tsysAWSScanningRegion.ScheduleId 
                                                            WHERE Servername = @servername AND ScanningRegionId = @scanningRegionId", 
                                                            DB.NewDBParameter("@scanningRegionId", context.Request["UniqueInfo"]), 
                                                            DB.NewDBParameter("@servername", context.Request["Servername"]))
                                                       .Rows[0];
                    // Also loads the region list for this server and scanning region id into
                    // awsRegions.
                    awsRegions = AwsConfigController.GetAllRegions(context.Request["Servername"], int.Parse(context.Request["UniqueInfo"]));
                    break;
                case ScanningTargetType.Office365:
                    // The inner joins to the credential link and tsysCredentials mean a target
                    // with no linked credential returns no row, and Rows[0] then throws. Credname
                    // is added to the row for the form.
                    CurrentInformation = DB.ExecuteDataset(@"SELECT tsysO365ScanningTarget.*, tsysScanSchedule.*, tsysCredentials.Credname FROM tsysO365ScanningTarget
                                                            INNER JOIN tsysScanSchedule ON tsysScanSchedule.ScheduleId = tsysO365ScanningTarget.ScheduleId 
                                                            INNER JOIN tsysO365ScanningTargetCredential ON tsysO365ScanningTargetCredential.ScanningTargetId = tsysO365ScanningTarget.ScanningTargetId
                                                            INNER JOIN tsysCredentials ON tsysCredentials.CredID = tsysO365ScanningTargetCredential.CredId
                                                            WHERE tsysO365ScanningTarget.Servername = @servername AND tsysO365ScanningTarget.ScanningTargetId = @scanningTargetId",
                        DB.NewDBParameter("@scanningTargetId", context.Request["UniqueInfo"]),
                        DB.NewDBParameter("@servername", context.Request["Servername"]))
                        .Rows[0];
                    break;
                case ScanningTargetType.Azure:
                    {
                        // A non-numeric UniqueInfo throws FormatException here.
                        var scanningTargetId = int.Parse(context.Request["UniqueInfo"]);
                        CurrentInformation = AzureConfigController.GetScanningTargetWithSchedule(scanningTargetId, servername);
                        // Besides the target row, loads the target's resource group name filter
                        // into ResourceGroupFilter.
                        ResourceGroupFilter = AzureConfigController.GetSpecificAzureScanningTargetFilter(scanningTargetId,
                            AzureFilterType.ResourceGroupName);
                        break;
                    }
                case ScanningTargetType.Intune:
                    {
                        int intuneScanningTargetId = int.Parse(context.Request["UniqueInfo"]);
                        // Intune fills only CurrentInformation; no filter output is set.
                        CurrentInformation = IntuneConfigController.GetScanningTargetWithSchedule(intuneScanningTargetId, servername);
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks an edit handler from the numeric ScanningTarget parameter and writes its reply as
        /// JSON. Unlike AddScanningTargets there is no catch block, so a parse error or a handler's
        /// exception leaves this method before the log entry and the response write.
        /// </summary>
        private static void EditScanTarget()
        {
            var page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var js = new JsReturnObject();
            ScanningTargetType scanningTargetType = (ScanningTargetType)int.Parse(context.Request["ScanningTarget"]);
            switch (scanningTargetType)
            {
                case ScanningTargetType.ADDomain: js = EditActiveScanning(); break;
                case ScanningTargetType.Workgroup: js = EditWorkgroup(); break;
                case ScanningTargetType.IPRange: js = EditIprange(); break;
                case ScanningTargetType.AssetGroup: js = EditAssetGroups(1); break;
                case ScanningTargetType.AssetType: js = EditAssetGroups(2); break;
                case ScanningTargetType.Report: js = EditAssetGroups(3); break;
                case ScanningTargetType.WindowsComputer: js = EditScheduledscan(1); break;
                case ScanningTargetType.ADComputerPath: js = EditScheduledscan(2); break;
                case ScanningTargetType.ADUserOrGroupPath: js = Userscanning(); break;
                case ScanningTargetType.WindowsComputerEventlog: js = EditEventlogscan(1); break;
                case ScanningTargetType.ADPathEventlog: js = EditEventlogscan(2); break;
                case ScanningTargetType.AwsRegion: js = EditAwsRegion(); break;
                case ScanningTargetType.Office365: js = EditOffice365ScanningTarget(); break;
                case ScanningTargetType.Azure: js = EditAzureScanningTarget(); break;
                case ScanningTargetType.Intune: js = EditIntuneScanningTarget(); break;
            }
            // The log text uses the enum's description, and it is written whatever the handler's
            // reply says, including a reply with Error set.
            LoggingController.InsertLogItem((int)LogType.Edit, string.Format("Altered 'Scanning target' of type '{0}'. (Scanning target)", scanningTargetType.GetDescription()), User.Current());
            page.Response.Write(js.GetJson());
        }

        /// <summary>
        /// Sets one target's Enabled flag, picks the table by display text, then calls
        /// UpdateController.Update with that table's UpdateItem. A new kind of target needs both
        /// the write and the matching UpdateItem.
        /// </summary>
        private static void EnabledScanningTarget()
        {
            var context = HttpContext.Current;
            string ScanServer = context.Request["ScanServer"];
            string uniqueInfo = context.Request["UniqueInfo"];
            // Enabled is an int. The older tables receive it as given, while the controller
            // branches below treat only 1 as enabled.
            int Enabled = int.Parse(context.Request["Enabled"]);
            string targetName = context.Request["TargetName"].Trim();

            switch (targetName)
            {
                case "Active Directory Domain":
                    // For a domain, only the DNS name before "|||" is used as the key.
                    DB.ExecuteNonQuery("UPDATE tsysASDomains SET Enabled=@Enabled WHERE Domainname=@Domainname AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@Domainname", uniqueInfo.Split(new[] { "|||" }, StringSplitOptions.None)[0]), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.AsDomains);
                    break;
                case "Workgroup":
                    DB.ExecuteNonQuery("UPDATE tsysASWorkgroups SET Enabled=@Enabled WHERE Workgroup=@Workgroup AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@Workgroup", uniqueInfo), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.AsWorkgroups);
                    break;
                case "IP Range":
                    // As in GetScanTargetInformation, "start-end" gives the two keys of the range.
                    string[] range = context.Request["UniqueInfo"].Split('-');
                    DB.ExecuteNonQuery("UPDATE tsysIPScanRanges SET Enabled=@Enabled WHERE ipstart = @ipstart AND ipend=@ipend AND servername = @servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@ipstart", range[0]), DB.NewDBParameter("@ipend", range[1]), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.IpScanRanges);
                    break;
                case "Asset Group":
                case "Asset Type":
                case "Asset Report":
                    DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET Enabled=@Enabled WHERE AssetGroupScanID=@AssetGroupScanID AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@AssetGroupScanID", uniqueInfo), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.AssetGroupScan);
                    break;
                case "Windows Computer":
                case "Active Directory Computer Path":
                    DB.ExecuteNonQuery("UPDATE tsysAdsischedule SET Enabled=@Enabled WHERE ScheduleID=@ScheduleID AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@ScheduleID", uniqueInfo), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.ScheduledComputerScanning);
                    break;
                case "Active Directory User Path":
                    DB.ExecuteNonQuery("UPDATE tsysUserSchedule SET Enabled=@Enabled WHERE ScheduleID=@ScheduleID AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@ScheduleID", uniqueInfo), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.DomainUserScanning);
                    break;
                case "Windows Computer (Eventlog only)":
                case "Active Directory Path (Eventlog only)":
                    DB.ExecuteNonQuery("UPDATE tsyslogschedule SET Enabled=@Enabled WHERE ScheduleID=@ScheduleID AND servername=@servername", DB.NewDBParameter("@Enabled", Enabled), DB.NewDBParameter("@ScheduleID", uniqueInfo), DB.NewDBParameter("@servername", ScanServer));
                    UpdateController.Update(UpdateItem.LogSchedule);
                    break;
                case "AWS Region":
                    // Here and in the three branches below, UniqueInfo must be a numeric target
                    // id, and Enabled == 1 turns the int into a bool, so 0 or any other number
                    // disables.
                    AwsConfigController.EnableDisableScanningRegion(int.Parse(uniqueInfo), Enabled == 1);
                    UpdateController.Update(UpdateItem.AwsScanningRegions);
                    break;
                case "Office 365":
                    Office365ScanningTargetController.EnableDisableScanningTarget(int.Parse(uniqueInfo), Enabled == 1);
                    UpdateController.Update(UpdateItem.Office365ScanningTargets);
                    break;
                case "Azure":
                    AzureConfigController.EnableDisableScanningTarget(int.Parse(uniqueInfo), Enabled == 1);
                    UpdateController.Update(UpdateItem.AzureScanningTargets);
                    break;
                case "Intune":
                    IntuneConfigController.EnableDisableScanningTarget(int.Parse(uniqueInfo), Enabled == 1);
                    UpdateController.Update(UpdateItem.IntuneScanningTargets);
                    break;
            }
            // Logged after the switch even when the label matched no case.
            LoggingController.InsertLogItem((int)LogType.Edit, "Altered 'Enabled' checkbox in Scanning targets table. (Scanning targets)", User.Current());
        }

        /// <summary>
        /// On the first request of the page only, loads the option rows for the "type" parameter
        /// into OptionInformations, and for ActiveScanning also the site rows into SiteInformation.
        /// An unknown type leaves both ref arguments as they were.
        /// </summary>
        public static void LoadOptions(object sender, EventArgs e, ref DataTable OptionInformations, ref DataTable SiteInformation)
        {
            var context = HttpContext.Current;
            var thisPage = (Page)HttpContext.Current.Handler;

            // On a postback nothing is loaded.
            if (!thisPage.IsPostBack)
            {
                var optionType = context.Request["type"];
                if (optionType == "IPrange")
                {
                    // IprangeID must be numeric, or int.Parse throws.
                    int iprangeID = int.Parse(context.Request["IprangeID"]);
                    OptionInformations = DB.ExecuteDataset("SELECT * FROM tsysIPScanRanges WHERE IprangeID=@iprangeId", DB.NewDBParameter("@iprangeId", iprangeID));
                }
                else if (optionType == "AssetGroup")
                {
                    string assetGroupScanId = context.Request["AssetGroupScanID"];
                    OptionInformations = DB.ExecuteDataset("SELECT * FROM tsysAssetGroupScan WHERE AssetGroupScanID = @assetGroupScanId", DB.NewDBParameter("@assetGroupScanId", assetGroupScanId));
                }
                else if (optionType == "ActiveScanning")
                {
                    // This is the same "dnsname|||netbiosname" format and the same OU pattern
                    // as in GetScanTargetInformation.
                    string domainname = context.Request["Domain"].Split(new[] { "|||" }, StringSplitOptions.None)[0];
                    OptionInformations = DB.ExecuteDataset("SELECT * FROM tsysASOU WHERE OU like @ou AND OU NOT LIKE @childou AND Servername=@servername", DB.NewDBParameter("@ou", "%,dc=" + string.Join(",dc=", domainname.Split('.'))), DB.NewDBParameter("@childou", "%dc=%,dc=" + string.Join(",dc=", domainname.Split('.'))), DB.NewDBParameter("@servername", context.Request["Servername"]));
                    // The NetBIOS part after "|||" picks the sites, so Domain must contain the
                    // separator.
                    SiteInformation = DB.ExecuteDataset("SELECT * FROM tsysASSites WHERE Netbiosname=@netbiosname AND Servername=@servername", DB.NewDBParameter("@netbiosname", context.Request["Domain"].Split(new[] { "|||" }, StringSplitOptions.None)[1]), DB.NewDBParameter("@servername", context.Request["Servername"]));
                }
                else if (optionType == "azure")
                {
                    // The Azure options come from the target's stored filters, looked up by the
                    // numeric targetId.
                    int scanningTargetId = int.Parse(context.Request["targetId"]);
                    OptionInformations = AzureConfigController.GetAzureScanningTargetFilters(scanningTargetId);
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the target tables of one scan server, plus the server's Azure and Intune
        /// targets through their controllers, then calls Update once.
        /// </summary>
        internal static void EnableAllScanningTargets()
        {
            var context = HttpContext.Current;
            var servername = context.Request["Servername"];
            // Any disable parameter at all, even an empty one, makes enabled false. Only its
            // absence enables.
            var enabled = context.Request["disable"] == null;

            DB.ExecuteNonQuery("UPDATE tsysASDomains SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsysASWorkgroups SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsysIPScanRanges SET Enabled=@Enabled WHERE  servername = @servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsysAdsischedule SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsysUserSchedule SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            DB.ExecuteNonQuery("UPDATE tsyslogschedule SET Enabled=@Enabled WHERE servername=@servername", DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername));
            AzureConfigController.EnableDisableScanningTarget(servername, enabled);
            IntuneConfigController.EnableDisableScanningTarget(servername, enabled);

            // Update is called once, after all the writes, with one UpdateItem for each table or
            // controller changed above.
            UpdateController.Update(UpdateItem.AsDomains, UpdateItem.AsWorkgroups, UpdateItem.IpScanRanges, UpdateItem.AssetGroupScan, UpdateItem.ScheduledComputerScanning, UpdateItem.DomainUserScanning, UpdateItem.LogSchedule, UpdateItem.AzureScanningTargets, UpdateItem.IntuneScanningTargets);
        }
    }
}
