/*
 * Handles scanning-server form posts for weekly scan schedules, batch scan targets, the scan
 * queue, uploaded target lists and asset-group scan targets. Each method reads its inputs straight
 * from the current request and writes to the database through DB. Most answer by writing JSON from
 * a JsReturnObject, while GetText answers with a script or a redirect. Methods that change
 * schedules or asset-group targets call UpdateController.Update with the matching item after the
 * database write. Per-target failures are gathered into HTML-encoded messages rather than ending
 * the request, so one bad line does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using GARTATRO.Enums;

namespace GARTATRO.CF
{
    using System.IO;
    using System.Web.UI.WebControls.WebParts;

    using GARTATRO.Controllers;
    using GARTATRO.Exceptions;
    using GARTATRO.Models;
    using GARTATRO.WS.Exclude;

    public static partial class ScanningServerActions
    {
        /// <summary>
        /// Saves the weekly schedule posted from a schedule form into one of four tables chosen by
        /// ttype; an unknown or missing ttype writes nothing and calls no update.
        /// </summary>
        private static void SaveToDB()
        {
            var context = HttpContext.Current;

            // The server name arrives URL-encoded and is decoded before it is used as part of the
            // IP range key.
            var servername = HttpUtility.UrlDecode(context.Request["servername"]);

            // Column names are spliced in from these constants, so each UPDATE reads Day1 = @day1
            // … Recurring=@recurring, Waittime=@waittime exactly as if written literally.
            const string recurringString = "Recurring";
            const string waittimeString = "Waittime";
            const string day1String = "Day1";
            const string day2String = "Day2";
            const string day3String = "Day3";
            const string day4String = "Day4";
            const string day5String = "Day5";
            const string day6String = "Day6";
            const string day7String = "Day7";

            // A checkbox counts as set only when its value is exactly "on"; absent or any other
            // value gives 0, e.g. chMon=on with chTue missing gives Day1=1, Day2=0.
            var chmon = context.Request["chMon"] == "on" ? 1 : 0;
            var chtue = context.Request["chTue"] == "on" ? 1 : 0;
            var chwed = context.Request["chWed"] == "on" ? 1 : 0;
            var chthu = context.Request["chThu"] == "on" ? 1 : 0;
            var chfri = context.Request["chFri"] == "on" ? 1 : 0;
            var chsat = context.Request["chSat"] == "on" ? 1 : 0;
            var chsun = context.Request["chSun"] == "on" ? 1 : 0;
            var chrecurring = (context.Request["chRecurring"] ?? "") == "on" ? 1 : 0;

            // Day times are stored as the raw posted strings, null when a field is absent; no
            // format check is made here.
            var txtmon = context.Request["txtMon"];
            var txttue = context.Request["txtTue"];
            var txtwed = context.Request["txtWed"];
            var txtthu = context.Request["txtThu"];
            var txtfri = context.Request["txtFri"];
            var txtsat = context.Request["txtSat"];
            var txtsun = context.Request["txtSun"];
            // The wait time is read from txtRecurringg and falls back to an empty string when
            // absent.
            var txtrecurring = context.Request["txtRecurringg"] ?? "";

            // Minutes is 1 only when minhour is exactly "Minutes"; any other unit choice is stored
            // as 0.
            var intminute = (context.Request["minhour"] ?? "") == "Minutes" ? 1 : 0;

            switch (context.Request["ttype"])
            {
                // IP ranges have no single id, so the row is matched on server, start and end
                // together; only this case and AssetGroup also write Minutes, Recurring and
                // Waittime.
                case "IPrange":
                    {
                        var ipstart = context.Request["ipstart"];
                        var ipend = context.Request["ipend"];
                        DB.ExecuteNonQuery(
                            "UPDATE tsysIPScanRanges SET " + day1String + " = @day1, " + day2String + " = @day2, " + day3String + " = @day3, " + day4String + " = @day4, " + day5String + " = @day5, " + day6String
                            + " = @day6, " + day7String + " = @day7,\n"
                            + "                             Day1time=@day1time,Day2time=@day2time,Day3time=@day3time,Day4time=@day4time,Day5time=@day5time,Day6time=@day6time,Day7time=@day7time, Minutes=@minutes, \n"
                            + "                             "
                            + recurringString + "=@recurring, " + waittimeString + "=@waittime WHERE Servername = @servername AND Ipstart = @ipstart AND Ipend = @ipend", 
                            DB.NewDBParameter("@servername", servername), 
                            DB.NewDBParameter("@ipstart", ipstart), 
                            DB.NewDBParameter("@ipend", ipend), 
                            DB.NewDBParameter("@day1", chmon), 
                            DB.NewDBParameter("@day2", chtue), 
                            DB.NewDBParameter("@day3", chwed), 
                            DB.NewDBParameter("@day4", chthu), 
                            DB.NewDBParameter("@day5", chfri), 
                            DB.NewDBParameter("@day6", chsat), 
                            DB.NewDBParameter("@day7", chsun), 
                            DB.NewDBParameter("@day1time", txtmon), 
                            DB.NewDBParameter("@day2time", txttue), 
                            DB.NewDBParameter("@day3time", txtwed), 
                            DB.NewDBParameter("@day4time", txtthu), 
                            DB.NewDBParameter("@day5time", txtfri), 
                            DB.NewDBParameter("@day6time", txtsat), 
                            DB.NewDBParameter("@day7time", txtsun), 
                            DB.NewDBParameter("@minutes", intminute), 
                            DB.NewDBParameter("@recurring", chrecurring), 
                            DB.NewDBParameter("@waittime", txtrecurring));

                        // Called after the row is written, with the update item that matches the
                        // table just changed.
                        UpdateController.Update(UpdateItem.IpScanRanges);
                        break;
                    }
                case "Adsischedule":
                    {
                        // Int32.Parse throws before any write if ScheduleID is missing or not a
                        // number, and the exception is not caught here.
                        var scheduleId = Int32.Parse(context.Request["ScheduleID"]);
                        DB.ExecuteNonQuery(
                            "UPDATE tsysAdsischedule SET " + day1String + " = @day1, " + day2String + " = @day2, " + day3String + " = @day3, " + day4String + " = @day4, " + day5String + " = @day5, " + day6String
                            + " = @day6, " + day7String + " = @day7,\n"
                            + "                                   Day1time=@day1time,Day2time=@day2time,Day3time=@day3time,Day4time=@day4time,Day5time=@day5time,Day6time=@day6time,Day7time=@day7time\n"
                            + "                                   WHERE ScheduleID = @scheduleId", 
                            DB.NewDBParameter("@scheduleId", scheduleId), 
                            DB.NewDBParameter("@day1", chmon), 
                            DB.NewDBParameter("@day2", chtue), 
                            DB.NewDBParameter("@day3", chwed), 
                            DB.NewDBParameter("@day4", chthu), 
                            DB.NewDBParameter("@day5", chfri), 
                            DB.NewDBParameter("@day6", chsat), 
                            DB.NewDBParameter("@day7", chsun), 
                            DB.NewDBParameter("@day1time", txtmon), 
                            DB.NewDBParameter("@day2time", txttue), 
                            DB.NewDBParameter("@day3time", txtwed), 
                            DB.NewDBParameter("@day4time", txtthu), 
                            DB.NewDBParameter("@day5time", txtfri), 
                            DB.NewDBParameter("@day6time", txtsat), 
                            DB.NewDBParameter("@day7time", txtsun));
                        UpdateController.Update(UpdateItem.ScheduledComputerScanning);
                        break;
                    }
                case "userschedule":
                    {
                        // Same shape as Adsischedule but against tsysUserSchedule; neither
                        // schedule table gets Minutes, Recurring or Waittime.
                        var scheduleId = Int32.Parse(context.Request["ScheduleID"]);
                        DB.ExecuteNonQuery(
                            "UPDATE tsysUserSchedule SET " + day1String + " = @day1, " + day2String + " = @day2, " + day3String + " = @day3, " + day4String + " = @day4, " + day5String + " = @day5, " + day6String
                            + " = @day6, " + day7String + " = @day7,\n"
                            + "                                   Day1time=@day1time,Day2time=@day2time,Day3time=@day3time,Day4time=@day4time,Day5time=@day5time,Day6time=@day6time,Day7time=@day7time\n"
                            + "                                   WHERE ScheduleID = @scheduleId", 
                            DB.NewDBParameter("@scheduleId", scheduleId), 
                            DB.NewDBParameter("@day1", chmon), 
                            DB.NewDBParameter("@day2", chtue), 
                            DB.NewDBParameter("@day3", chwed), 
                            DB.NewDBParameter("@day4", chthu), 
                            DB.NewDBParameter("@day5", chfri), 
                            DB.NewDBParameter("@day6", chsat), 
                            DB.NewDBParameter("@day7", chsun), 
                            DB.NewDBParameter("@day1time", txtmon), 
                            DB.NewDBParameter("@day2time", txttue), 
                            DB.NewDBParameter("@day3time", txtwed), 
                            DB.NewDBParameter("@day4time", txtthu), 
                            DB.NewDBParameter("@day5time", txtfri), 
                            DB.NewDBParameter("@day6time", txtsat), 
                            DB.NewDBParameter("@day7time", txtsun));
                        UpdateController.Update(UpdateItem.DomainUserScanning);
                        break;
                    }
                case "AssetGroup":
                    {
                        // AssetGroupScanID is passed on as the raw request string without parsing.
                        var assetgroupscanid = context.Request["AssetGroupScanID"];
                        DB.ExecuteNonQuery(
                            "UPDATE tsysAssetGroupScan SET " + day1String + " = @day1, " + day2String + " = @day2, " + day3String + " = @day3, " + day4String + " = @day4, " + day5String + " = @day5, " + day6String
                            + " = @day6, " + day7String + " = @day7,\n"
                            + "                             Day1time=@day1time,Day2time=@day2time,Day3time=@day3time,Day4time=@day4time,Day5time=@day5time,Day6time=@day6time,Day7time=@day7time, Minutes=@minutes, \n"
                            + "                             "
                            + recurringString + "=@recurring, " + waittimeString + "=@waittime WHERE AssetGroupScanID=@assetGroupScanId", 
                            DB.NewDBParameter("@assetGroupScanId", assetgroupscanid), 
                            DB.NewDBParameter("@day1", chmon), 
                            DB.NewDBParameter("@day2", chtue), 
                            DB.NewDBParameter("@day3", chwed), 
                            DB.NewDBParameter("@day4", chthu), 
                            DB.NewDBParameter("@day5", chfri), 
                            DB.NewDBParameter("@day6", chsat), 
                            DB.NewDBParameter("@day7", chsun), 
                            DB.NewDBParameter("@day1time", txtmon), 
                            DB.NewDBParameter("@day2time", txttue), 
                            DB.NewDBParameter("@day3time", txtwed), 
                            DB.NewDBParameter("@day4time", txtthu), 
                            DB.NewDBParameter("@day5time", txtfri), 
                            DB.NewDBParameter("@day6time", txtsat), 
                            DB.NewDBParameter("@day7time", txtsun), 
                            DB.NewDBParameter("@minutes", intminute), 
                            DB.NewDBParameter("@recurring", chrecurring), 
                            DB.NewDBParameter("@waittime", txtrecurring));
                        UpdateController.Update(UpdateItem.AssetGroupScan);
                        break;
                    }
            }
        }

        /// <summary>
        /// Checks each posted target line for its estimated scan time and reports the flagged
        /// lines; no scan target is stored here.
        /// </summary>
        private static void BatchScanning()
        {
            var page = (Page)HttpContext.Current.Handler;

            var context = HttpContext.Current;

            var linesAssoc = (from l in Regex.Replace(context.Request["scanningtext"], @"[^\S\r\n]+", "").Split(new[] { "\r\n", "\n", ",", ";" }, StringSplitOptions.None) select l).Distinct().ToList<string>();

            var servername = context.Request["scanningserver"];
            // Collects warning lines for ranges whose estimate is flagged; these are replaced by
            // the failure list if any line threw.
            var error = string.Empty;

            var jsonObject = new JsReturnObject();
            var rows = new List<string>();

            foreach (var target in linesAssoc)
            {
                if (!String.IsNullOrWhiteSpace(target))
                {
                    try
                    {
                        // A line is checked as a range when it contains '-' and as a subnet when
                        // it contains '/'. A line with both is checked both ways, and a plain
                        // address matches neither and is skipped.
                        var startEnd = target.Split(new[] { '-' });
                        var subnet = target.Split(new[] { '/' });

                        if (startEnd.Length > 1)
                        {
                            // Only the first two parts of a range are used. The estimate comes
                            // back comma-separated: index 0 is the time shown, index 1 a colour
                            // compared with #FF0000 to flag it, and index 2 the label put before
                            // the message.
                            var scantime = GetScanTime(startEnd[0], startEnd[1], 4, servername).Split(',');
                            if (scantime[1] == "#FF0000")
                            {
                                error = error + HttpUtility.HtmlEncode(scantime[2]) + ": The estimated time frame to scan this ip range is: " + HttpUtility.HtmlEncode(scantime[0]) + "<br />";
                            }
                        }

                        if (subnet.Length > 1)
                        {
                            var scantime = GetSubnetTime(subnet[0], Int32.Parse(subnet[1]), servername).Split(',');
                            if (scantime[1] == "#FF0000")
                            {
                                error = error + HttpUtility.HtmlEncode(scantime[2]) + ": The estimated time frame to scan this ip range is: " + HttpUtility.HtmlEncode(scantime[0]) + "<br />";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing line is reported with its text and the exception message, both
                        // HTML-encoded because the reply is shown as HTML.
                        rows.Add(HttpUtility.HtmlEncode(target) + ": " + HttpUtility.HtmlEncode(ex.Message));
                    }
                }

                // This sits inside the loop but outside the blank check, so one log entry is
                // written per distinct line, blank ones included.
                LoggingController.InsertLogItem((int)LogType.BatchScanning, "Batch scanned targets. (Batch scanning)", User.Current());
            }

            // Any failed line turns the reply into an error, and its messages replace the time
            // warnings gathered so far.
            if (rows.Count > 0)
            {
                error = String.Join("<br />", rows);
                jsonObject.Error = true;
            }

            jsonObject.Emsg = error;
            page.Response.Write(jsonObject.GetJson());
        }

        /// <summary>
        /// Adds each posted target to tsysscanqueue for the given server, as either a ping or a
        /// port scan job.
        /// </summary>
        private static void InsertIntoScanQueue()
        {
            var page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var linesAssoc = (from l in context.Request["scanningtext"].Split(new[] { "\r\n", "\n", ",", ";" }, StringSplitOptions.None) select l).Distinct().ToList<string>();
            var servername = context.Request["scanningserver"];
            // ping must be a number or Int32.Parse throws; 1 selects AgentType.PING and any other
            // number AgentType.PortScan.
            var ping = Int32.Parse(context.Request["ping"]);

            var jsonObject = new JsReturnObject();
            var rows = new List<string>();
            var error = String.Empty;

            foreach (var target in linesAssoc)
            {
                if (!String.IsNullOrWhiteSpace(target))
                {
                    try
                    {
                        // Each target is inserted on its own, so a failure for one is recorded and
                        // the loop goes on; rows already inserted stay.
                        DB.ExecuteDataset("INSERT INTO tsysscanqueue (Servername, Type, Scantarget) VALUES (@servername, @ping, @target)",
                        DB.NewDBParameter("@servername", servername),
                        DB.NewDBParameter("@target", target),
                        DB.NewDBParameter("@ping", ping == 1 ? (int)AgentType.PING : (int)AgentType.PortScan));
                    }
                    catch (Exception ex)
                    {
                        rows.Add(HttpUtility.HtmlEncode(target) + ": " + HttpUtility.HtmlEncode(ex.Message));
                    }
                }
            }

            if (rows.Count > 0)
            {
                error = String.Join("<br />", rows);
                jsonObject.Error = true;
            }
            jsonObject.Emsg = error;
            page.Response.Write(jsonObject.GetJson());
        }

        /// <summary>
        /// Reads an uploaded .txt or .csv file of targets and sends its rows back to the parent
        /// window through closeIframe. Errors go back as a redirect to the addscanningtext action
        /// with the message in the query string.
        /// </summary>
        private static void GetText()
        {
            var page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            var message = "";
            // The current page must hold a FileUpload control with id FileText.
            var fileUpload = (FileUpload)page.FindControl("FileText");
            message = "";
            var js = new JsReturnObject();
            // Clears anything already buffered, so the reply holds only what is written below.
            context.Response.Clear();

            if (fileUpload.PostedFile != null && fileUpload.PostedFile.ContentLength > 0)
            {
                // The extension is compared lower-cased, so .TXT and .Csv are accepted too.
                var extension = Path.GetExtension(fileUpload.FileName).ToLower();
                try
                {
                    if (extension != ".txt" && extension != ".csv")
                    {
                        message = message + "Only file extensions .csv and .txt are allowed.";
                        throw new CustomException(message);
                    }

                    using (var fileStream = fileUpload.PostedFile.InputStream)

                    {
                        // For text files each line becomes one row, split further on commas and
                        // semicolons, e.g. "a,b;c" gives the row [a, b, c].
                        if (extension == ".txt")
                        {
                            using (var sr = new StreamReader(fileStream))
                            {
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    var lines = line.Split(new[] { "\r\n", "\n", ",", ";" }, StringSplitOptions.None);
                                    js.AddedRows.Add(lines);
                                }
                            }
                        }
                        else
                        {
                            // CSV files are parsed by General.ParseCSV, and each parsed record is
                            // added as one row.
                            List<string[]> csvList = General.ParseCSV(fileStream, -1);
                            if (csvList.Count > 0)
                            {
                                foreach (var stringArray in csvList)
                                {
                                    js.AddedRows.Add(stringArray.ToArray());
                                }
                            }
                        }
                    }

                    // The JSON is written inside a script tag that calls closeIframe on the parent
                    // window, so the upload must be posted from a frame whose parent defines that
                    // function.
                    context.Response.Write("<script>window.parent.closeIframe(" + js.GetJson() + ");</script>");
                }
                catch (Exception exp)
                {
                    context.Response.Write(HttpUtility.HtmlEncode(exp.Message));
                    // The exception message is URL-encoded into the error query value.
                    context.Response.Redirect("ScanningServerActions.aspx?action=addscanningtext&error=" + HttpUtility.UrlEncode(exp.Message));
                }
            }
            else
            {
                // Reached when no file was posted or the file is empty; the limit shown comes from
                // the MaxFileSize application value.
                message = message + "Filesize has to be between 0MB and " + context.Application["MaxFileSize"] + "MB.";
                context.Response.Write(message);
                context.Response.Redirect("ScanningServerActions.aspx?action=addscanningtext&error=" + message);
            }
        }

        /// <summary>
        /// Creates a scheduled scan target for one asset collection on a server and returns it as a
        /// ready-made table row. type selects the collection: 1 asset group, 2 asset type, 3
        /// report.
        /// </summary>
        private static JsReturnObject AddAssetGroup(int type)
        {
            var context = HttpContext.Current;
            var jsonObject = new JsReturnObject();
            try
            {
                var assetCollectionId = String.Empty;
                var servername = context.Request["servername"];
                // Checkbox fields give 1 only for "on"; the wait time and minute unit come from
                // txtRecurr and minhourip here, not from the field names SaveToDB reads.
                var enabled = context.Request["enabledcheck"] == "on" ? 1 : 0;
                var dnsresolve = context.Request["DNSCheck"] == "on" ? 1 : 0;
                var chmon = context.Request["chMon"] == "on" ? 1 : 0;
                var chtue = context.Request["chTue"] == "on" ? 1 : 0;
                var chwed = context.Request["chWed"] == "on" ? 1 : 0;
                var chthu = context.Request["chThu"] == "on" ? 1 : 0;
                var chfri = context.Request["chFri"] == "on" ? 1 : 0;
                var chsat = context.Request["chSat"] == "on" ? 1 : 0;
                var chsun = context.Request["chSun"] == "on" ? 1 : 0;
                var chrecurring = (context.Request["chRecurring"] ?? "") == "on" ? 1 : 0;
                var txtmon = context.Request["txtMon"];
                var txttue = context.Request["txtTue"];
                var txtwed = context.Request["txtWed"];
                var txtthu = context.Request["txtThu"];
                var txtfri = context.Request["txtFri"];
                var txtsat = context.Request["txtSat"];
                var txtsun = context.Request["txtSun"];
                var txtrecurring = context.Request["txtRecurr"] ?? "";
                var intminute = (context.Request["minhourip"] ?? "") == "Minutes" ? 1 : 0;
                var descriptionObject = context.Request["Description"];

                // Descriptions over 1000 characters are refused with a CustomException before any
                // database work; null or blank descriptions pass.
                if (!String.IsNullOrWhiteSpace(descriptionObject) && descriptionObject.Length > 1000)
                {
                    throw new CustomException("The allowed max. charachters of the description field is 1000.");
                }

                var collectionType = "";
                string collectionTypeName;
                string collection;
                var iconpath = "";
                switch (type)
                {
                    case 1: // Asset Group
                        assetCollectionId = context.Request["assetGroupSelect"];
                        // Each collection may be scheduled only once per server: an existing
                        // tsysAssetGroupScan row for the same server and group id raises a
                        // CustomException.
                        if (DB.ExecuteDataset("SELECT Day1 FROM tsysAssetGroupScan WHERE Servername=@servername AND AssetGroupID=@assetGroupId", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@assetGroupId", assetCollectionId)).Rows.Count > 0)
                        {
                            throw new CustomException("This Asset group is already used!");
                        }

                        // collectionType names the column that receives assetCollectionId in the
                        // INSERT below, so it decides whether the row is keyed on AssetGroupID,
                        // AssetType or Report.
                        collectionType = "AssetGroupID";
                        // Rows[0] requires the chosen group to exist; only its AssetGroup name is
                        // used, for the log and the returned row.
                        collection = DB.ExecuteDataset("SELECT AssetGroup, Dynamic FROM tblAssetGroups WHERE AssetGroupID=@assetGroupId", DB.NewDBParameter("@assetGroupId", assetCollectionId)).Rows[0]["AssetGroup"].ToString();
                        collectionTypeName = "Asset Group";
                        iconpath = "tag_green.png";
                        LoggingController.InsertLogItem((int)LogType.AssetOrScanningTarget, "Added Scanning target of type 'Asset group' for asset group '" + collection + "'. (Scanning targets)", User.Current());
                        break;
                    case 2: // Asset Type
                        assetCollectionId = context.Request["assetType"];
                        if (DB.ExecuteDataset("SELECT Day1 FROM tsysAssetGroupScan WHERE Servername=@servername AND AssetType=@assettype", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@assettype", assetCollectionId)).Rows.Count > 0)
                        {
                            throw new CustomException("This Asset type is already used!");
                        }

                        collectionType = "AssetType";
                        // The type name and its 16-pixel icon file are read by two separate
                        // queries against the same row.
                        collection = DB.ExecuteDataset("SELECT AssetTypename,AssetTypeIcon16 FROM tsysAssetTypes WHERE AssetType=@assetType", DB.NewDBParameter("@assetType", assetCollectionId)).Rows[0][0].ToString();
                        iconpath = DB.ExecuteDataset("SELECT AssetTypeIcon16 FROM tsysAssetTypes WHERE AssetType=@assetType", DB.NewDBParameter("@assetType", assetCollectionId)).Rows[0][0].ToString();
                        collectionTypeName = "Asset Type";
                        LoggingController.InsertLogItem((int)LogType.AssetOrScanningTarget, "Added Scanning target of type 'Asset type' for asset type '" + collection + "'. (Scanning targets)", User.Current());
                        break;
                    case 3:
                        assetCollectionId = context.Request["report"];
                        if (DB.ExecuteDataset("SELECT Day1 FROM tsysAssetGroupScan WHERE Servername=@servername AND Report=@report", DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@report", assetCollectionId)).Rows.Count > 0)
                        {
                            throw new CustomException("This report is already used!");
                        }

                        collectionType = "Report";
                        // For reports the stored value is the report query itself, and the title
                        // is looked up by matching Reportquery.
                        collection = DB.ExecuteDataset("SELECT r.Reporttitle AS ReportName FROM tsysreports AS r WHERE Reportquery = @report", DB.NewDBParameter("@report", assetCollectionId)).Rows[0][0].ToString();
                        collectionTypeName = "Report";
                        iconpath = "report.png";
                        LoggingController.InsertLogItem((int)LogType.AssetOrScanningTarget, "Added Scanning target of type 'Report' for report '" + collection + "'. (Scanning targets)", User.Current());
                        break;
                    default:
                        collection = "";
                        assetCollectionId = "";
                        collectionTypeName = "";
                        break;
                }

                int uniqueInfo;
                // DB.ExecuteInsert fills uniqueInfo, which the returned row uses as the
                // AssetGroupScanID in its scan, schedule, options and edit links.
                DB.ExecuteInsert(
                    @"INSERT INTO tsysAssetGroupScan (Servername," + collectionType + @",Enabled,Day1,Day2,Day3,Day4,Day5,Day6,Day7,Day1time,
                        Day2time,Day3time,Day4time,Day5time,Day6time,Day7time,DNS,Type,Minutes,Recurring,Waittime,Description) 
                        VALUES(@servername,@assetCollectionId,@enabled,@day1,@day2,@day3,@day4,@day5,@day6,@day7,@day1time,@day2time,@day3time,@day4time,@day5time,@day6time,@day7time,@dns,@type,@minutes,@recurring,@waittime,@Description)",
                    out uniqueInfo, 
                    DB.NewDBParameter("@servername", servername), 
                    DB.NewDBParameter("@assetCollectionId", assetCollectionId), 
                    DB.NewDBParameter("@enabled", enabled), 
                    DB.NewDBParameter("@day1", chmon), 
                    DB.NewDBParameter("@day2", chtue), 
                    DB.NewDBParameter("@day3", chwed), 
                    DB.NewDBParameter("@day4", chthu), 
                    DB.NewDBParameter("@day5", chfri), 
                    DB.NewDBParameter("@day6", chsat), 
                    DB.NewDBParameter("@day7", chsun), 
                    DB.NewDBParameter("@day1time", txtmon), 
                    DB.NewDBParameter("@day2time", txttue), 
                    DB.NewDBParameter("@day3time", txtwed), 
                    DB.NewDBParameter("@day4time", txtthu), 
                    DB.NewDBParameter("@day5time", txtfri), 
                    DB.NewDBParameter("@day6time", txtsat), 
                    DB.NewDBParameter("@day7time", txtsun), 
                    DB.NewDBParameter("@dns", dnsresolve), 
                    DB.NewDBParameter("@type", type), 
                    DB.NewDBParameter("@minutes", intminute), 
                    DB.NewDBParameter("@recurring", chrecurring), 
                    DB.NewDBParameter("@waittime", txtrecurring),
                    DB.NewDBParameter("@Description", descriptionObject));

                // Reached only when the insert succeeded; any earlier exception skips this update.
                UpdateController.Update(UpdateItem.AssetGroupScan);

                // Offsets the collection type into the target type used by the scantargetnow and
                // actEditScanTarget links, so 1, 2 and 3 become 4, 5 and 6.
                var targetType = type + 3;

                // Fourteen cells in this order: scan-now link (disabled when not enabled), server,
                // id, enabled checkbox whose class marks the target kind, icon, kind name,
                // collection, description, schedule and options links, an empty cell, edit and
                // delete links, and a final empty cell. Text values are HTML-encoded, and the
                // server is URL-encoded inside links.
                jsonObject.AddedRows.Add(new[]
                {
                    "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + targetType + "&amp;UniqueInfo=" + uniqueInfo + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' " + (enabled == 0 ? "disabled='disabled'" : "") + " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() + "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>",
                    HttpUtility.HtmlEncode(servername),
                    uniqueInfo.ToString(),
                    "<input type='checkbox' class='checkenabled " + (type == 2 ? "assettypescanningenabled" : type == 1 ? "assetgroupscanningenabled" : "assetreportscanningenabled") + "' name='chkEnabled' " + ConvertChecked(enabled) + " title='Enabled'/>",
                    "<img src='" + General.PathPrefix() + "images/" + iconpath + "' width='16' height='16'>",
                    HttpUtility.HtmlEncode(collectionTypeName),
                    HttpUtility.HtmlEncode(collection),
                    HttpUtility.HtmlEncode(descriptionObject),
                    "<span class='lock'><a href='ShowSchedule.aspx?type=AssetGroup&amp;at=1&amp;AssetGroupScanID=" + uniqueInfo + "' class='ShowAssetGroupSchedule showdetails'><img width='9' height='9' src='" + General.PathPrefix() + "images/expand.gif' style='padding-top:1px'/>&nbsp;Show schedule</a></span>",
                    "<span class='lock'><a href='ShowOptions.aspx?type=AssetGroup&amp;at=1&amp;AssetGroupScanID=" + uniqueInfo + "' class='ShowAssetGroupOptions showdetails'><img width='9' height='9' src='" + General.PathPrefix() + "images/expand.gif' style='padding-top:1px'/>&nbsp;Show options</a></span>",
                    "",
                    "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=" + targetType + "&UniqueInfo=" + uniqueInfo + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='../../images/edit.png'/></a>",
                    "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>",
                    ""
                });
            }
            catch (Exception exp)
            {
                // A CustomException carries a message meant for the user and is not logged; any
                // other type, including CustomException subclasses, is written to the error log
                // file.
                if (exp.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(exp);
                }

                jsonObject.Error = true;
                jsonObject.Emsg = exp.Message;
                // On failure the returned row holds only the encoded originalvalue from the
                // request.
                jsonObject.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }

            return jsonObject;
        }

        /// <summary>
        /// Deletes one asset-group scan target, matched on both its id and its server, so an id
        /// paired with a different server deletes nothing.
        /// </summary>
        private static void DelAssetGroup(HttpContext context)
        {
            var page = (Page)HttpContext.Current.Handler;
            var localContext = context;
            try
            {
                // A missing or non-numeric UniqueInfo throws here and gets the same answer as a
                // database failure.
                var uniqueInfo = Int32.Parse(localContext.Request["UniqueInfo"]);

                DB.ExecuteNonQuery("DELETE FROM tsysAssetGroupScan WHERE AssetGroupScanID=@AssetGroupScanID AND Servername=@Servername", DB.NewDBParameter("@AssetGroupScanID", uniqueInfo), DB.NewDBParameter("@Servername", localContext.Request["Servername"]));

                UpdateController.Update(UpdateItem.AssetGroupScan);
            }
            catch (Exception)
            {
                // Every failure gives status 500 with a fixed message; the exception itself is
                // neither logged nor shown.
                page.Response.StatusCode = 500;
                page.Response.Write("Error during deleting from table tsysAssetGroupScan");
            }
        }
    }
}
