/*
 * These handlers mark scanning targets to be scanned right away. Each reads its arguments from the
 * current HTTP request, sets ScanNow=1 on the matching rows of a schedule or target table (or asks
 * a cloud config controller to do so), and then passes the matching UpdateItem to
 * UpdateController.Update. ScanningTargetScanNow flags one target, chosen by "type" and
 * "UniqueInfo", and writes no response. The other handlers flag every enabled row for the posted
 * server in one category and write a JsReturnObject as JSON, setting Error and Emsg if the update
 * threw. The Azure and Intune controller instances below are static, so all requests share them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers.Office365;
using GARTATRO.WS.Exclude;
using GARTATRO.Enums;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        /// <summary>
        /// Created once when the class is initialised and reused by every request, both by cases
        /// "14"/"15" and by ScanSpecificAssetType. The AWS and Office 365 controllers are called
        /// through their type names instead, so no instance is kept for them.
        /// </summary>
        private static AzureConfigController AzureConfigController { get; } = new AzureConfigController();
        private static IntuneConfigController IntuneConfigController { get; } = new IntuneConfigController();

        /// <summary>
        /// Flags a single target. There is no try/catch, so a missing argument or a non-numeric ID
        /// throws to the caller. Nothing is written to the response, so the client only sees
        /// whether the request succeeded.
        /// </summary>
        internal static void ScanningTargetScanNow()
        {
            var context = HttpContext.Current;

            //Grabbing POST Args
            var servername = context.Request["Servername"];
            var uniqueInfo = context.Request["UniqueInfo"];
            // When the request has no "type" value, the indexer gives null and ToString throws
            // before any table is touched.
            var type = context.Request["type"].ToString();

            // Values outside "1" to "15" match no case, so the method returns without changing
            // anything.
            switch (type)
            {
                // UniqueInfo for a domain can hold extra fields joined by "|||", and only the
                // first one is used as the domain name. For example, "corp.local|||x" splits into
                // ["corp.local", "x"] and matches Domainname "corp.local". A value with no
                // separator is used whole, and a null UniqueInfo throws at Split.
                case "1":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsysASDomains SET ScanNow=1 WHERE servername = @servername AND Domainname=@Domainname",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@Domainname", uniqueInfo.Split(new[] { "|||" }, StringSplitOptions.None)[0])
                       );
                    // Runs only after ExecuteNonQuery has returned without an exception, so the
                    // update item is reported after the row change has been written.
                    UpdateController.Update(UpdateItem.AsDomains);
                    break;
                // The workgroup name is taken from UniqueInfo as it is, with no "|||" split.
                case "2":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsysASWorkgroups SET ScanNow=1 WHERE servername = @servername AND Workgroup=@Workgroup",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@Workgroup", uniqueInfo)
                       );
                    UpdateController.Update(UpdateItem.AsWorkgroups);
                    break;
                // The IP range ID is bound as the raw request string, so any conversion to the
                // column type happens in the database rather than in this code.
                case "3":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsysIPScanRanges SET ScanNow=1 WHERE servername = @servername AND IprangeID=@IprangeID",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@IprangeID", uniqueInfo)
                       );
                    UpdateController.Update(UpdateItem.IpScanRanges);
                    break;
                // Cases "4", "5" and "6" run identical statements. The row is chosen by
                // AssetGroupScanID alone, with no Type filter, and int.Parse throws a
                // FormatException on a non-numeric UniqueInfo before the query runs.
                case "4":
                    //Calling database
                    DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE Servername = @Servername AND AssetGroupScanID=@AssetGroupScanID ",
                        DB.NewDBParameter("@Servername", servername),
                        DB.NewDBParameter("@AssetGroupScanID", int.Parse(uniqueInfo)));
                    UpdateController.Update(UpdateItem.AssetGroupScan);
                    break;
                case "5":
                    //Calling database
                    DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE Servername = @Servername AND AssetGroupScanID=@AssetGroupScanID ",
                        DB.NewDBParameter("@Servername", servername),
                        DB.NewDBParameter("@AssetGroupScanID", int.Parse(uniqueInfo)));
                    UpdateController.Update(UpdateItem.AssetGroupScan);
                    break;
                case "6":
                    //Calling database
                    DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE Servername = @Servername AND AssetGroupScanID=@AssetGroupScanID ",
                        DB.NewDBParameter("@Servername", servername),
                        DB.NewDBParameter("@AssetGroupScanID", int.Parse(uniqueInfo)));
                    UpdateController.Update(UpdateItem.AssetGroupScan);
                    break;
                // Types "7" and "8" both go to tsysAdsischedule. The bulk handlers separate these
                // rows by Scantype 1 and 2, but here the ScheduleID alone picks the row.
                case "7":
                case "8":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsysAdsischedule SET ScanNow=1 WHERE servername = @servername AND ScheduleID=@ScheduleID",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@ScheduleID", uniqueInfo)
                       );
                    UpdateController.Update(UpdateItem.ScheduledComputerScanning);
                    break;
                // User schedules are matched by ScheduleID and server. UniqueInfo is passed as a
                // string, as in cases "7" to "11".
                case "9":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsysUserSchedule SET ScanNow=1 WHERE servername = @servername AND ScheduleID=@ScheduleID",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@ScheduleID", uniqueInfo)
                       );
                    UpdateController.Update(UpdateItem.DomainUserScanning);
                    break;
                // Types "10" and "11" share tsyslogschedule and, like "7"/"8", rely only on
                // ScheduleID to find the row.
                case "10":
                case "11":
                    //Calling database
                    DB.ExecuteNonQuery(
                           "UPDATE tsyslogschedule SET ScanNow=1 WHERE servername = @servername AND ScheduleID=@ScheduleID",
                           DB.NewDBParameter("@servername", servername),
                           DB.NewDBParameter("@ScheduleID", uniqueInfo)
                       );
                    UpdateController.Update(UpdateItem.LogSchedule);
                    break;
                // For the cloud targets ("12" to "15"), servername is not used. The target is
                // named only by the numeric ID parsed from UniqueInfo, and the controller makes
                // the change.
                case "12":
                    AwsConfigController.SetScanNow(int.Parse(uniqueInfo));
                    UpdateController.Update(UpdateItem.AwsScanningRegions);
                    break;
                case "13":
                    Office365ScanningTargetController.SetScanNow(int.Parse(uniqueInfo));
                    UpdateController.Update(UpdateItem.Office365ScanningTargets);
                    break;
                case "14":
                    AzureConfigController.EnableScanNowOnScanningTarget(int.Parse(uniqueInfo));
                    UpdateController.Update(UpdateItem.AzureScanningTargets);
                    break;
                case "15":
                    IntuneConfigController.EnableScanNowOnScanningTarget(int.Parse(uniqueInfo));
                    UpdateController.Update(UpdateItem.IntuneScanningTargets);
                    break;
            }

            return;
        }
        /// <summary>
        /// Flags every enabled Active Scanning domain row for the posted server. The JSON reply has
        /// Error false unless the update or the UpdateController call threw.
        /// </summary>
        internal static void ScanActiveScanning()
        {
            // The handler cast sits outside the try block. If the current handler is not a Page,
            // the InvalidCastException escapes and no JSON reply is written.
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                // A server name that matches no enabled rows updates zero rows, and that is not
                // reported as an error.
                DB.ExecuteNonQuery(
                   "UPDATE tsysASDomains SET ScanNow=1 WHERE servername = @servername AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.AsDomains);
            }
            catch
            {
                // Any exception from the query or from UpdateController ends up here. Its details
                // are dropped and the client gets only this fixed message, which every bulk
                // handler in this class shares.
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// Same request, reply and error pattern as ScanActiveScanning, applied to the enabled
        /// workgroup rows of the posted server.
        /// </summary>
        internal static void ScanWorkgroup()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];

            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysASWorkgroups SET ScanNow=1 WHERE servername = @servername AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.AsWorkgroups);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// Flags all enabled IP scan ranges for the posted server and reports IpScanRanges. The
        /// reply is built the same way as in the other bulk handlers.
        /// </summary>
        internal static void ScanIPRange()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;


            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysIPScanRanges SET ScanNow=1 WHERE servername = @servername AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.IpScanRanges);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// tsysAssetGroupScan holds three kinds of rows told apart by Type. This handler flags only
        /// Type=1. ScanAssetType and ScanAssetReport use Type=2 and Type=3 and report the same
        /// AssetGroupScan item.
        /// </summary>
        internal static void ScanAssetGroup()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;


            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE servername = @servername AND Type=1 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.AssetGroupScan);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// Same as ScanAssetGroup but limited to enabled rows with Type=2, so rows of the other two
        /// types keep their ScanNow value.
        /// </summary>
        internal static void ScanAssetType()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE servername = @servername AND Type=2 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.AssetGroupScan);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }
        /// <summary>
        /// Flags the enabled Type=3 rows of tsysAssetGroupScan for the posted server. The rest of
        /// the flow matches ScanAssetGroup.
        /// </summary>
        internal static void ScanAssetReport()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysAssetGroupScan SET ScanNow=1 WHERE servername = @servername AND Type=3 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.AssetGroupScan);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }
        /// <summary>
        /// tsysAdsischedule rows are split by Scantype. This handler flags Scantype=1 and
        /// ScanComputerPath flags Scantype=2, and both report ScheduledComputerScanning.
        /// </summary>
        internal static void ScanWindowsComputer()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysAdsischedule SET ScanNow=1 WHERE servername = @servername AND Scantype=1 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.ScheduledComputerScanning);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// Flags the enabled Scantype=2 schedules, so Scantype=1 rows for the same server are left
        /// as they were.
        /// </summary>
        internal static void ScanComputerPath()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;


            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysAdsischedule SET ScanNow=1 WHERE servername = @servername AND Scantype=2 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.ScheduledComputerScanning);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// The user schedule query has no Scantype filter, so every enabled row for the server is
        /// flagged in one statement.
        /// </summary>
        internal static void ScanUserPath()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsysUserSchedule SET ScanNow=1 WHERE servername = @servername AND Enabled=1 ",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.DomainUserScanning);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }


        /// <summary>
        /// tsyslogschedule is split by Scantype in the same way as tsysAdsischedule. This handler
        /// takes Scantype=1 and ScanEventlogPath takes Scantype=2, and both report LogSchedule.
        /// </summary>
        internal static void ScanEventlogComputer()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsyslogschedule SET ScanNow=1 WHERE servername=@servername AND Scantype=1 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.LogSchedule);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }

        /// <summary>
        /// Flags the enabled Scantype=2 log schedules for the posted server, with the same reply
        /// handling as the other bulk handlers.
        /// </summary>
        internal static void ScanEventlogPath()
        {
            var Page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;

            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            try
            {

                DB.ExecuteNonQuery(
                   "UPDATE tsyslogschedule SET ScanNow=1 WHERE servername = @servername AND Scantype=2 AND Enabled=1",
                   DB.NewDBParameter("@servername", servername)
               );
                UpdateController.Update(UpdateItem.LogSchedule);
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }
            //Throw json
            Page.Response.Write(jsReturnObject.GetJson());

            return;
        }
        /// <summary>
        /// Flags all targets of one cloud platform for a server by passing the server name to that
        /// platform's controller. It is the only bulk handler that checks its arguments before
        /// acting.
        /// </summary>
        internal static void ScanSpecificAssetType()
        {
            var Page = (Page)HttpContext.Current.Handler;

            var context = HttpContext.Current;
            var jsReturnObject = new JsReturnObject();
            var servername = context.Request["Servername"];
            var assettype = context.Request["Assettype"];

            try
            {
                // Both Assettype and Servername must contain something other than whitespace.
                // Otherwise no controller is called and the reply carries the "Invalid parameters"
                // message.
                if (!string.IsNullOrWhiteSpace(assettype) && !string.IsNullOrWhiteSpace(servername))
                {
                    // Matching is exact and case-sensitive. A value such as "AWS" or "gcp" matches
                    // no case, so nothing is flagged, yet the reply still has Error false.
                    switch (assettype)
                    {
                        case "aws":
                            // Unlike case "12" of ScanningTargetScanNow, which flags one region by
                            // ID, this call is given the server name and covers all AWS targets
                            // for that server.
                            AwsConfigController.EnableScanNowOnAllAwsScanningTargets(servername);
                            UpdateController.Update(UpdateItem.AwsScanningRegions);
                            break;
                        case "azure":
                            AzureConfigController.EnableScanNowOnAllScanningTargets(servername);
                            UpdateController.Update(UpdateItem.AzureScanningTargets);
                            break;
                        case "intune":
                            IntuneConfigController.EnableScanNowOnAllScanningTargets(servername);
                            UpdateController.Update(UpdateItem.IntuneScanningTargets);
                            break;
                        case "office":
                            Office365ScanningTargetController.SetScanNowOnAllTargets(servername);
                            UpdateController.Update(UpdateItem.Office365ScanningTargets);
                            break;
                    }
                }
                else
                {
                    jsReturnObject.Error = true;
                    jsReturnObject.Emsg = "Invalid parameters provided with the request.";
                }
            }
            catch
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "Could not process this file. The file might not have the correct format or have no correct entries";
            }

            // Written after both the validation branch and the catch, so a reply is sent for
            // success, bad arguments and exceptions alike once the Page cast has succeeded.
            Page.Response.Write(jsReturnObject.GetJson());
        }
    }
}
