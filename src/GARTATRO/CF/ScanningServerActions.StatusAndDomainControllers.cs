/*
 * Handles requests for the scanning-server pages: it builds the scan-target status table,
 * maintains preferred domain controllers, reassigns scanning exclusions to scan servers and adds
 * AWS scanning regions. Each handler reads its input from the current HTTP request and fills a
 * JsReturnObject. Most handlers write that object's JSON to the current page's response;
 * AddAwsRegion returns it to its caller instead. Handlers that change stored settings call
 * UpdateController.Update with the matching UpdateItem and write a log entry through
 * LoggingController, attributed to User.Current(). Expected failures are raised as CustomException
 * so that they reach the client as a message without being written to the error log file.
 */
using HtmlAgilityPack;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers.Office365;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Extensions;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Office365;
using GARTATRO.WS.Exclude;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Web;
using System.Web.UI;
using System.Web.Caching;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        /// <summary>
        /// Builds one status row per scan target assigned to the server named in the "server"
        /// request field. It queries the database tables for domains, workgroups, IP ranges, asset
        /// group scans, ADSI, user and log schedules, then asks the AWS, Office 365, Azure and
        /// Intune controllers for their targets. Every row has six cells: a type code, the target's
        /// display value, a scan-now link or queue notice, the last-scan HTML, the encoded error
        /// text, and a final cell that is always the type code minus one.
        /// </summary>
        internal static void ScanMethodsStatus()
        {
            // Rows accumulate here across all eleven sources. If one source throws, the rows
            // already added are still sent along with the error flag.
            var e = new JsReturnObject();
            var sn = HttpContext.Current.Request["server"];
            // The cloud-target loops below show a last-scan time only when it is later than this
            // fixed cutoff. The database loops check for DBNull instead.
            var twoYearsAgo = new DateTime(2018, 9, 1);
            try
            {
                // Domain targets use type code 1. Their UniqueInfo in the scan link is the
                // URL-encoded domain name.
                foreach (DataRow row in DB.ExecuteDataset("Select Servername, Domainname, Netbiosname, Scannow, LastScanned, Enabled, ErrorText FROM tsysASDomains WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    // A NULL LastScanned leaves the cell empty rather than failing the DateTime
                    // cast.
                    if (row["LastScanned"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastScanned"];
                        // The date part follows the current user's preferred format and is
                        // followed by a 24-hour time. User.Current() is looked up again for every
                        // row.
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = "";
                    // A disabled target still gets its link, but the link carries a disabled
                    // attribute.
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    // The unique info and server name are URL-encoded inside an href whose
                    // separators are written as &amp; so the markup stays valid.
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=1&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["domainname"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["servername"].ToString()) + "'><img src = '../../images/scannow.png' width='10' height='10' />Scan now</a>";
                    // A pending ScanNow flag replaces the link with a plain "In scanning queue"
                    // label, so a target cannot be queued twice from this table.
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    var lastscanHtml = "<span class='lastScan'>" + lastscan + "</span>";
                    // ErrorText that is DBNull converts to an empty string, so only a real message
                    // turns the last-scan time red.
                    if (row["ErrorText"].ToString() != "") lastscanHtml = "<span class='lastScan' style='background-color:#ffffff;color:red;'>" + lastscan + "</span>";

                    // The display cell joins the encoded DNS name and NetBIOS name with "|||", so
                    // the client can split them again. Each part is encoded separately, so the
                    // separator survives encoding.
                    e.AddedRows.Add(new[]
                                        {
                                            "1",
                                            HttpUtility.HtmlEncode(row["Domainname"].ToString()) + "|||" + HttpUtility.HtmlEncode(row["Netbiosname"].ToString()),
                                            scanLink,
                                            lastscanHtml,
                                            HttpUtility.HtmlEncode(row["ErrorText"].ToString()),
                                            "0"
                                        });
                }

                // Workgroups use type code 2, and the workgroup name is their UniqueInfo.
                foreach (DataRow row in DB.ExecuteDataset("SELECT Workgroup,Servername,ScanNow,LastScanned, Enabled, ErrorText from TsysASWorkgroups WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastScanned"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastScanned"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    // Unlike the domain link, this image path is built from General.PathPrefix(),
                    // as are the links in all later loops.
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=2&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["Workgroup"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    var lastscanHtml = "<span class='lastScan'>" + lastscan + "</span>";
                    if (row["ErrorText"].ToString() != "") lastscanHtml = "<span class='lastScan' style='background-color:#ffffff;color:red;'>" + lastscan + "</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            "2",
                                            HttpUtility.HtmlEncode(row["workgroup"].ToString()),
                                            scanLink,
                                            lastscanHtml,
                                            HttpUtility.HtmlEncode(row["ErrorText"].ToString()),
                                            "1"
                                        });
                }
                
                // IP ranges use type code 3. Their UniqueInfo is the numeric IprangeID.
                foreach (DataRow row in DB.ExecuteDataset("SELECT Ipstart, Ipend, ScanNow, LastIPscan, Servername, Enabled, IprangeID FROM tsysIPScanRanges WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastIPscan"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastIPscan"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    // The cast to int expects IprangeID to come back from the database as an
                    // Int32.
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=3&amp;UniqueInfo=" + (int)row["IprangeID"] + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    // The display value is the start and end addresses joined by a hyphen. The
                    // error cell is always empty because this query reads no ErrorText.
                    e.AddedRows.Add(new[]
                                        {
                                            "3",
                                            row["Ipstart"] + "-" + row["Ipend"],
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            "",
                                            "2"
                                        });
                }

                // Asset group scans take their type code from the stored Type value.
                foreach (DataRow row in DB.ExecuteDataset("SELECT Servername, Type, AssetGroupScanID, ScanNow, LastAssetTypescan, Enabled, Servername FROM tsysAssetGroupScan WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastAssetTypescan"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastAssetTypescan"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    // The code is offset by 3, so a stored Type of 1 gives type code 4 and a final
                    // cell of 3. Type values that are not numeric make int.Parse throw, which ends
                    // the whole method in the catch block.
                    int type = 3 + int.Parse(row["Type"].ToString());

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + type + "&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["AssetGroupScanID"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            type.ToString(),
                                            row["assetGroupScanID"].ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            "",
                                            (2 + int.Parse(row["Type"].ToString())).ToString()
                                        });
                }

                // ADSI schedules offset their Scantype by 6. For example, a Scantype of 2 becomes
                // type code 8 with a final cell of 7.
                foreach (DataRow row in DB.ExecuteDataset("SELECT ScheduleID, Scantype, Enabled, LastScanned, ScanNow, Servername, ErrorText FROM tsysAdsischedule WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastScanned"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastScanned"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }
                    
                    int type = 6 + int.Parse(row["ScanType"].ToString());

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + type + "&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["ScheduleID"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    var lastscanHtml = "<span class='lastScan'>" + lastscan + "</span>";
                    if (row["ErrorText"].ToString() != "") lastscanHtml = "<span class='lastScan' style='background-color:#ffffff;color:red;'>" + lastscan + "</span>";


                    e.AddedRows.Add(new[]
                                        {
                                            type.ToString(),
                                            row["ScheduleID"].ToString(),
                                            scanLink,
                                            lastscanHtml,
                                            HttpUtility.HtmlEncode(row["ErrorText"].ToString()),
                                            (5 + int.Parse(row["ScanType"].ToString())).ToString()
                                        });
                }

                // User schedules have a single fixed type code, 9, with 8 in the final cell.
                foreach (DataRow row in DB.ExecuteDataset("SELECT ScheduleID, Enabled, LastScanned, ScanNow, Servername, ErrorText FROM tsysUserSchedule WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastScanned"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastScanned"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=9&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["ScheduleID"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    var lastscanHtml = "<span class='lastScan'>" + lastscan + "</span>";
                    if (row["ErrorText"].ToString() != "") lastscanHtml = "<span class='lastScan' style='background-color:#ffffff;color:red;'>" + lastscan + "</span>";


                    e.AddedRows.Add(new[]
                                        {
                                            "9",
                                            row["ScheduleID"].ToString(),
                                            scanLink,
                                            lastscanHtml,
                                            HttpUtility.HtmlEncode(row["ErrorText"].ToString()),
                                            "8"
                                        });
                }

                // Log schedules offset Scantype by 9, so a Scantype of 1 gives type code 10 and a
                // final cell of 9. The error cell is always empty because this query reads no
                // ErrorText.
                foreach (DataRow row in DB.ExecuteDataset("SELECT ScheduleID, Scantype, Enabled, LastScanned, ScanNow, Servername FROM tsyslogschedule WHERE Servername = @servername", DB.NewDBParameter("@servername", sn)).Rows)
                {
                    var lastscan = "";
                    if (row["LastScanned"] != DBNull.Value)
                    {
                        var time = (DateTime)row["LastScanned"];
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    int type = 9 + int.Parse(row["Scantype"].ToString());

                    var disable = "";
                    if (!Utils.FixDbNull<bool>(row["Enabled"])) disable = "disabled=disabled";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + type + "&amp;UniqueInfo=" + HttpUtility.UrlEncode(row["ScheduleID"].ToString()) + "&amp;Servername=" + HttpUtility.UrlEncode(row["Servername"].ToString()) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (Utils.FixDbNull<bool>(row["ScanNow"])) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            type.ToString(),
                                            row["ScheduleID"].ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            "",
                                            (8 + int.Parse(row["Scantype"].ToString())).ToString()
                                        });
                }

                // From here on, targets come from controller methods filtered by the server name
                // rather than from direct queries. Their scan links reuse the request's server
                // name, not a stored column.
                foreach (AwsScanningRegion region in AwsConfigController.GetAllScanningRegions(sn))
                {
                    var lastscan = "";
                    // Lastscanned here is a plain DateTime. Any value at or before the cutoff,
                    // such as an unset default, is shown as never scanned.
                    if (region.Lastscanned > twoYearsAgo)
                    {
                        var time = region.Lastscanned;
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    // The cloud loops write the disabled attribute with quoted syntax; the result
                    // in the link is the same.
                    var disable = region.Enabled ? "" : "disabled='disabled'";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=12&amp;UniqueInfo=" + region.ScanningRegionId + "&amp;Servername=" + HttpUtility.UrlEncode(sn) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (region.ScanNow) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    // AWS regions are type code 12, keyed by ScanningRegionId.
                    e.AddedRows.Add(new[]
                                        {
                                            "12",
                                            region.ScanningRegionId.ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            HttpUtility.HtmlEncode(region.ErrorText),
                                            "11"
                                        });
                }

                // Office 365 targets are type code 13, keyed by ScanningTargetId.
                foreach (Office365ScanningTarget target in Office365ScanningTargetController.GetAllScanningTargets(sn))
                {
                    var lastscan = "";
                    if (target.Lastscanned > twoYearsAgo)
                    {
                        var time = target.Lastscanned;
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = target.Enabled ? "" : "disabled='disabled'";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=13&amp;UniqueInfo=" + target.ScanningTargetId + "&amp;Servername=" + HttpUtility.UrlEncode(sn) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (target.ScanNow) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            "13",
                                            target.ScanningTargetId.ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            HttpUtility.HtmlEncode(target.ErrorText),
                                            "12"
                                        });
                }

                // Azure targets are type code 14, keyed by ScanningTargetId.
                foreach (AzureScanningTarget target in AzureConfigController.GetAllScanningTargets(sn))
                {
                    var lastscan = "";
                    if (target.Lastscanned > twoYearsAgo)
                    {
                        var time = target.Lastscanned;
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = target.Enabled ? "" : "disabled='disabled'";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=14&amp;UniqueInfo=" + target.ScanningTargetId + "&amp;Servername=" + HttpUtility.UrlEncode(sn) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (target.ScanNow) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            "14",
                                            target.ScanningTargetId.ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            HttpUtility.HtmlEncode(target.ErrorText),
                                            "13"
                                        });
                }

                // Intune targets are type code 15 and are keyed by their Id property.
                foreach (IntuneScanningTarget target in IntuneConfigController.GetAllScanningTargets(sn))
                {
                    var lastscan = "";
                    if (target.Lastscanned > twoYearsAgo)
                    {
                        var time = target.Lastscanned;
                        lastscan = time.ToString(User.Current().DateFormat) + " " + time.ToString("HH:mm");
                    }

                    var disable = target.Enabled ? "" : "disabled='disabled'";
                    var scanLink = "<a class='btn scannow scanbtn' " + disable + " href='ScanningServerActions.aspx?action=scantargetnow&amp;type=15&amp;UniqueInfo=" + target.Id + "&amp;Servername=" + HttpUtility.UrlEncode(sn) + "'><img src = '" + General.PathPrefix() + "images/scannow.png' width='10' height='10' />Scan now</a>";
                    if (target.ScanNow) scanLink = "<span class='lastScan'>In scanning queue</span>";

                    e.AddedRows.Add(new[]
                                        {
                                            "15",
                                            target.Id.ToString(),
                                            scanLink,
                                            "<span class='lastScan'>" + lastscan + "</span>",
                                            HttpUtility.HtmlEncode(target.ErrorText),
                                            "14"
                                        });
                }
            }
            catch (Exception ex)
            {
                // Only the exact CustomException type skips the log file; any other exception,
                // including a subclass of CustomException, is logged before its message is
                // returned.
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex);
                e.Error = true;
                e.Emsg = ex.Message;
            }

            // The JSON is written whether or not an error occurred, so the client always gets a
            // reply it can parse.
            var page = (Page)HttpContext.Current.Handler;
            page.Response.Write(e.GetJson());
        }

        /// <summary>
        /// Serves both the add and the edit actions for a preferred domain controller. The posted
        /// "action" field selects an INSERT or an UPDATE. On success it returns the saved row with
        /// its edit and delete links.
        /// </summary>
        private static void AddOrEditPrefDomainController()
        {
            var context = (Page)HttpContext.Current.Handler;
            var e = new JsReturnObject();
            // This parse is outside any try block, so a missing or non-numeric id throws out of
            // the method without a JSON reply.
            var id = int.Parse(context.Request["id"]);
            var dns = context.Request["dns"];
            var netbios = context.Request["netbios"];
            var servername = context.Request["servername"];

            // Duplicate check: a NetBIOS name may appear only once per scan server. The row being
            // edited is excluded by its own ID, so saving an unchanged record does not count as a
            // clash with itself.
            if (DB.ExecuteDataset("SELECT * FROM tsysDomainControllers WHERE DomainNetbios = @netbios AND DomainControllerID <> @id AND Servername = @servername", DB.NewDBParameter("@netbios", netbios), DB.NewDBParameter("@id", id), DB.NewDBParameter("@servername", servername)).Rows.Count <= 0)
            {
                if (context.Request["action"] == "AddPreferredDomainController")
                {
                    var httpcont = HttpContext.Current;
                    // ExecuteInsert overwrites id with the new row's key, so the returned table
                    // row carries the real ID rather than the posted one.
                    DB.ExecuteInsert("INSERT INTO tsysDomainControllers (DomainControllerDns, DomainNetbios, ServerName) VALUES (@dns, @netbios, @servername)", out id, DB.NewDBParameter("@dns", dns), DB.NewDBParameter("@netbios", netbios), DB.NewDBParameter("@servername", servername));
                    LoggingController.InsertLogItem(2, "Added preferred domain controller: '" + httpcont.Request["dns"] + "'. (Active Directory Preferred Domain Controller)", User.Current());
                }
                else if (context.Request["action"] == "EditPreferredDomainController")
                {
                    // An edit changes only the DNS and NetBIOS names. The server a controller
                    // belongs to is never moved, even though the duplicate check used the posted
                    // server name.
                    DB.ExecuteNonQuery("UPDATE tsysDomainControllers SET DomainControllerDns = @DomainControllerDns, DomainNetbios = @DomainNetbios WHERE DomainControllerID = @DomainControllerID", DB.NewDBParameter("@DomainControllerDns", dns), DB.NewDBParameter("@DomainNetbios", netbios), DB.NewDBParameter("@DomainControllerID", id));
                    LoggingController.InsertLogItem(1, "Altered preferred domain controller. (Active Directory Preferred Domain Controller)", User.Current());
                }

                // The returned cells are: ID, encoded DNS name, encoded NetBIOS name, edit link,
                // delete link. The client finds the links through their class and rel markers.
                e.AddedRows.Add(new[]{id.ToString(),
                                HttpUtility.HtmlEncode(dns),
                                HttpUtility.HtmlEncode(netbios),
                                "<a href='#' class='editPrefDomainController'><img src='" + General.PathPrefix() + "images/edit.png' width='16' height='16'/></a>",
                                "<a href='#' class='table-action-deletelink' rel='delPrefDomainController'><img src='" + General.PathPrefix() + "images/delete16.png' width='16' height='16'/></a>"});

                // Notifies listeners that domain controllers changed, and only after the write has
                // been done.
                UpdateController.Update(UpdateItem.DomainControllers);
            }
            else
            {
                e.Error = true;
                // The duplicate case writes nothing and skips the update notice.
                e.Emsg = "A Preferred Domain Controller with this netbios already exists for this scanserver.";
            }
            context.Response.Write(e.GetJson());
        }

        /// <summary>
        /// Loads one domain controller by the posted id into the caller's variable through the ref
        /// parameter. If no row matches, Rows[0] throws instead of leaving the variable unset.
        /// </summary>
        private static void LoadEditPrefDomainController(ref DataRow currentDomainController)
        {
            var context = (Page)HttpContext.Current.Handler;
            currentDomainController = DB.ExecuteDataset("SELECT TOP 1 * FROM tsysDomainControllers WHERE DomainControllerID = @id", DB.NewDBParameter("@id", context.Request["id"])).Rows[0];
        }

        /// <summary>
        /// Deletes a controller by the posted id. The "dns" field is used only in the log message,
        /// so the client must send it for the log entry to name the controller.
        /// </summary>
        private static void DeletePrefDomainController()
        {
            var httpcont = HttpContext.Current;
            var context = (Page)HttpContext.Current.Handler;
            DB.ExecuteNonQuery("DELETE FROM tsysDomainControllers WHERE DomainControllerID = @DomainControllerID", DB.NewDBParameter("@DomainControllerID", context.Request["id"]));
            UpdateController.Update(UpdateItem.DomainControllers);
            LoggingController.InsertLogItem(3, "Deleted preferred domain controller: '" + httpcont.Request["dns"] + "'. (Active Directory Preferred Domain Controller)", User.Current());
        }

        /// <summary>
        /// Reassigns one scanning exclusion to the scan servers ticked in the form. It deletes
        /// every existing row for that target, in whichever exclusion table the "type" field
        /// selects, and then inserts one row per selected server with that server's comment.
        /// </summary>
        private static void ChangeExclusionServers()
        {
            var context = HttpContext.Current;
            var e = new JsReturnObject();

            try
            {
                // All known scan servers are read so that the form can be checked for a checkbox
                // named "server" followed by each server's name.
                var scanservers = DB.ExecuteDataset("SELECT ServerName FROM tsysASServers");
                var type = context.Request["type"];
                var target = context.Request["target"];
                // Asset type exclusions are posted by type name but stored by AssetType value, so
                // the name is translated first. The rest of the method uses the stored value.
                if (type == "3") target = DB.ExecuteScalar("SELECT AssetType FROM tsysAssetTypes WHERE AssetTypename = @assettypename", DB.NewDBParameter("@assettypename", target)).ToString();

                var selectedScanServers = new List<string>();
                foreach (DataRow row in scanservers.Rows)
                    if (context.Request["server" + row["ServerName"]] == "on")
                        selectedScanServers.Add(row["ServerName"].ToString());

                // Stopping here prevents the delete below from removing the exclusion from every
                // server without adding it back anywhere.
                if (selectedScanServers.Count == 0)
                    throw new Exception("* No scanserver selected.");

                string tablename = "";
                string column = "";

                // Type codes map to tables and key columns: 1 is asset names, 2 is domains, 3 is
                // asset types and 4 is IP addresses. The table and column names are joined into
                // the SQL text, so they come only from this switch, while the target value itself
                // stays a parameter.
                switch (type)
                {
                    case "1":
                        tablename = "TsysDonotscan";
                        column = "AssetName";
                        break;
                    case "2":
                        tablename = "tsysDomainExclude";
                        column = "DomainName";
                        break;
                    case "3":
                        tablename = "tsysAssetTypeExclude";
                        column = "AssetType";
                        break;
                    case "4":
                        tablename = "tsysIPExclude";
                        column = "IPAddress";
                        break;
                }

                // Deleting across all servers first means servers that were unticked lose the
                // exclusion, and re-ticked servers do not end up with duplicate rows.
                DB.ExecuteNonQuery("DELETE FROM " + tablename + " WHERE " + column + " = @target", DB.NewDBParameter("@target", target));

                foreach (var row in selectedScanServers)
                {
                    // Each server's comment comes from a field named "comment" followed by that
                    // server's name, so every server can keep its own comment.
                    DB.ExecuteNonQuery("INSERT INTO " + tablename + " (" + column + ", Comment, ServerName) VALUES(@targetname, @comment,@servername)",
                                       DB.NewDBParameter("@targetname", target),
                                       DB.NewDBParameter("@comment", context.Request["comment" + row]),
                                       DB.NewDBParameter("@servername", row));
                }

                // The change notice and log text match the exclusion type, so only the affected
                // list is refreshed.
                switch (type)
                {
                    case "1":
                        UpdateController.Update(UpdateItem.DoNotScan);
                        LoggingController.InsertLogItem(2, "Changed exclusion scanservers of type 'Windows computer'. (Scanning exclusions)", User.Current());
                        break;
                    case "2":
                        UpdateController.Update(UpdateItem.DomainExclusions);
                        LoggingController.InsertLogItem(2, "Changed exclusion scanservers of type 'Domain exclusion'. (Scanning exclusions)", User.Current());
                        break;
                    case "3":
                        UpdateController.Update(UpdateItem.AssetTypeExclusions);
                        LoggingController.InsertLogItem(2, "Changed exclusion scanservers of type 'Assettype exclusion'. (Scanning exclusions)", User.Current());
                        break;
                    case "4":
                        UpdateController.Update(UpdateItem.IpExcluxions);
                        LoggingController.InsertLogItem(2, "Changed exclusion scanservers of type 'IP Address exclusion'. (Scanning exclusions)", User.Current());
                        break;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch logs nothing to file; the message, such as
                // the "No scanserver selected" text, is only returned to the client.
                e.Error = true;	
		        e.Emsg = ex.Message;
            }
            var page = (Page)HttpContext.Current.Handler;
            page.Response.Write(e.GetJson());
        }
        
        /// <summary>
        /// Creates one AWS scanning region per selected region ID for a server. All regions share
        /// the posted description, enabled flag and schedule. The JsReturnObject is returned to the
        /// caller rather than written to the response.
        /// </summary>
        private static JsReturnObject AddAwsRegion()
        {
            var context = HttpContext.Current;
            var e = new JsReturnObject();
            try
            {
                var servername = HttpUtility.UrlDecode(context.Request["servername"]);
                // An empty selection is rejected as a CustomException before any parsing, so it is
                // reported to the client but not logged.
                if (string.IsNullOrEmpty(context.Request["awsregions"])) throw new CustomException("No region selected.");

                // Empty entries are dropped, so "3,,5" yields the two IDs "3" and "5".
                string[] regions = context.Request["awsregions"].Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // If "0" is among the choices, it replaces the whole selection. For example,
                // "3,0,5" becomes just "0" and only one region is added.
                if (regions.Contains("0")) regions = new [] {"0"};

                var description = context.Request["description"];
                // Descriptions longer than 1000 characters are rejected, so 1000 is accepted and
                // 1001 is not. A null or blank description passes this check.
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000) throw new CustomException("The allowed max. charachters of the description field is 1000.");

                // Like the other checkbox fields, the enabled flag is true only when the box
                // posted "on".
                var enabled = context.Request["enabledcheck"] == "on";

                // The schedule is read from the request once, and the same schedule is attached to
                // every region added below.
                var schedule = GetscanScheduleFromRequest(context);

                foreach (var r in regions)
                {
                    // A non-numeric entry makes int.Parse throw a FormatException, which is logged
                    // to file because it is not a CustomException.
                    var regionId = int.Parse(r);
                    var result = AwsConfigController.AddScanningRegion(new AwsScanningRegion { Servername = servername, Description = description, Enabled = enabled, RegionId = regionId, Schedule = schedule });
                    // AddScanningRegion returns the new region's ID; a value below 1 means the
                    // insert failed. Regions added in earlier passes of this loop stay saved.
                    if (result < 1) throw new CustomException("A database error occurred.");

                    // The update notice, log entry and credential mapping run once per region,
                    // right after that region is stored.
                    UpdateController.Update(UpdateItem.AwsScanningRegions);
                    var regioname = AwsConfigController.GetAwsRegionForRegionId(regionId).Name;
                    LoggingController.InsertLogItem(2, "Added Aws scanning region for '" + regioname + "'. (Scanning targets)", User.Current());
                    // The returned ID is used as the key for the region's AWS credential mapping.
                    CredentialMappingsController.UpdateMapping(CredentialMappingType.Aws, result.ToString());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof (CustomException)) ErrorLogging.LogToFile(ex);
                e.Error = true;
                e.Emsg = ex.Message;
                // On failure, a single row is added holding the encoded "originalvalue" field, so
                // the client can put back what it had shown before.
                e.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            return e;
        }
    }
}
