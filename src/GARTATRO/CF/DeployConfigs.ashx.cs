/*
 * Serves the deployment page's schedules and deployment configurations. Load is the single entry
 * point: it reads the request's action and whether it is a postback, then either fills the page's
 * ref-passed tables and rows for rendering or writes a JSON result straight to the response. GET
 * actions load lists, edit forms, deletions, enable toggles, last-run times and a paged asset
 * list, while postbacks save a schedule or a configuration. Data lives in tsysSchedule,
 * tsysPackageSchedule and tsysPackageScheduleAsset, where a configuration's explicit assets are
 * keyed by the configuration ID. Handlers that change data call SetUpdateTime so clients
 * resynchronise, and most also log the change with the acting user.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;
using GARTATRO.Enums;
using GARTATRO.WS.Exclude;
using GARTATRO.Controllers;
using System.Text;
using System.Web.UI.WebControls;
using System.Data.SqlServerCe;
using System.Linq;
namespace GARTATRO.CF
{
    /// <summary>
    /// Static helpers bound to the current HttpContext with no state of their own. Every value they
    /// read comes from the request or the database, and every result goes to the ref arguments or
    /// the response.
    /// </summary>
    public static class DeploymentSchedules
    {
        /// <summary>
        /// Each ref argument is a slot on the calling page. Only the slots the chosen action
        /// touches are reassigned; the rest keep whatever the caller passed in.
        /// </summary>
        public static void Load(ref DataTable schedules, ref DataTable configs, ref DataRow currentSchedule, ref DataRow currentConfig, ref DataTable packages, ref DataTable assetGroups, ref DataTable reports, ref DataTable assets, ref DataTable selectedAsset, ref Dictionary<int, List<string>> selectedAssets, ref DataRow settings, ref Dictionary<string, DateTime> executions, ref Dictionary<string, DateTime> execution, ref DataTable scanningServers, ref int licensedAssets)
        {
            // The permission check runs before any action, so a user without deployment rights
            // never reaches a query or a change.
            User.Current().CheckRoleRedirect(Permission.Deployment);

            HttpContext context = HttpContext.Current;
            // The handler is cast to Page to read IsPostBack, so Load must run within a Page
            // request.
            var page = (System.Web.UI.Page)context.Handler;

            // GET requests carry the read, delete and toggle actions, and postbacks carry the form
            // saves. The same action name can mean both: editschedule loads the form on GET and
            // saves it on postback.
            if (!page.IsPostBack)
            {
                // A GET without "action" (the plain page) runs no action and reaches the count
                // query below.
                switch ((context.Request["action"] ?? "").ToLower())
                {
                    case "loadschedules": LoadSchedules(ref schedules); break;
                    case "editschedule": LoadEditSchedule(ref currentSchedule); break;
                    case "delschedule": DeleteSchedule(); break;
                    case "cascadeschedules": CascadeSchedules(); break;
                    case "scheduletbl": EditScheduleName(); break;
                    case "loadconfigs": LoadConfigs(ref configs, ref selectedAssets, ref execution, ref scanningServers); break;
                    case "addconfig": LoadSaveConfig(ref currentConfig, ref packages, ref schedules, ref assetGroups, ref reports, ref assets, ref selectedAsset, ref settings); break;
                    case "editconfig": LoadSaveConfig(ref currentConfig, ref packages, ref schedules, ref assetGroups, ref reports, ref assets, ref selectedAsset, ref settings); break;
                    case "delconfig": DeleteConfig(); break;
                    case "showlastexecuted" : ShowLastExecuted(ref executions); break;
                    case "getassetslist" : GetAssetsList(); break;
                }
                // Matched with Contains rather than equality, so any action text holding
                // chkconfigtbl toggles a configuration's Enabled flag. It runs after the switch,
                // which has no case for it.
                if ((context.Request["action"] ?? "").ToLower().Contains("chkconfigtbl"))
                {
                    SetConfigEnabled();
                }             
            }
            else
            {
                // Precondition: every postback carries an action, because ToLower is called on it
                // directly.
                switch (context.Request["action"].ToLower())
                {
                    case "addschedule": SaveSchedule(); break;
                    case "editschedule": SaveSchedule(); break;
                    case "addconfig": SaveConfig(); break;
                    case "editconfig": SaveConfig(); break;
                }                
            }

            // Only the plain page load counts assets. The count is handed back through
            // licensedAssets, and if the scalar is not a number, TryParse leaves it 0.
            if (context.Request["action"] == null)
            {
                int.TryParse(DB.ExecuteScalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208").ToString(), out licensedAssets);
            }
        }

        /// <summary>
        /// Update time for client synchronization.
        /// </summary>
        private static void SetUpdateTime()
        {
            UpdateController.Update(UpdateItem.Deployment);
        }

        private static void LoadSchedules(ref DataTable schedules)
        {
            // Loads every column of every schedule, unfiltered, for the schedule grid.
            schedules = DB.ExecuteDataset("SELECT * FROM tsysSchedule");
        }

        private static void LoadEditSchedule(ref DataRow currentSchedule)
        {
            // scheduleID must be present and numeric. An unknown ID returns no rows, and indexing
            // row 0 then throws.
            int scheduleID = int.Parse(HttpContext.Current.Request["scheduleID"]);
            currentSchedule = DB.ExecuteDataset("SELECT * FROM tsysSchedule WHERE ScheduleID = @id", DB.NewDBParameter("@id", scheduleID)).Rows[0];
        }

        /// <summary>
        /// Validates the posted form and turns the chosen execution mode into the stored fields:
        /// start time, interval ticks, and weekday and month-day bit masks. It then inserts or
        /// updates tsysSchedule and writes one JSON row describing the schedule for the grid. No
        /// error escapes; each becomes result.Error with a message.
        /// </summary>
        private static void SaveSchedule()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject result = new JsReturnObject();
            string executionMode = context.Request["executionMode"];
            string name = context.Request["name"];

            string interval;
            string executeTime;
            // Fields a mode does not use stay 0: Once stores no interval, and Interval and Daily
            // store no day masks.
            long timespan = 0;
            int weekdays = 0;
            int monthdays = 0;

            try
            {
                // Only an empty name is caught here. A missing (null) name passes and fails later
                // at Trim, which the NullReferenceException handler reports as missing fields.
                if (name == "")
                {
                    throw new ArgumentException("Schedule name must be filled in");
                }

                if (context.Request["startTime"] == "")
                {
                    throw new ArgumentException("Start time must be filled in");
                }

                // Parsed with the user's own date-time format, so the client must post the start
                // time in that format; a mismatch throws FormatException, reported as an invalid
                // date.
                DateTime startTime = DateTime.ParseExact(context.Request["startTime"], User.Current().DateTimeFormat, null);
                string monthDays = context.Request["repeatDays"];
                string weekDays = context.Request["repeatWeekDays"];
                // The first non-null of the three per-mode fields wins. The value once means a
                // single run per chosen day; anything else means repeat every N hours.
                string executeTimes = context.Request["DayExecuteTimes"] ?? context.Request["WeekExecuteTimes"] ?? context.Request["MonthExecuteTimes"];

                interval = "";
                executeTime = "";

                // Interval mode repeats every so many days, hours and minutes from the start. A
                // missing field makes int.Parse throw ArgumentNullException, which the
                // ArgumentException handler reports with the framework's message.
                if (executionMode == "Interval")
                {
                    int hours = int.Parse(context.Request["repeatHours"]);
                    int mins = int.Parse(context.Request["repeatMins"]);
                    int days = int.Parse(context.Request["repeatDays"]);

                    if (hours == 0 && mins == 0 && days == 0)
                    {
                        throw new ArgumentException("Repeat interval should at least have 1 minute");
                    }

                    // Example: 1 day, 2 hours and 30 minutes is 95,400 seconds, stored as
                    // 954,000,000,000 ticks.
                    timespan = GetInterval(days, hours, mins, 0);

                    interval = "Every " + days + "d, " + hours + "h, " + mins + "m";
                    // Keeps only the text before the first space of the formatted date, so with a
                    // date-then-time format the label shows just the date.
                    executeTime = "Starts on " + startTime.Date.ToString(User.Current().DateTimeFormat).Split(' ')[0];
                }

                else if (executionMode == "Daily")
                {
                    if (executeTimes != "once")
                    {
                        int hours = int.Parse(context.Request["DayInterval"]);
                        timespan = GetInterval(0, hours, 0, 0);
                        interval = "Every " + hours + " hours";
                    }
                    else
                    {
                        // A single daily run is stored as a 24-hour interval (864,000,000,000
                        // ticks) with the label None.
                        timespan = GetInterval(0, 24, 0, 0);
                        interval = "None";
                    }

                    executeTime = "Everyday";
                }

                else if (executionMode == "Weekly")
                {
                    // If repeatWeekDays is absent, the whole block is skipped, leaving WeekDays 0,
                    // Interval 0 and empty labels.
                    if (weekDays != null)
                    {
                        string[] days = weekDays.Split(',');
                        var dayNames = new ArrayList();
                        // The en-US abbreviated names start at Sunday, so posted day 1 maps to Sun
                        // and 7 to Sat. A value outside 1–7 throws on the array index and falls to
                        // the generic handler.
                        string[] abbrnames = new System.Globalization.CultureInfo("en-US").DateTimeFormat.AbbreviatedDayNames;

                        if (weekDays != "")
                        {
                            foreach (var day in days)
                            {
                                int currentday = int.Parse(day);
                                // Subtraction binds before the shift, so this is 1 << (day - 1).
                                // Example: days 2,4 set bits 2 and 8, giving WeekDays 10 and the
                                // label Every Mon, Wed.
                                int binaryDay = 1 << currentday - 1;
                                weekdays |= binaryDay;
                                dayNames.Add(abbrnames[currentday - 1]);
                            }
                        }
                        else
                        {
                            // An empty selection is rejected, but an absent field skips the block
                            // above without error.
                            throw new ArgumentException("No days are selected!");
                        }

                        if (executeTimes != "once")
                        {
                            int hours = int.Parse(context.Request["WeekInterval"]);
                            timespan = GetInterval(0, hours, 0, 0);
                            interval = "Every " + hours + " hours";
                        }
                        else
                        {
                            timespan = GetInterval(0, 24, 0, 0);
                            interval = "None";
                        }

                        // Day names keep the posted order, so 4,2 gives Every Wed, Mon, while the
                        // mask is the same either way.
                        executeTime = "Every " + string.Join(", ", dayNames.ToArray());
                    }
                }

                else if (executionMode == "Monthly")
                {
                    if (monthDays != null)
                    {
                        if (monthDays != "")
                        {
                            string[] days = monthDays.Split(',');
                            // Example: days 1,15 give the mask 1 | 16384 = 16385 and the labels
                            // 1st, 15th.
                            monthdays = NumberStringToBitInt(days);
                            List<string> monthDayStrings = NumbersToMonthDays(days);
                            executeTime = "Every " + string.Join(", ", monthDayStrings.ToArray());
                        }
                        else
                        {
                            throw new ArgumentException("No days are selected!");
                        }

                        // Monthly repeat uses the same once-or-every-N-hours rule as Daily and
                        // Weekly.
                        if (executeTimes != "once")
                        {
                            int hours = int.Parse(context.Request["MonthInterval"]);
                            timespan = GetInterval(0, hours, 0, 0);
                            interval = "Every " + hours + " hours";
                        }
                        else
                        {
                            timespan = GetInterval(0, 24, 0, 0);
                            interval = "None";
                        }
                    }
                }
                else if (executionMode == "Once")
                {
                    // Once stores Interval 0 and both masks as 0, so only the start time decides
                    // the run.
                    executeTime = "On " + startTime.Date.ToString(User.Current().DateTimeFormat).Split(' ')[0];
                    interval = "None";
                }

                int ID = 0;

                // The insert returns the new ScheduleID through ID, which then goes into the
                // returned grid row.
                if (context.Request["action"].ToLower() == "addschedule")
                {
                    DB.ExecuteInsert("INSERT INTO tsysSchedule(ScheduleName, StartTime, MonthDays, WeekDays, Interval, ExecutionMode) VALUES( @ScheduleName, @StartTime, @MonthDays, @WeekDays, @Interval, @ExecutionMode)", out ID,
                        DB.NewDBParameter("@ScheduleName", name.Trim()),
                        DB.NewDBParameter("@StartTime", startTime),
                        DB.NewDBParameter("@MonthDays", monthdays),
                        DB.NewDBParameter("@WeekDays", weekdays),
                        DB.NewDBParameter("@Interval", timespan),
                        DB.NewDBParameter("@ExecutionMode", executionMode));

                    
                    LoggingController.InsertLogItem(LogType.LOG_NEW_ITEM, "Added new schedule: '" + name.Trim() + "' (Schedules).", User.Current());
                }
                else if (context.Request["action"].ToLower() == "editschedule")
                {
                    ID = int.Parse(context.Request["scheduleID"]);
                    // The old name and timing fields are read before the update: the name for the
                    // log entry, the fields for the change check below.
                    var oldscheduleName = (string)DB.ExecuteScalar("Select ScheduleName from tsysSchedule WHERE ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID",ID));
                    DataRow oldSchedule = DB.ExecuteDataset("SELECT StartTime, Interval, WeekDays, MonthDays, ExecutionMode FROM tsysSchedule WHERE ScheduleID = @scheduleid", DB.NewDBParameter("@scheduleid", ID)).Rows[0];

                    DB.ExecuteNonQuery("UPDATE tsysSchedule SET ScheduleName = @ScheduleName, StartTime = @StartTime, MonthDays = @MonthDays, WeekDays = @WeekDays, Interval = @Interval, ExecutionMode = @ExecutionMode WHERE ScheduleID = @ScheduleID",
                        DB.NewDBParameter("@ScheduleName", name.Trim()),
                        DB.NewDBParameter("@StartTime", startTime),
                        DB.NewDBParameter("@MonthDays", monthdays),
                        DB.NewDBParameter("@WeekDays", weekdays),
                        DB.NewDBParameter("@Interval", timespan),
                        DB.NewDBParameter("@ExecutionMode", executionMode),
                        DB.NewDBParameter("@ScheduleID", ID));

                    // If any timing field differs, every configuration using this schedule is
                    // marked HasChanged, so a rename alone leaves them untouched. WeekDays is read
                    // as byte and MonthDays as int before comparing.
                    if ((DateTime)oldSchedule["StartTime"] != startTime || (long)oldSchedule["Interval"] != timespan || (byte)oldSchedule["WeekDays"] != weekdays || (int)oldSchedule["MonthDays"] != monthdays || (string)oldSchedule["ExecutionMode"] != executionMode)
                    {
                        DB.ExecuteNonQuery("UPDATE tsysPackageSchedule SET HasChanged = 1 WHERE ScheduleID = @scheduleid", DB.NewDBParameter("@scheduleid", ID));
                    }

                    // Only the edit path signals client synchronisation here; the add path logs
                    // without it.
                    SetUpdateTime();
                    LoggingController.InsertLogItem(LogType.LOG_UPDATE_ITEM, "Altered schedule: '" + oldscheduleName + "' (Schedules).", User.Current());
                }

                // Seven cells: name, ID, start time in the user's format, mode, run-day label,
                // interval label and an empty last cell. The name here is untrimmed, though the
                // database gets it trimmed.
                result.AddedRows.Add(new string[] { name, ID.ToString(), startTime.ToString(User.Current().DateTimeFormat), executionMode, executeTime, interval, "" });

            }
            catch (FormatException)
            {
                // Any FormatException lands here, including those from int.Parse on the hour,
                // minute and day fields, so those inputs also show the date message.
                result.Error = true;
                result.Emsg = "Invalid date format!";
            }
            catch (NullReferenceException)
            {
                result.Error = true;
                result.Emsg = "All fields must be filled in!";
            }
            catch (ArgumentException ex)
            {
                result.Error = true;
                result.Emsg = ex.Message;
            }
            catch (Exception ex)
            {
                // Unexpected errors are written to the error log file; the validation cases above
                // are not.
                ErrorLogging.LogToFile(ex, "");
                result.Error = true;
                result.Emsg = ex.Message;
            }

            context.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Inline rename from the grid: reads the old name, updates it, echoes the posted value
        /// back, then logs the old and new names. There is no try block, so a bad ScheduleID or a
        /// null value throws out of the handler before any response is written.
        /// </summary>
        private static void EditScheduleName()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject result = new JsReturnObject();
            int scheduleID = (int.Parse(context.Request["ScheduleID"]));
            string name = context.Request["value"];
            var oldscheduleName = (string)DB.ExecuteScalar("Select ScheduleName from tsysSchedule WHERE ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID", scheduleID));
            DB.ExecuteNonQuery("UPDATE tsysSchedule SET ScheduleName = @ScheduleName WHERE ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleName", name.Trim()), DB.NewDBParameter("@ScheduleID", scheduleID));
            // Echoes the posted value untrimmed, while the database receives the trimmed one.
            result.AddedRows.Add(new string[] { context.Request["value"] });
            context.Response.Write(result.GetJson());
            // The old and new names are passed to the log as separate arguments alongside the
            // message text.
            LoggingController.InsertLogItem(LogType.LOG_UPDATE_ITEM, "Altered schedule: '" + oldscheduleName + "' (Schedules).",oldscheduleName,name, User.Current());
        }


        /// <summary>
        /// Deletes a schedule unless something still links to it. In that case it answers with a
        /// Cascade error carrying the cascadeSchedules action, so the client can call
        /// CascadeSchedules to remove the schedule together with its configurations.
        /// </summary>
        private static void DeleteSchedule()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject result = new JsReturnObject();

            try
            {
                var intScheduleID = int.Parse(context.Request["ScheduleID"]);
                var schedulename = (string)DB.ExecuteScalar("Select schedulename from tsysschedule WHERE ScheduleID=@p1",DB.NewDBParameter("@p1", intScheduleID));
                // Rows in tsysAlertSchedule for this schedule block the delete before any DELETE
                // is sent.
                DataTable packageSchedules = DB.ExecuteDataset("SELECT ScheduleId FROM tsysAlertSchedule WHERE ScheduleID = @ScheduleId", DB.NewDBParameter("@ScheduleId", intScheduleID));

                if(packageSchedules.Rows.Count != 0)
                {
                    throw new Exceptions.CustomException("sqlException", "");
                }

                // A SqlException or SqlCeException raised by this delete takes the same cascade
                // path as the link check above.
                DB.ExecuteNonQuery("DELETE tsysSchedule WHERE ScheduleID=@ScheduleID", DB.NewDBParameter("@ScheduleID", intScheduleID));
                SetUpdateTime();
                LoggingController.InsertLogItem(LogType.LOG_DELETED_ITEM, "Deleted Schedule: '" + schedulename + "' (Schedules).", User.Current());

            }
            catch (Exception ex)
            {
                // Any other exception is rethrown with its stack intact, and no JSON is written.
                if(ex is SqlException || ex is SqlCeException || ex.Message == "sqlException")
                {
                    result.Error = true;
                    result.ErrorType = "Cascade";
                    result.Emsg = "There is still one or more deployment configuration(s) and/or exports linked to this schedule!<br/>Do you want to delete this schedule with all of its configurations?";
                    result.Action = "cascadeSchedules";
                }
                else
                {
                    throw;
                }
            }
            context.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Folds 1-based day numbers into a bit mask, with day n setting bit n-1. Example: 1,3,31
        /// gives 1 | 4 | 1&lt;&lt;30 = 1,073,741,829. A duplicate sets the same bit again and
        /// changes nothing, and a non-number throws FormatException.
        /// </summary>
        internal static int NumberStringToBitInt(string[] numbers)
        {
            int returnVal = 0;

            foreach (var nrs in numbers)
            {
                var currentmonthDay = int.Parse(nrs);

                int binaryMonthDay = 1 << currentmonthDay - 1;            
                
                returnVal |= binaryMonthDay;
            }

            return returnVal;
        }

        /// <summary>
        /// Adds an English ordinal suffix by checking the last one or two characters of each number
        /// string. Examples: 1 gives 1st, 21 gives 21st, 11 gives 11th, 2 gives 2nd, 22 gives 22nd
        /// and 12 gives 12th.
        /// </summary>
        internal static List<string> NumbersToMonthDays(string[] numbers)
        {
            List<string> returnVal = new List<string>();

            foreach (var number in numbers)
            {
                // length is -1 for one-digit strings, so the two-character teen check is skipped
                // for them.
                var length = number.Length - 2;
                string toAdd;

                if (number.Substring(number.Length - 1, 1) == "1" && !(length >= 0 && number.Substring(length, 2) == "11"))
                {
                    toAdd = "st";
                }
                else if (number.Substring(number.Length - 1, 1) == "2" && !(length >= 0 && number.Substring(length, 2) == "12"))
                {
                    toAdd = "nd";
                }
                else
                {
                    toAdd = "th";
                }

                returnVal.Add(number + toAdd);
            }

            return returnVal;
        }

        /// <summary>
        /// Returns TimeSpan ticks (100 ns each), the unit stored in tsysSchedule.Interval. Example:
        /// 0 days and 6 hours gives 216,000,000,000.
        /// </summary>
        internal static long GetInterval(int days, int hours, int mins, int secs)
        {
            TimeSpan span = new TimeSpan(days, hours, mins, secs);
            return span.Ticks;
        }

        /// <summary>
        /// Fills the configuration grid. One query lists every visible configuration with its
        /// package, schedule, asset group and report names; the outer joins keep a row even when it
        /// has no schedule or group. Then, for each configuration, it queries the explicit asset
        /// names, plus the last run time when exactly one scanning server exists.
        /// </summary>
        private static void LoadConfigs(ref DataTable configs, ref Dictionary<int, List<string>> selectedAssets, ref Dictionary<string, DateTime> execution, ref DataTable scanningServers)
        {
            configs = DB.ExecuteDataset(@"SELECT ps.PackageScheduleID AS ConfigID, p.PackageName, p.PackageID, s.ScheduleName, a.AssetGroup,r.Reporttitle , 
                                          ps.LinkType, ps.Enabled, ps.Creator, ps.CreationDate, ps.Modifier, ps.ModificationDate, ps.WOL, ps.WOLTime, ps.DeployAfterScan, p.RunMode   
                                          FROM TsysPackageSchedule ps 
                                          JOIN tsysPackages p ON ps.PackageID = p.PackageID 
                                          LEFT OUTER JOIN tsysSchedule s ON ps.ScheduleID = s.ScheduleID 
                                          LEFT OUTER JOIN tblAssetGroups a ON ps.AssetGroupID = a.AssetGroupID 
                                          LEFT OUTER JOIN tsysReports r ON ps.Reportquery = r.Reportquery
                                          WHERE Visible = 1");
            selectedAssets = new Dictionary<int, List<string>>();
            // Both maps are rebuilt on every call, so no entries from the caller remain.
            execution = new Dictionary<string, DateTime>();
            foreach (DataRow config in configs.Rows)
            {
                List<string> selectedAssetList = new List<string>();
                // tsysPackageScheduleAsset.ScheduleID holds the configuration ID, as SaveConfig
                // writes it, so ConfigID is passed for it.
                foreach (DataRow asset in DB.ExecuteDataset("SELECT a.AssetName FROM tblAssets a JOIN tsysPackageScheduleAsset psa ON psa.AssetID = a.AssetID WHERE psa.ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID", (int)config["ConfigID"])).Rows)
                {
                    selectedAssetList.Add(asset["AssetName"].ToString());
                }
                // ConfigID is the primary key alias, so each key is added once. Every
                // configuration gets a list, which is empty if it links no assets.
                selectedAssets.Add((int)config["ConfigID"], selectedAssetList);

                // Re-read for every configuration. With no configurations, the caller's
                // scanningServers is left as passed in.
                scanningServers = DB.ExecuteDataset("SELECT servername FROM tsysASServers");

                {
                    // With one scanning server, the grid shows its last run inline. With several,
                    // no execution entry is added, and per-server times come from ShowLastExecuted
                    // instead.
                    if (scanningServers.Rows.Count == 1)
                    {
                        // The RIGHT JOIN keeps the server row even when it has no execution
                        // record, giving a NULL LastRun rather than no row.
                        var lastRunPerServer = DB.ExecuteDataset(@"SELECT PackageScheduleID, LastRun, Servername FROM tsysPackageExecution
                                                                                     RIGHT JOIN tsysASServers on Servername = ScanServer 
                                                                                     WHERE PackageScheduleID = @ConfigID OR PackageScheduleID IS NULL", DB.NewDBParameter("@ConfigID", (int)config["ConfigID"]));

                        DateTime time;

                        // A configuration that never ran shows DateTime.MinValue, whether no row
                        // came back or LastRun was NULL or empty.
                        if (lastRunPerServer.Rows.Count == 0)
                        {
                            time = DateTime.MinValue;
                        }
                        else if (lastRunPerServer.Rows[0]["LastRun"] != System.DBNull.Value && !string.IsNullOrEmpty(lastRunPerServer.Rows[0]["LastRun"].ToString()))
                        {
                            time = (DateTime)lastRunPerServer.Rows[0]["LastRun"];
                        }
                        else
                        {
                            time = DateTime.MinValue;
                        }

                        execution.Add(config["ConfigID"].ToString(), time);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Loads every dropdown source for the add/edit configuration form. For editconfig it also
        /// loads the stored configuration row and, for explicit-asset links, the chosen assets.
        /// </summary>
        private static void LoadSaveConfig(ref DataRow currentConfig, ref DataTable packages, ref DataTable schedules, ref DataTable assetGroups, ref DataTable reports, ref DataTable assets, ref DataTable selectedAsset, ref DataRow settings)
        {
            HttpContext context = HttpContext.Current;

            packages = DB.ExecuteDataset("SELECT PackageID, PackageName, RunMode FROM tsysPackages WHERE Enabled = 1 ORDER BY PackageName");
            schedules = DB.ExecuteDataset("SELECT ScheduleID, ScheduleName FROM tsysSchedule ORDER BY ScheduleName");
            assetGroups = DB.ExecuteDataset("SELECT AssetGroupID, AssetGroup FROM tblAssetGroups ORDER BY AssetGroup");
            // Assumes tsysConfig has at least one row, and only that first row's DeploymentRunMode
            // is used.
            settings = DB.ExecuteDataset("SELECT DeploymentRunMode FROM tsysConfig").Rows[0];

            // The application-level IsSqlServer flag picks the catalog query. Both queries keep
            // only reports whose view mentions an AssetID column: the SQL Server branch checks the
            // view's columns, and the other branch searches the stored query text.
            if ((Boolean)HttpContext.Current.Application["IsSqlServer"])
            {
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports r 
                                                JOIN sysobjects v ON v.name COLLATE DATABASE_DEFAULT = r.Reportquery COLLATE DATABASE_DEFAULT 
                                                JOIN syscolumns c ON c.id = v.id WHERE c.name 
                                                LIKE '%AssetID%' AND v.type='v' 
                                                ORDER BY r.Reporttitle");
            }
            else
            {
                reports = DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportName, r.Reportquery FROM tsysreports AS r 
                                            INNER JOIN tsysDBobjects AS o ON r.Reportquery = o.DBobjName 
                                            WHERE o.Query LIKE '%AssetID%' ORDER BY r.Reporttitle");
            }

            if (context.Request["action"].ToLower() == "editconfig")
            {
                int configID = int.Parse(context.Request["configID"]);
                currentConfig = DB.ExecuteDataset("SELECT * FROM TsysPackageSchedule WHERE PackageScheduleID = @ID", DB.NewDBParameter("@ID", configID)).Rows[0];
                // LinkType 2 is the explicit asset list, the same type SaveConfig requires assets
                // for. Other types leave selectedAsset as passed in.
                if (int.Parse(currentConfig["LinkType"].ToString()) == 2)
                {
                    selectedAsset = DB.ExecuteDataset("SELECT a.AssetID, a.Assetname FROM tblAssets a JOIN tsysPackageScheduleAsset psa ON psa.AssetID = a.AssetID WHERE psa.ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID", configID));
                }
            }
        }

        /// <summary>
        /// Handles three cases chosen by request fields. If config is present, an existing
        /// configuration is flagged to run now. Otherwise, if visible is absent, a normal
        /// configuration is added or edited; if visible is present, a hidden one-off configuration
        /// is inserted with RunNow 1 and no schedule. Validation failures throw ArgumentException,
        /// and every exception ends as result.Error with its message.
        /// </summary>
        private static void SaveConfig()
        {
            HttpContext context = HttpContext.Current;
            int ID;
            object assetGroupID = DBNull.Value;
            int packageID, linkType, runMode, retryTime;
            Boolean runAfterScan;

            JsReturnObject result = new JsReturnObject();

            try
            {
                if (context.Request["package"] == null)
                {
                    throw new ArgumentException("No package is selected ! If there are no packages please create one !");
                }
                packageID = int.Parse(context.Request["package"]);

                object reportQuery = DBNull.Value, retryDate;
                // Wake-on-LAN is on whenever the field is posted at all, whatever its value.
                Boolean wol = context.Request["WakeOnLan"] != null;
                object WOLTime = DBNull.Value;

                // The boot time is optional, but when posted it must be an integer from 0 to 30.
                // The range ArgumentExceptions are not FormatExceptions, so they pass the inner
                // catch unchanged.
                if (context.Request["WakeOnLanTime"] != null)
                {
                    try
                    {
                        WOLTime = int.Parse(context.Request["WakeOnLanTime"]);

                        if (int.Parse(WOLTime.ToString()) < 0)
                        {
                            throw new ArgumentException("The estimated boot time can not be smaller than 0!");
                        }

                        if (int.Parse(WOLTime.ToString()) > 30)
                        {
                            throw new ArgumentException("The estimated boot time can not be bigger than 30!");
                        }
                    }
                    catch (FormatException)
                    {
                        throw new ArgumentException("The estimated boot time has to be an integer!");
                    }
                }

                // retry must be posted and numeric. With retry 1, retryDate is now plus retryTime
                // hours; for example, retryTime 4 at 10:00 gives 14:00.
                Boolean retry = int.Parse(context.Request["retry"]) == 1;

                retryDate = DBNull.Value;
                retryTime = 0;

                if (retry)
                {
                    retryTime = int.Parse(context.Request["retryTime"]);
                    retryDate = DateTime.Now.AddHours(retryTime);
                }

                // Run mode for the package
                runMode = int.Parse(DB.ExecuteScalar("SELECT TOP 1 RunMode FROM tsysPackages WHERE PackageID = @PackageID", DB.NewDBParameter("@PackageID", packageID)).ToString());

                if (runMode == -1) // Means, run mode chosen in deployment mode.
                {
                    runMode = int.Parse(context.Request["runMode"]);
                }

                ID = 0;

                // A posted config ID skips every other field and only marks that configuration to
                // run now, with the current user as executor.
                if (context.Request["config"] == null)
                {
                    linkType = int.Parse(context.Request["assetType"]);
                    object reportParams;
                    // The posted filters text is wrapped as-is in a small JSON object with the
                    // user's date format, and only the format is JavaScript-string encoded. With
                    // no filters, the value is an empty string. Example: filters [1] and format
                    // dd/MM/yyyy give { "filters" : [1], "dateFomat" : "dd/MM/yyyy"}.
                    string filters = context.Request["filters"] != null ? "{ \"filters\" : " + context.Request["filters"] + ", \"dateFomat\" : \"" + HttpUtility.JavaScriptStringEncode(User.Current().DateTimeFormat) + "\"}" : "";

                    if (!string.IsNullOrEmpty(context.Request["params"]))
                    {
                        reportParams = context.Request["params"];
                    }
                    else
                    {
                        reportParams = DBNull.Value;
                    }

                    // Each link type keeps one target source: 0 stores the report query, 1 the
                    // asset group ID, and 2 the asset list, which is written after the save. A
                    // link type outside 0–2 passes with neither report nor group.
                    switch (linkType)
                    {
                        case 0:
                            if (context.Request["report"] == null)
                            {
                                throw new ArgumentException("No report is selected ! If there are no reports please create one or select an assetgroup!");
                            }
                            reportQuery = context.Request["report"];
                            break;
                        case 1:
                            if (context.Request["assetGroup"] == null)
                            {
                                throw new ArgumentException("No assetgroup is selected ! If there are no assetgroups please create one or select a report!");
                            }
                            assetGroupID = int.Parse(context.Request["assetGroup"]);
                            break;
                        case 2:
                            if (string.IsNullOrEmpty(context.Request["assets"]))
                            {
                                throw new ArgumentException("No assets are selected !");
                            }
                            break;
                    }

                    if (context.Request["visible"] == null)
                    {
                        // executionPlan 1 means deploy after scanning. In that case no schedule is
                        // needed, and ScheduleID is stored as NULL.
                        runAfterScan = int.Parse(context.Request["executionPlan"]) == 1;
                        object scheduleID;
                  
                        if (!runAfterScan)
                        {
                            if (context.Request["schedule"] == null)
                            {
                                throw new ArgumentException("No schedule is selected ! If there are no schedules please create one !");
                            }

                            scheduleID = int.Parse(context.Request["schedule"]);
                        }
                        else
                        {
                            scheduleID = DBNull.Value;
                        }

                        if (context.Request["action"].ToLower() == "addconfig")
                        {
                            // New visible configurations start enabled with RunNow 0. ID receives
                            // the new PackageScheduleID, which is used below for asset links.
                            DB.ExecuteInsert(@"INSERT INTO tsysPackageSchedule(PackageID, ScheduleID, AssetGroupID, Reportquery, LinkType, Enabled, Visible, CreationDate, Creator, WOL, WOLTime, DeployAfterScan, RetryDate, RetryTime, RunMode, RunNow) 
                                VALUES (@PackageID, @ScheduleID, @AssetGroupID, @Reportquery, @LinkType, 1, 1, getDate(), @Creator, @WOL, @WOLTime, @DeployAfterScan,@RetryDate, @RetryTime, @RunMode, 0)", out ID,
                                DB.NewDBParameter("@PackageID", packageID),
                                DB.NewDBParameter("@ScheduleID", scheduleID),
                                DB.NewDBParameter("@AssetGroupID", assetGroupID),
                                DB.NewDBParameter("@Reportquery", reportQuery),
                                DB.NewDBParameter("@LinkType", linkType),
                                DB.NewDBParameter("@Creator", User.Current().Displayname),
                                DB.NewDBParameter("@WOL", wol),
                                DB.NewDBParameter("@WOLTime", WOLTime),
                                DB.NewDBParameter("@DeployAfterScan", runAfterScan),
                                DB.NewDBParameter("@RetryTime", retryTime),
                                DB.NewDBParameter("@RetryDate", retryDate),
                                DB.NewDBParameter("@RunMode", runMode)
                            );
                                string scheduleName = "";
                                if (runAfterScan)
                                {
                                    scheduleName = "After scanning";
                                }
                                else
                                {
                                    // The log names the schedule of the new ScheduleID, whereas
                                    // the edit path reads the names stored before its update.
                                    scheduleName = (string)DB.ExecuteScalar("Select ScheduleName from tsysSchedule WHERE ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID", scheduleID));
                                }
                                var packageName = (string)DB.ExecuteScalar("Select packagename from tsyspackages WHERE packageid = @packageid",DB.NewDBParameter("@packageid",packageID));
                                LoggingController.InsertLogItem(LogType.LOG_NEW_ITEM, "Added new deployment configuration with package '" + packageName + "' and schedule '" + scheduleName + "' (Configurations).", User.Current());
                        }
                        else if (context.Request["action"].ToLower() == "editconfig")
                        {
                            ID = int.Parse(context.Request["configID"]);

                            string scheduleName = "";
                            if (runAfterScan)
                            {
                                scheduleName = "After scanning";
                            }
                            else
                            {
                                // Read before the UPDATE, so the log names the configuration's
                                // previous schedule and package.
                                scheduleName = (string)DB.ExecuteScalar("Select ScheduleName from tsysSchedule join tsysPackageSchedule on tsysSchedule.ScheduleID = tsysPackageSchedule.ScheduleID  WHERE PackageScheduleID = @PackageScheduleID", DB.NewDBParameter("@PackageScheduleID", ID));
                            }
                            var packageName = (string)DB.ExecuteScalar("Select packagename from tsyspackages join tsysPackageSchedule on tsyspackages.packageid = tsysPackageSchedule.packageid  WHERE PackageScheduleID = @PackageScheduleID", DB.NewDBParameter("@PackageScheduleID", ID));
                            
                            DB.ExecuteNonQuery(@"UPDATE tsysPackageSchedule SET PackageID = @PackageID, ScheduleID = @ScheduleID , AssetGroupID = @AssetGroupID, Reportquery = @Reportquery, LinkType = @LinkType, 
                                Modifier = @Modifier, ModificationDate = getDate(), WOL = @WOL, WOLTime = @WOLTime, DeployAfterScan = @DeployAfterScan, RetryTime = @RetryTime, RetryDate = @RetryDate, RunMode = @RunMode
                                WHERE PackageScheduleID = @PackageScheduleID",
                                DB.NewDBParameter("@PackageID", packageID),
                                DB.NewDBParameter("@ScheduleID", scheduleID),
                                DB.NewDBParameter("@AssetGroupID", assetGroupID),
                                DB.NewDBParameter("@Reportquery", reportQuery),
                                DB.NewDBParameter("@LinkType", linkType),
                                DB.NewDBParameter("@PackageScheduleID", ID),
                                DB.NewDBParameter("@Modifier", User.Current().Displayname),
                                DB.NewDBParameter("@WOL", wol),
                                DB.NewDBParameter("@WOLTime", WOLTime),
                                DB.NewDBParameter("@DeployAfterScan", runAfterScan),
                                DB.NewDBParameter("@RetryTime", retryTime),
                                DB.NewDBParameter("@RetryDate", retryDate),
                                DB.NewDBParameter("@RunMode", runMode)
                            );
                                LoggingController.InsertLogItem(LogType.LOG_UPDATE_ITEM, "Altered deployment configuration with package '" + packageName + "' and schedule '" + scheduleName + "' (Configurations).", User.Current());
        
                        }
                    }
                    else
                    {
                        // Hidden configuration: Visible 0, RunNow 1, no schedule and
                        // DeployAfterScan false, with report parameters and filters stored. The
                        // creator is also recorded as executor.
                        DB.ExecuteInsert(@"INSERT INTO tsysPackageSchedule(PackageID, ScheduleID, AssetGroupID, Reportquery, LinkType, Enabled, Visible, CreationDate, Creator, Executor, WOL, WOLTime, ReportParams, RetryDate, DeployAfterScan, RetryTime, RunMode, RunNow, Filters) 
                                VALUES (@PackageID, @ScheduleID, @AssetGroupID, @Reportquery, @LinkType, 1, 0, getDate(), @Creator, @Executor, @WOL, @WOLTime, @ReportParams, @RetryDate, @DeployAfterScan, @RetryTime, @RunMode, 1, @Filters)", out ID,
                                DB.NewDBParameter("@PackageID", packageID),
                                DB.NewDBParameter("@ScheduleID", DBNull.Value),
                                DB.NewDBParameter("@AssetGroupID", assetGroupID),
                                DB.NewDBParameter("@Reportquery", reportQuery),
                                DB.NewDBParameter("@LinkType", linkType),
                                DB.NewDBParameter("@Creator", User.Current().Displayname),
                                DB.NewDBParameter("@Executor", User.Current().Displayname),
                                DB.NewDBParameter("@WOL", wol),
                                DB.NewDBParameter("@WOLTime", WOLTime),
                                DB.NewDBParameter("@ReportParams", reportParams),
                                DB.NewDBParameter("@RetryDate", retryDate),
                                DB.NewDBParameter("@DeployAfterScan", false),
                                DB.NewDBParameter("@RetryTime", retryTime),
                                DB.NewDBParameter("@RunMode", runMode),
                                DB.NewDBParameter("@Filters", filters)
                            );
                    }

                    if (linkType == 2)
                    {
                        // Asset links are replaced wholesale: old rows for this configuration are
                        // deleted, then one row is inserted per posted ID. For a new ID the delete
                        // removes nothing. Example: assets 5,9 give two rows.
                        DB.ExecuteNonQuery("DELETE tsysPackageScheduleAsset WHERE ScheduleID = @ScheduleID", DB.NewDBParameter("@ScheduleID", ID));

                        foreach (string assetID in context.Request["assets"].Split(','))
                        {
                            // A non-numeric or empty entry, such as one from a trailing comma,
                            // throws FormatException partway through, after the earlier rows have
                            // already been inserted.
                            int ass = int.Parse(assetID);
                            DB.ExecuteNonQuery("INSERT INTO tsysPackageScheduleAsset (ScheduleID,AssetID) VALUES (@ScheduleID, @AssetID)", DB.NewDBParameter("@ScheduleID", ID), DB.NewDBParameter("@AssetID", ass));
                        }
                    }
                }
                else
                {
                    ID = int.Parse(context.Request["config"]);
                    DB.ExecuteNonQuery("UPDATE tsysPackageSchedule set RunNow = 1, Executor = @Executor WHERE PackageScheduleID = @PackageScheduleID", DB.NewDBParameter("@Executor", User.Current().Displayname), DB.NewDBParameter("@PackageScheduleID", ID));
                }
                
                SetUpdateTime();

                // On success the client gets one row of 19 empty cells; on failure only Error and
                // Emsg carry meaning.
                result.AddedRows.Add(new string[] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" });
            }
            catch (Exception ex)
            {
                // CustomException is matched by exact type, so its subclasses are still logged to
                // file.
                if(ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex , "");
                }
                result.Error = true;
                result.Emsg = ex.Message;
            }
            context.Response.Write(result.GetJson());
        }

        /// <summary>
        /// Sets Enabled from the posted 0/1 value. The log records the previous state as the
        /// opposite of the new one and takes the schedule and package names from the request, not
        /// the database.
        /// </summary>
        private static void SetConfigEnabled()
        {
            HttpContext context = HttpContext.Current;

            var id = int.Parse(context.Request["ID"]);
            var enabled = int.Parse(context.Request["enabled"]);

            DB.ExecuteNonQuery("UPDATE tsysPackageSchedule SET Enabled=@enabled WHERE PackageScheduleID = @PackageScheduleID", DB.NewDBParameter("@PackageScheduleID", id), DB.NewDBParameter("@enabled", enabled));
            SetUpdateTime();
            LoggingController.InsertLogItem(LogType.LOG_UPDATE_ITEM, "Altered 'Enabled' checkbox of deployment configuration with schedule '" + context.Request["schedule"] + "' and package '" + context.Request["package"] + "' (Schedules).", !Convert.ToBoolean(enabled), Convert.ToBoolean(enabled), User.Current(),"checkbox");
        }

        /// <summary>
        /// Deletes one configuration by ID, taking the package and schedule names for the log from
        /// the request.
        /// </summary>
        private static void DeleteConfig()
        {
            HttpContext context = HttpContext.Current;

            int id = int.Parse(context.Request["ID"]);

            DB.ExecuteNonQuery("DELETE tsysPackageSchedule WHERE PackageScheduleID = @PackageScheduleID", DB.NewDBParameter("@PackageScheduleID", id));
            SetUpdateTime();
            LoggingController.InsertLogItem(LogType.LOG_DELETED_ITEM, "Deleted deployment configuration with package '" + context.Request["package"] + "' and schedule '" + context.Request["schedule"] + "' (Configurations).", User.Current());
        }

        /// <summary>
        /// Second step after DeleteSchedule's Cascade prompt. It removes every configuration on the
        /// schedule first, so none still refers to it, then the schedule itself. It reads id rather
        /// than ScheduleID and writes no response and no log entry.
        /// </summary>
        private static void CascadeSchedules()
        {
            int id = int.Parse(HttpContext.Current.Request["id"]);

            DB.ExecuteNonQuery("DELETE tsysPackageSchedule WHERE ScheduleID=@ScheduleID", DB.NewDBParameter("@ScheduleID", id));
            DB.ExecuteNonQuery("DELETE tsysSchedule WHERE ScheduleID=@ScheduleID", DB.NewDBParameter("@ScheduleID", id));

            SetUpdateTime();
        }

        /// <summary>
        /// Builds a map from server name to last run for one configuration, with one query per
        /// scanning server; a server with no record maps to DateTime.MinValue. Server names must be
        /// unique, because Dictionary.Add throws on a repeat.
        /// </summary>
        private static void ShowLastExecuted(ref Dictionary<string, DateTime> executions)
        {
            HttpContext context = HttpContext.Current;
            DataTable scanningServers = DB.ExecuteDataset("SELECT servername FROM tsysASServers");
            executions = new Dictionary<string, DateTime>();

            foreach (DataRow server in scanningServers.Rows)
            {
                // ConfigID is passed as the raw request string, and only the first matching row's
                // LastRun is used.
                DataTable time = DB.ExecuteDataset(@"SELECT LastRun FROM tsysPackageExecution
                                            WHERE PackageScheduleID = @ConfigID AND ScanServer = @Server", DB.NewDBParameter("@Server", server["Servername"]), DB.NewDBParameter("@ConfigID", context.Request["ConfigID"]));

                executions.Add(server["Servername"].ToString(), time.Rows.Count == 0 ? DateTime.MinValue : (DateTime)time.Rows[0]["LastRun"]);
            }
        }

        /// <summary>
        /// Answers a paged, searchable asset table request. It reads the echo counter, page start,
        /// page length, search text and sort direction, fetches all matching assets, pages them in
        /// memory, writes a JSON object built by hand, then ends the response.
        /// </summary>
        private static void GetAssetsList()
        {
            var sb = new StringBuilder();
            HttpContext context = HttpContext.Current;
            int displayCounter, iDisplayLength, iDisplayStart;
            string search, temp;

            displayCounter = int.Parse(context.Request.Params["sEcho"]);
            iDisplayLength = int.Parse(context.Request.Params["iDisplayLength"]);
            iDisplayStart = int.Parse(context.Request.Params["iDisplayStart"]);
            // The search text is wrapped in % for a contains match and passed as a parameter; an
            // empty search matches every name.
            search = "%" + context.Request.Params["sSearch"] + "%";
            string sortDirection = context.Request["sSortDir_0"];


            sb = new StringBuilder();
            sb.Clear();

            // The sort clause is one of two fixed strings, and anything but desc sorts ascending.
            // The filters on asset type and custom state are fixed in the query.
            DataTable tableResults = DB.ExecuteDataset(@"SELECT tblAssets.AssetID, tblAssets.AssetName, tsysAssetTypes.AssetTypeIcon10 AS icon
                            FROM tblAssets INNER JOIN
                              tsysAssetTypes ON tblAssets.Assettype = tsysAssetTypes.AssetType INNER JOIN
                              tblAssetCustom ON tblAssets.AssetID = tblAssetCustom.AssetID
                            WHERE (tblAssets.AssetName LIKE @p1) AND (tsysAssetTypes.AssetType = -1) AND (tblAssetCustom.State = 1) " + (sortDirection == "desc" ? "ORDER BY assetName DESC" : "ORDER BY assetName ASC")
            , DB.NewDBParameter("@p1", search));

            // The total and filtered counts are both the matched row count, because the search is
            // applied in SQL.
            int recordsTotal = tableResults.Rows.Count;
            sb.Clear();
            temp = string.Empty;
            int recordsFiltered = recordsTotal;
            int recordsReturned = recordsTotal;


            // Example: start 20 with length 10 returns rows 21–30 of the matches, and a start past
            // the end returns none.
            foreach (DataRow row in tableResults.AsEnumerable().Skip(iDisplayStart).Take(iDisplayLength))
            {
                sb.Append('{');
                // Each row's ID is asset_ followed by the AssetID. Column 0 is a checkbox and
                // column 1 is the HTML-encoded name.
                sb.Append(string.Format("\"DT_RowId\":{0},", ("asset_" + row["assetID"]).ToJSON()));
                sb.Append(string.Format("\"0\":{0},", "<input type=\"checkbox\" class=\"chksoft\"/>".ToJSON()));
                sb.Append(string.Format("\"1\":{0}", HttpUtility.HtmlEncode(row["AssetName"].ToString()).ToJSON()));
                sb.Append("},");
            }
            temp = sb.ToString();
            // Drops the trailing comma after the last row object. With no rows the string is empty
            // and is left alone.
            if (temp.Length > 1)
            {
                temp = temp.Remove(temp.Length - 1);
            }

            sb.Clear();
            sb.Append('{');
            sb.Append("\"sEcho\": ");
            sb.Append(displayCounter);
            sb.Append(',');


            sb.Append("\"iTotalRecords\": ");
            sb.Append(recordsReturned);
            sb.Append(',');

            sb.Append("\"iTotalDisplayRecords\": ");
            sb.Append(recordsFiltered);
            sb.Append(',');

            sb.Append("\"aaData\": [");
            sb.Append(temp);
            sb.Append(']');
            sb.Append('}');

            temp = sb.ToString();
            // Clears anything already buffered so only this JSON is sent, and End stops further
            // page processing.
            context.Response.Clear();
            context.Response.Write(temp);
            context.Response.End();

        }
    }
}
