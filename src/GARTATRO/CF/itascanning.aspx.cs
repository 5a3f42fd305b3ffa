/*
 * Server-side handlers for the active-scanning and IP-range pages of a scanning server. Each
 * handler reads form values from HttpContext.Current and reads or writes the scanning tables
 * through DB. After a change it calls UpdateController.Update with the matching UpdateItem.
 * Results go back as a JsReturnObject, as text written straight to the page response, or as ref
 * parameters the page fills before rendering. The scan-time estimators all use one formula: an
 * address count from IpStartAndIpEndCompare or from 2^(32 - prefix), times a per-address wait,
 * divided by the server's IPscanThreads, shown as a duration plus a colour that turns red above
 * 14400 seconds (four hours).
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using GARTATRO.Enums;
using GARTATRO.WS.Exclude;
using System.Linq;
using GARTATRO.Controllers;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers.Office365;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        //called on adding a group/type/report to active scanning
        static JsReturnObject EditAssetGroups(int type)
        {
            // Edits an existing tsysAssetGroupScan row. type 1 edits an asset group target, type 2
            // an asset type target, and any other value a report target. The result holds one
            // table row for the client: link HTML, encoded description, row id, an empty cell and
            // the enabled flag.
            HttpContext context = HttpContext.Current;
            DataRow row;
            JsReturnObject j = new JsReturnObject();
            try
            {
                // UniqueInformation is the AssetGroupScanID of the row being edited, and every
                // branch uses it as the WHERE key. A missing or non-numeric value throws here and
                // goes to the catch block.
                int uniqueID = Int32.Parse(context.Request["UniqueInformation"]);
                int editObject = 0;
                int editType = 0;
                string editReport = "";

                //check if edit or new
                if (type == 1) editObject = Int32.Parse(context.Request["assetGroupSelect"]);
                else if (type == 2) editType = Int32.Parse(context.Request["assetType"]);
                else editReport = context.Request["report"];
                string description = context.Request["Description"];
                // Descriptions up to 1000 characters pass, and 1001 fail. CustomException is the
                // user-facing error type that the catch block returns without logging it.
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000) throw new Exceptions.CustomException("The allowed max. charachters of the description field is 1000.");
                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);
                // HTML checkboxes post "on" only when they are ticked, so any other value, or a
                // missing field, stores 0.
                int enabled = context.Request["Enabled"] == "on" ? 1 : 0;
                int chDNS = context.Request["chDNSg"] == "on" ? 1 : 0;

                // The three branches run the same UPDATE with the same schedule columns. They
                // differ only in which target column is written (AssetGroupID, AssetType or
                // Report) and in which table is read afterwards to build the display link.
                if (type == 1)
                {
                    //if this is an edit UPDATE the current item
                    DB.ExecuteNonQuery(@"UPDATE tsysAssetGroupScan SET Enabled = @enabled, AssetGroupID = @assetGroupId, Description = @description, DNS = @dns, Day1 = @day1, Day2 = @day2, 
                                        Day3 = @day3, Day4 = @day4, Day5 = @day5, Day6 = @day6, Day7 = @day7, Day1time = @day1time, Day2time = @day2time, Day3time = @day3time, 
                                        Day4time = @day4time, Day5time = @day5time, Day6time = @day6time, Day7time =@day7time, Recurring = @recurring, Minutes = @minutes, 
                                        Waittime = @waittime WHERE AssetGroupScanID = @assetGroupScanId", new[]
                        {
                            DB.NewDBParameter("@enabled", enabled),
                            DB.NewDBParameter("@assetGroupScanId", uniqueID),
                            DB.NewDBParameter("@assetGroupId", editObject),
                            DB.NewDBParameter("@description", description),
                            DB.NewDBParameter("@dns", chDNS),
                            DB.NewDBParameter("@day1", scanSchedule.Day1),
                            DB.NewDBParameter("@day2", scanSchedule.Day2),
                            DB.NewDBParameter("@day3", scanSchedule.Day3),
                            DB.NewDBParameter("@day4", scanSchedule.Day4),
                            DB.NewDBParameter("@day5", scanSchedule.Day5),
                            DB.NewDBParameter("@day6", scanSchedule.Day6),
                            DB.NewDBParameter("@day7", scanSchedule.Day7),
                            DB.NewDBParameter("@day1time", scanSchedule.Day1Time),
                            DB.NewDBParameter("@day2time", scanSchedule.Day2Time),
                            DB.NewDBParameter("@day3time", scanSchedule.Day3Time),
                            DB.NewDBParameter("@day4time", scanSchedule.Day4Time),
                            DB.NewDBParameter("@day5time", scanSchedule.Day5Time),
                            DB.NewDBParameter("@day6time", scanSchedule.Day6Time),
                            DB.NewDBParameter("@day7time", scanSchedule.Day7Time),
                            DB.NewDBParameter("@recurring", scanSchedule.Recurring),
                            DB.NewDBParameter("@minutes", scanSchedule.Minutes),
                            DB.NewDBParameter("@waittime", scanSchedule.Waittime)
                        });
                    // Rows[0] throws if the group id no longer exists. That exception is caught
                    // below, but only after the UPDATE has already run.
                    row = DB.ExecuteDataset("Select * FROM tblAssetGroups WHERE AssetGroupID=@assetGroupId", new[] { DB.NewDBParameter("@assetGroupId", editObject) }).Rows[0];

                    string link = "";
                    // Dynamic groups open a different report than static groups. Spaces in the
                    // group name become '+' so the title survives as a query value, for example
                    // "Main Office" becomes "Main+Office".
                    if ((bool)row["Dynamic"]) { link = "/Report/report.aspx?det=dynamicGroup&@assetgroupid=" + row["AssetGroupID"] + "&title=" + row["AssetGroup"].ToString().Replace(' ', '+'); }
                    else { link = "/Report/report.aspx?det=web50getassetgroups&@assetgroupid=" + row["AssetGroupID"] + "&title=Assets+in+" + row["AssetGroup"].ToString().Replace(' ', '+'); }

                    // The whole href is HTML-encoded after it is built, so the '&' separators
                    // appear as &amp; inside the attribute. The group name is encoded separately
                    // for the link text.
                    j.AddedRows.Add(new string[] { "<a class='groupLink' id='groupLink" + editObject + "' href='" + HttpUtility.HtmlEncode(link) + "'>" + HttpUtility.HtmlEncode(row["AssetGroup"]) + "</a>", HttpUtility.HtmlEncode(description), uniqueID.ToString(), "", enabled.ToString() });
                }
                else if (type == 2)
                {
                    //if this is an edit UPDATE the current item
                    DB.ExecuteNonQuery(@"UPDATE tsysAssetGroupScan SET Enabled = @enabled, AssetType = @assetType, Description = @description, DNS = @dns, Day1 = @day1, Day2 = @day2, 
                                        Day3 = @day3, Day4 = @day4, Day5 = @day5, Day6 = @day6, Day7 = @day7, Day1time = @day1time, Day2time = @day2time, Day3time = @day3time, 
                                        Day4time = @day4time, Day5time = @day5time, Day6time = @day6time, Day7time =@day7time, Recurring = @recurring, Minutes = @minutes, 
                                        Waittime = @waittime WHERE AssetGroupScanID = @assetGroupScanId", new[]
                        {
                            DB.NewDBParameter("@enabled", enabled),
                            DB.NewDBParameter("@assetGroupScanId", uniqueID),
                            DB.NewDBParameter("@assetType", editType),
                            DB.NewDBParameter("@description", description),
                            DB.NewDBParameter("@dns", chDNS),
                            DB.NewDBParameter("@day1", scanSchedule.Day1),
                            DB.NewDBParameter("@day2", scanSchedule.Day2),
                            DB.NewDBParameter("@day3", scanSchedule.Day3),
                            DB.NewDBParameter("@day4", scanSchedule.Day4),
                            DB.NewDBParameter("@day5", scanSchedule.Day5),
                            DB.NewDBParameter("@day6", scanSchedule.Day6),
                            DB.NewDBParameter("@day7", scanSchedule.Day7),
                            DB.NewDBParameter("@day1time", scanSchedule.Day1Time),
                            DB.NewDBParameter("@day2time", scanSchedule.Day2Time),
                            DB.NewDBParameter("@day3time", scanSchedule.Day3Time),
                            DB.NewDBParameter("@day4time", scanSchedule.Day4Time),
                            DB.NewDBParameter("@day5time", scanSchedule.Day5Time),
                            DB.NewDBParameter("@day6time", scanSchedule.Day6Time),
                            DB.NewDBParameter("@day7time", scanSchedule.Day7Time),
                            DB.NewDBParameter("@recurring", scanSchedule.Recurring),
                            DB.NewDBParameter("@minutes", scanSchedule.Minutes),
                            DB.NewDBParameter("@waittime", scanSchedule.Waittime)
                        });

                    // Looks up the display name of the asset type. If the type id is unknown,
                    // Rows[0] throws into the catch block.
                    row = DB.ExecuteDataset("Select * FROM tsysAssetTypes WHERE AssetType=@assettype", new[] { DB.NewDBParameter("@assettype", editType) }).Rows[0];
                    // Here only the individual values are encoded as they are placed into the
                    // link, not the whole href. The title is built as "All+" followed by the type
                    // name with spaces turned into '+', and then "assets".
                    j.AddedRows.Add(new string[] { "<a class='typeLink' id='typeLink" + HttpUtility.HtmlEncode(row["AssetType"]) + "' href='/Report/report.aspx?det=Web50getdevicebytype&title=All+" + HttpUtility.HtmlEncode(row["AssetTypename"].ToString().Replace(' ', '+')) + "assets&@devicetype=" + HttpUtility.HtmlEncode(row["AssetType"]) + "'>" + HttpUtility.HtmlEncode(row["AssetTypename"]) + "</a>", HttpUtility.HtmlEncode(description), uniqueID.ToString(), "", enabled.ToString() });
                }
                else
                {
                    //if this is an edit UPDATE the current item
                    DB.ExecuteNonQuery(@"UPDATE tsysAssetGroupScan SET Enabled = @enabled, Report = @report, Description = @description, DNS = @dns, Day1 = @day1, Day2 = @day2, 
                                        Day3 = @day3, Day4 = @day4, Day5 = @day5, Day6 = @day6, Day7 = @day7, Day1time = @day1time, Day2time = @day2time, Day3time = @day3time, 
                                        Day4time = @day4time, Day5time = @day5time, Day6time = @day6time, Day7time =@day7time, Recurring = @recurring, Minutes = @minutes, 
                                        Waittime = @waittime WHERE AssetGroupScanID = @assetGroupScanId", new[]
                        {
                            DB.NewDBParameter("@enabled", enabled),
                            DB.NewDBParameter("@assetGroupScanId", uniqueID),
                            DB.NewDBParameter("@report", editReport),
                            DB.NewDBParameter("@description", description),
                            DB.NewDBParameter("@dns", chDNS),
                            DB.NewDBParameter("@day1", scanSchedule.Day1),
                            DB.NewDBParameter("@day2", scanSchedule.Day2),
                            DB.NewDBParameter("@day3", scanSchedule.Day3),
                            DB.NewDBParameter("@day4", scanSchedule.Day4),
                            DB.NewDBParameter("@day5", scanSchedule.Day5),
                            DB.NewDBParameter("@day6", scanSchedule.Day6),
                            DB.NewDBParameter("@day7", scanSchedule.Day7),
                            DB.NewDBParameter("@day1time", scanSchedule.Day1Time),
                            DB.NewDBParameter("@day2time", scanSchedule.Day2Time),
                            DB.NewDBParameter("@day3time", scanSchedule.Day3Time),
                            DB.NewDBParameter("@day4time", scanSchedule.Day4Time),
                            DB.NewDBParameter("@day5time", scanSchedule.Day5Time),
                            DB.NewDBParameter("@day6time", scanSchedule.Day6Time),
                            DB.NewDBParameter("@day7time", scanSchedule.Day7Time),
                            DB.NewDBParameter("@recurring", scanSchedule.Recurring),
                            DB.NewDBParameter("@minutes", scanSchedule.Minutes),
                            DB.NewDBParameter("@waittime", scanSchedule.Waittime)
                        });

                    // Reports are matched by their query name, which is also the value stored in
                    // tsysAssetGroupScan.Report.
                    row = DB.ExecuteDataset("Select * FROM tsysreports WHERE reportquery=@reportquery", new[] { DB.NewDBParameter("@reportquery", editReport) }).Rows[0];
                    // The report query name serves both as the element id suffix and as the det
                    // value of the report link.
                    j.AddedRows.Add(new string[] { "<a class='reportLink' id='reportLink" + HttpUtility.HtmlEncode(row["Reportquery"]) + "' href='/Report/report.aspx?det=" + HttpUtility.HtmlEncode(row["Reportquery"]) + "&title=" + HttpUtility.HtmlEncode(row["ReportTitle"].ToString().Replace(' ', '+')) + "'>" + HttpUtility.HtmlEncode(row["ReportTitle"]) + "</a>", HttpUtility.HtmlEncode(description), uniqueID.ToString(), "", enabled.ToString() });
                }

                // Runs only when the update and the lookup both succeed. An exception skips this
                // call.
                UpdateController.Update(UpdateItem.AssetGroupScan);
            }
            catch (Exception ex)
            {
                // The check compares exact types, so subclasses of CustomException would still be
                // logged.
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                j.Error = true;
                j.Emsg = ex.Message;
                // Returns the value the client posted as originalvalue in place of a table row, so
                // the page can restore it after an error.
                j.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            return j;
        }
        //run this function when scan now is clicked
        static void ScanAllAssetGroups()
        {
            Page page = ((Page)HttpContext.Current.Handler);
            string servername = HttpContext.Current.Request["servername"];
            // Only sets a flag on the server row. The scan itself is not started from this
            // handler.
            DB.ExecuteNonQuery("UPDATE tsysASServers SET AssetGroupsScannow=1 WHERE Servername=@Servername", new[]{DB.NewDBParameter("@Servername", servername)});
            UpdateController.Update(UpdateItem.AsServers);
            // Clears anything already buffered in the response, so the client receives only this
            // message.
            page.Response.Clear();
            page.Response.Write("Asset collections will be scanned.");
        }
        //called when a asset type is added to the exclude ODBC scan
        static void AddTypeExclusion()
        {
            int a;
            HttpContext context = HttpContext.Current;
            Page page = ((Page)HttpContext.Current.Handler);
            // The client sends a comma-separated list of type ids. A trailing comma, as in "5,7,",
            // yields an empty last entry that the check below skips.
            string[] typeIds = context.Request["excludedTypes"].Split(',');
            JsReturnObject j = new JsReturnObject();
            string servername = context.Request["Servername"];
            // Only the exact string "true" makes the exclusion global. Any other value, or none,
            // applies it to the single posted server.
            bool isGlobal = context.Request["isGlobal"] == "true";
            for (a = 0; a < typeIds.Length; a++)
            {
                // Each non-empty id is inserted, then UpdateController.Update runs, then the
                // type's display row is read. These three steps happen once per id.
                if (!typeIds[a].Equals(""))
                {
                    if (isGlobal)
                    {
                        // A global exclusion is stored as one row per server listed in
                        // tsysASServers at this moment, not as a single shared row.
                        foreach (DataRow rw in DB.ExecuteDataset("SELECT ServerName FROM tsysASServers").Rows)
                        {
                            DB.ExecuteNonQuery("insert into tsysAssetTypeExclude(AssetType, ServerName) VALUES(@assettype,@ServerName)", new[]{DB.NewDBParameter("@assettype", typeIds[a]), DB.NewDBParameter("@ServerName", rw["ServerName"])});
                        }
                    }
                    else
                    {
                        DB.ExecuteNonQuery("insert into tsysAssetTypeExclude(AssetType, ServerName) VALUES(@assettype,@ServerName)", new[]
                            {
                                DB.NewDBParameter("@assettype", typeIds[a]),
                                DB.NewDBParameter("@ServerName", servername)
                            });
                    }

                    UpdateController.Update(UpdateItem.AssetTypeExclusions);
                    // Reads the name and icon for the id just excluded, so the client can add it
                    // to its exclusion list without reloading.
                    foreach (DataRow rw in
                        DB.ExecuteDataset("select AssetTypename, AssetTypeIcon16 from tsysAssetTypes where AssetType = @assettype", new[] { DB.NewDBParameter("@assettype", typeIds[a]) }).Rows)
                    {
                        // The icon file name is URL-encoded because it becomes part of the img src
                        // path.
                        string image = "/images/" + HttpUtility.UrlEncode(rw["AssetTypeIcon16"].ToString());
                        j.AddedRows.Add(new string[] { "<img src='" + image + "' width='16' height='16' >", HttpUtility.HtmlEncode(rw["AssetTypename"].ToString()) });
                    }
                }
            }
            // All added rows are written as a single JSON response after the loop.
            page.Response.Write(j.GetJson());
        }
        //called when the (X) of a type is clicked in the exclusion list to show it scannow
        static void DelExcludedType()
        {
            HttpContext context = HttpContext.Current;
            string type = context.Request["Type"];
            string servername = context.Request["ServerName"];
            // The client identifies the type by its display name, so the name is turned back into
            // an AssetType id before deleting.
            string typeId = DB.ExecuteScalar("select AssetType from tsysAssetTypes where AssetTypename = @assettypename", new[] { DB.NewDBParameter("@assettypename", type) }).ToString();
            // Removes the exclusion for the posted server only. Rows stored for other servers, for
            // example by a global exclusion, stay.
            DB.ExecuteNonQuery("delete from tsysAssetTypeExclude where AssetType = @assettype AND ServerName = @ServerName", new[]
            {
                DB.NewDBParameter("@assettype", typeId),
                DB.NewDBParameter("@ServerName", servername)
            });
            UpdateController.Update(UpdateItem.AssetTypeExclusions);
        }
        //load the current type exclusions
        static void LoadTypeExclusion(ref DataTable assettypes)
        {
            string servername = HttpContext.Current.Request["Servername"];

            //hide unsupported asset types--
            int[] hiddenAssetTypes = { 70, 73, 74, 200, 68, 91 };

            // Returns the types that can still be excluded: those not already excluded for this
            // server and not in hiddenAssetTypes. The int array is joined into the IN list as
            // plain numbers, for example "70,73,74,200,68,91".
            assettypes = DB.ExecuteDataset(@"SELECT a.AssetType, AssetTypename, AssetTypeIcon16 FROM tsysAssetTypes a where a.AssetType not in (select b.AssetType from tsysAssetTypeExclude b WHERE b.servername = @servername) 
                and a.AssetType NOT IN(" + string.Join(",", hiddenAssetTypes) + ") order by AssetTypename", new[] { DB.NewDBParameter("@servername", servername) });
        }
        //used the load the data in the add groups/types/reports fancybox
        static void LoadAddGroup(ref DataTable assetTypes, ref DataTable assetGroups, ref DataTable reports, ref List<AwsRegion> awsRegions, ref bool serverHasO365Target, ref bool serverHasIntuneTarget, ref bool serverHasAllAwsRegions, ref ScanServer scanServer)
        {
            string servername = HttpContext.Current.Request["Servername"];

            // Each list leaves out the targets already scheduled on this server. The IS NOT NULL
            // filters are needed because a scan row fills only one of AssetGroupID, AssetType or
            // Report. Without them the subquery would return NULLs, and NOT IN against a NULL
            // matches no rows, so the list would come back empty.
            assetGroups = DB.ExecuteDataset(@"SELECT AssetGroupID, AssetGroup FROM tblAssetGroups WHERE AssetGroupID NOT IN (SELECT AssetGroupID FROM tsysAssetGroupScan WHERE servername = @servername AND AssetGroupID IS NOT NULL) ORDER BY AssetGroup", new[] { DB.NewDBParameter("@servername", servername) });

            assetTypes = DB.ExecuteDataset(@"SELECT AssetType, AssetTypename, AssetTypeIcon16 AS Icon FROM tsysAssetTypes WHERE AssetType NOT IN (SELECT AssetType FROM tsysAssetGroupScan WHERE servername = @servername AND AssetType IS NOT NULL) ORDER BY AssetTypename", new[] { DB.NewDBParameter("@servername", servername) });

            // Only reports backed by a view with an AssetID column can be scan targets. How that
            // is checked depends on the database engine the application is running on.
            if ((bool)HttpContext.Current.Application["IsSqlServer"])
            {
                // On SQL Server the system catalogues are searched for a view ('v') named like the
                // report that has a column whose name contains AssetID. COLLATE DATABASE_DEFAULT
                // lets the two names be compared even when their collations differ.
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports r 
                                                JOIN sysobjects v ON v.name COLLATE DATABASE_DEFAULT = r.Reportquery COLLATE DATABASE_DEFAULT
                                                JOIN syscolumns c ON c.id = v.id 
                                                WHERE c.name LIKE '%AssetID%' AND v.type='v' 
                                                AND r.Reportquery NOT IN (SELECT report FROM tsysAssetGroupScan WHERE servername = @servername AND report IS NOT NULL)
                                                ORDER BY r.Reporttitle", new[] { DB.NewDBParameter("@servername", servername) });
            }
            else
            {
                // Otherwise the stored definition text in tsysDBobjects is searched for AssetID.
                // This is a text match, so any occurrence of the word in the query counts.
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports AS r 
                                            INNER JOIN tsysDBobjects AS o ON r.Reportquery = o.DBobjName 
                                            WHERE o.Query LIKE '%AssetID%'
                                            AND r.Reportquery NOT IN (SELECT report FROM tsysAssetGroupScan WHERE servername = @servername AND report IS NOT NULL)
                                            ORDER BY r.Reporttitle", new[] { DB.NewDBParameter("@servername", servername) });

            }

            // The remaining values tell the page which cloud targets (AWS, Office 365, Intune)
            // this server already has configured.
            awsRegions = AwsConfigController.GetAllRegions(servername);

            serverHasO365Target = Office365ScanningTargetController.GetAllScanningTargets(servername).Count > 0;

            serverHasIntuneTarget = IntuneConfigController.GetAllScanningTargets(servername).Count > 0;

            // A configured scanning region with RegionId 0 is what sets serverHasAllAwsRegions.
            serverHasAllAwsRegions = AwsConfigController.GetAllScanningRegions(servername).FirstOrDefault(x => x.RegionId == 0) != null;

            scanServer = new ScanServerController(new DAL.ScanServerRepository()).GetScanServer(servername);
        }
        //enables or disables all scan targets of a server
        static void ToggleAllAssetGroups()
        {
            HttpContext context = HttpContext.Current;
            string servername = context.Request["servername"];
            // Only whether "disable" is present matters: any value, even an empty one, disables,
            // and only its absence enables.
            bool enabled = context.Request["disable"] == null;
            // Updates every scan target row of the server in one statement, whatever its type.
            DB.ExecuteNonQuery("UPDATE tsysAssetGroupScan SET Enabled=@Enabled WHERE Servername=@servername", new[]{DB.NewDBParameter("@Enabled", enabled), DB.NewDBParameter("@servername", servername)});
            UpdateController.Update(new UpdateItem[] { UpdateItem.AssetGroupScan });
        }
        //called when the active scanning settings are changed
        static void EditActiveScanningSettings()
        {
            HttpContext context = HttpContext.Current;
            string changed = context.Request["changed"];
            string value = context.Request["value"];
            string servername = context.Request["servername"];
            string update = "";
            string settingName = "";
            // The column name comes only from this switch, and the posted value goes in as a
            // parameter. Keys other than these three leave update and settingName empty.
            switch (changed)
            {
                case "minTime":
                    update = "ActiveScanningMinRescanTime=@value";
                    settingName = "Min. time between scan (per asset)";
                    break;
                case "maxTime":
                    update = "ActiveScanningMaxRescanTime=@value";
                    settingName = "Max. time between scan (per asset)";
                    break;
                case "interval":
                    update = "ActiveScanningInterval=@value";
                    settingName = "Check interval";
                    break;
            }
            // The chosen assignment is placed into the SQL text, so one UPDATE covers all three
            // settings.
            DB.ExecuteNonQuery("UPDATE tsysASServers SET " + update + " WHERE Servername=@servername", new[]{DB.NewDBParameter("@value", value), DB.NewDBParameter("@servername", servername)});
            UpdateController.Update(UpdateItem.AsServers);
            // Records which setting changed, under the current user, but not its new value.
            LoggingController.InsertLogItem(1, "Altered '" + settingName + "'. (Active scanning)", User.Current());
        }
        //called from sql discovery to generate a scantime
        static void ScanTimeRange()
        {
            Page page = ((Page)HttpContext.Current.Handler);
            HttpContext context = HttpContext.Current;
            string ipstart = context.Request["ipstart"];
            string ipend = context.Request["ipend"];
            string servername = context.Request["servername"];
            // Gets the ping timeout stored with this exact range. Rows[0] requires that the range
            // already exists for the server.
            string timeout = DB.ExecuteDataset("Select PingTimeout from TsysIPScanRanges Where Servername = @servername AND Ipstart = @ipstart AND Ipend = @ipend",
                new[]
                {
                    DB.NewDBParameter("@servername", servername),
                    DB.NewDBParameter("@ipstart", ipstart),
                    DB.NewDBParameter("@ipend", ipend)
                }).Rows[0]["PingTimeout"].ToString();
            int threads = 0;
            string color;
            long ipcount = IpStartAndIpEndCompare(ipstart, ipend);
            // If several rows match, the last one wins. If none match, threads stays 0.
            foreach (DataRow row in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername", new[]
            {
                DB.NewDBParameter("@servername", servername)
            }).Rows)
            {
                threads = int.Parse(row["IPscanThreads"].ToString());
            }
            // Integer division truncates the result. For example, 766 addresses × timeout 2 / 10
            // threads = 1532 / 10 = 153 seconds.
            long seconds = (ipcount * int.Parse(timeout)) / threads;

            color = "#000";
            // Estimates longer than four hours (14400 s) are shown in red.
            if (seconds > 14400) color = "#FF0000";
            string sTime;
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            // 153 seconds formats as "0 days 0 hours 2 minutes 33 second(s)". Days is not capped,
            // so long ranges show large day counts.
            sTime = string.Format("{0} days {1} hours {2} minutes {3} second(s)", t.Days, t.Hours, t.Minutes, t.Seconds);
            // The client splits this plain "time,colour" text on the comma.
            page.Response.Write(sTime + "," + color);
        }
        //called when a new range is being made
        static string GetScanTime(string ipstart, string ipend, int timeout, string servername)
        {
            int threads = 0;
            string color;
            // Does the same calculation as ScanTimeRange, but with the timeout passed in instead
            // of read from a stored range, and it returns the text instead of writing it.
            long ipcount = IpStartAndIpEndCompare(ipstart, ipend);

            foreach (DataRow row in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername", new[]
            {
                DB.NewDBParameter("@servername", servername)
            }).Rows)
            {
                threads = int.Parse(row["IPscanThreads"].ToString());
            }
            long seconds = (ipcount * timeout) / threads;

            color = "#000";
            if (seconds > 14400) color = "#FF0000";
            string sTime;
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            sTime = string.Format("{0} days {1} hours {2} minutes {3} second(s)", t.Days, t.Hours, t.Minutes, t.Seconds);
            // Adds the encoded "start-end" range as a third field, so the caller can tell which
            // range the estimate belongs to.
            return sTime + "," + color + "," + HttpUtility.HtmlEncode(ipstart + "-" + ipend);
        }
        //when a existing range is being modded
        static void GetScanTime()
        {
            Page page = ((Page)HttpContext.Current.Handler);
            HttpContext context = HttpContext.Current;
            string ipstart = context.Request["ipstart"];
            string ipend = context.Request["ipend"];
            // Here the timeout comes from the request, because the range being edited may hold a
            // value that is not saved yet.
            string timeout = context.Request["timeout"];
            string servername = context.Request["servername"];
            int threads = 0;
            string color;
            long ipcount = IpStartAndIpEndCompare(ipstart, ipend);

            foreach (DataRow row in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername", new[] { DB.NewDBParameter("@servername", servername) }).Rows)
            {
                threads = int.Parse(row["IPscanThreads"].ToString());
            }
            // A non-numeric timeout makes int.Parse throw here.
            long seconds = (ipcount * int.Parse(timeout)) / threads;

            color = "#000";
            if (seconds > 14400) color = "#FF0000";
            string sTime;
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            sTime = string.Format("{0} days {1} hours {2} minutes {3} second(s)", t.Days, t.Hours, t.Minutes, t.Seconds);
            // Echoes the posted start and end, HTML-encoded, as the third comma-separated field.
            page.Response.Write(sTime + "," + color + "," + HttpUtility.HtmlEncode(context.Request["ipstart"] + "-" + context.Request["ipend"]));
        }
        //converts ipstart and ipend to ip count
        static long IpStartAndIpEndCompare(string ipstart, string ipend)
        {
            // Estimates an address count by looking at each octet on its own. An octet that
            // differs adds (end - start + 1) times a weight of 255^3, 255^2, 255 or 1. Equal
            // octets add nothing, so the same address twice gives 0.
            long count = 0;
            try
            {
                string[] ss = ipstart.Split('.');
                string[] se = ipend.Split('.');
                // The octets are compared as strings, so "1" and "01" count as different even
                // though they have the same number.
                if (ss[0] != se[0])
                {
                    int ips0 = int.Parse(ss[0]);
                    int ipe0 = int.Parse(se[0]);
                    // The inclusive loop adds the weight once per value, for example 1 to 2 adds
                    // 255 × 2 = 510. If end is lower than start, nothing is added.
                    for (long a = ips0; a <= ipe0; a++)
                        count += 16581375;
                }
                if (ss[1] != se[1])
                {
                    int ips1 = int.Parse(ss[1]);
                    int ipe1 = int.Parse(se[1]);
                    for (long a = ips1; a <= ipe1; a++)
                        count += 65025;
                }
                if (ss[2] != se[2])
                {
                    int ips2 = int.Parse(ss[2]);
                    int ipe2 = int.Parse(se[2]);
                    for (long a = ips2; a <= ipe2; a++)
                        count += 255;
                }
                if (ss[3] != se[3])
                {
                    int ips3 = int.Parse(ss[3]);
                    int ipe3 = int.Parse(se[3]);
                    for (long a = ips3; a <= ipe3; a++)
                        count++;
                }
            }
            catch
            {

            }
            // Malformed input, such as fewer than four octets or a non-number, hits the empty
            // catch. The count built up to that point is returned.
            return count;
        }
        //converts ip to numeric value
        internal static object IPtoIPnumeric(string ipAddress)
        {
            object ipNumeric = DBNull.Value;
            if (ipAddress != "")
            {
                try
                {
                    // Splits on '.' only.
                    string[] arr = ipAddress.Split(Convert.ToChar(".").ToString().ToCharArray());
                    ipNumeric = arr[0];
                    // With fewer than four parts, arr[i] throws and the catch resets the result to
                    // DBNull.Value.
                    for (int i = 1; i <= 3; i++)
                    {
                        // Octets longer than three characters match no case and are left out of
                        // the result.
                        switch (arr[i].Length)
                        {
                            case 1:
                                ipNumeric = ipNumeric + "00" + arr[i];
                                break;
                            case 2:
                                ipNumeric = ipNumeric + "0" + arr[i];
                                break;
                            case 3:
                                ipNumeric = ipNumeric + arr[i];
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    ipNumeric = DBNull.Value;
                }
            }
            // The return is always a string. On empty or failed input it is the string form of
            // DBNull.Value, not DBNull itself.
            return ipNumeric.ToString();
        }
        //used for active scanning
        static string GetSubnetTime(string ip, int range, string servername)
        {
            int threads = 0;
            long ipcount = 0;
            try
            {
                // A /n prefix holds 2^(32 - n) addresses, for example 256 for /24.
                ipcount = (int)Math.Pow(2, (32 - range));
            }
            catch
            {

            }
            foreach (DataRow row in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername", new[] { DB.NewDBParameter("@servername", servername) }).Rows)
            {
                threads = int.Parse(row["IPscanThreads"].ToString());
            }
            // For example, a /24 gives 256 × 4 = 1024, and with 8 threads that is 128 seconds,
            // shown as "0 days 0 hours 2 minutes 8 second(s)".
            long seconds = (ipcount * 4) / threads; //4 is the maximum seconds
            string color = "#000";
            if (seconds > 14400) color = "#FF0000";
            string sTime;
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            sTime = string.Format("{0} days {1} hours {2} minutes {3} second(s)", t.Days, t.Hours, t.Minutes, t.Seconds);
            // Returns "time,colour,ip/prefix", with the subnet text HTML-encoded.
            return sTime + "," + color + "," + HttpUtility.HtmlEncode(ip + "/" + range);
        }
        //used for network discovery
        static void GetSubnetTime()
        {
            Page page = ((Page)HttpContext.Current.Handler);
            HttpContext context = HttpContext.Current;
            string servername = context.Request["servername"];
            int threads = 0;
            long ipcount = 0;
            try
            {
                // A missing or non-numeric range is caught, and ipcount stays 0, so the estimate
                // shows zero time.
                int range = int.Parse(context.Request["range"]);
                ipcount = (int)Math.Pow(2, (32 - range));
            }
            catch
            {

            }
            foreach (DataRow row in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername", new[] { DB.NewDBParameter("@servername", servername) }).Rows)
            {
                threads = int.Parse(row["IPscanThreads"].ToString());
            }
            long seconds = (ipcount * 4) / threads; //4 is the maximum seconds
            string color = "#000";
            if (seconds > 14400) color = "#FF0000";
            string sTime;
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            sTime = string.Format("{0} days {1} hours {2} minutes {3} second(s)", t.Days, t.Hours, t.Minutes, t.Seconds);
            // Echoes the posted ip and range as the third field, in the same format the overload
            // above returns.
            page.Response.Write(sTime + "," + color + "," + HttpUtility.HtmlEncode(context.Request["ip"] + "/" + context.Request["range"]));
        }
    }
}
