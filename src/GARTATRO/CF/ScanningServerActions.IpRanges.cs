/*
 * Handles the web requests that add, edit and delete IP range scan targets and add workgroup scan
 * targets for a scanning server, reading every value from form fields of the current request. Add
 * and edit check field lengths, write the row to tsysIPScanRanges, notify core services through
 * UpdateController, and then call AddScanTime, which reads the saved row back to estimate the scan
 * duration and flags ranges that run long. They then build the HTML cells for the client table and
 * return them in a JsReturnObject. SQL Server and SQL Server Compact duplicate-key errors become a
 * readable message instead of an exception. Credential mappings follow each range by its
 * IprangeID, so the ID is always read while the row still exists.
 */
#region

using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;

#endregion

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        //Returns row for table
        private static JsReturnObject AddIPrange()
        {
            // AddIPrange takes the form from HttpContext.Current rather than from a parameter, so
            // it only works during a request. On success AddedRows gets one full table row. On any
            // caught failure, Error and Emsg are set instead.
            var context = System.Web.HttpContext.Current;
            var jsreturnObject = new JsReturnObject();
            try
            {
                // The length limits run before int.Parse, which caps the timeout at two digits (≤
                // 99) and each port at five digits (≤ 99999).
                if (context.Request["txtPingTimeout"].Length > 000002)
                {
                    // These validation throws are caught by the last catch in this method and come
                    // back as Emsg. A missing field makes Request return null, so .Length throws a
                    // NullReferenceException, which that same catch logs and returns.
                    throw new CustomException(
                        "Ping Time-out is too big. Please enter a smaller number.");
                }
                if (context.Request["SSHPort"].Length > 000005)
                {
                    throw new CustomException("SSH port is too big. Please enter a smaller number.");
                }
                if (context.Request["SIPPort"].Length > 000005)
                {
                    throw new CustomException("SIP port is too big. Please enter a smaller number.");
                }

                var servername = System.Web.HttpUtility.UrlDecode(context.Request["servername"]);
                string iprangeFrom = System.Text.RegularExpressions.Regex.Replace(context.Request["txtIpstart"], "0*([0-9]+)", "${1}");
                string iprangeTo = System.Text.RegularExpressions.Regex.Replace(context.Request["txtIpend"], "0*([0-9]+)", "${1}");

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description))
                {
                    if (description.Length > 1000)
                    {
                        throw new CustomException(
                            "The allowed max. charachters of the description field is 1000.");
                    }
                }

                // A ticked checkbox posts "on" and an unticked one posts nothing. The null then
                // fails the comparison, so each flag is 1 or 0 and never anything else.
                var enabler = (context.Request["enabledcheck"] == "on") ? 1 : 0;
                // int.Parse throws a FormatException on empty or non-digit text. The general catch
                // logs it and returns its message, and nothing has been written at that point.
                var pingTimeout = int.Parse(context.Request["txtPingTimeout"]);
                var ipIgnoreWindows = (context.Request["chNewWindowsOnly"] == "on") ? 1 : 0;
                var ipIgnoreUnknownWindows = (context.Request["chWindows"] == "on") ? 1 : 0;
                var nossh = (context.Request["chNoSSH"] == "on") ? 1 : 0;
                var savePingedId = (context.Request["savePingedId"] == "on") ? 1 : 0;
                var dontPing = (context.Request["chPing"] == "on") ? 1 : 0;
                var day1 = (context.Request["chMon"] == "on") ? 1 : 0;
                var day2 = (context.Request["chTue"] == "on") ? 1 : 0;
                var day3 = (context.Request["chWed"] == "on") ? 1 : 0;
                var day4 = (context.Request["chThu"] == "on") ? 1 : 0;
                var day5 = (context.Request["chFri"] == "on") ? 1 : 0;
                var day6 = (context.Request["chSat"] == "on") ? 1 : 0;
                var day7 = (context.Request["chSun"] == "on") ? 1 : 0;
                // The day times are kept as the raw posted strings and are null when a field is
                // absent. In the checksum string below, a null adds nothing to the concatenation.
                var day1time = context.Request["txtMon"];
                var day2time = context.Request["txtTue"];
                var day3time = context.Request["txtWed"];
                var day4time = context.Request["txtThu"];
                var day5time = context.Request["txtFri"];
                var day6time = context.Request["txtSat"];
                var day7time = context.Request["txtSun"];
                // These three fields default to an empty string. So waittime is stored as ""
                // rather than null when txtRecurr is not posted.
                var recurring = (context.Request["chRecurring"] ?? "") == "on" ? 1 : 0;
                var waittime = context.Request["txtRecurr"] ?? "";
                // minutes is 1 only for the exact text "Minutes". Any other value, or no value,
                // gives 0.
                var minutes = (context.Request["minhourip"] ?? "") == "Minutes" ? 1 : 0;
                // The ports are parsed here so they go into the checksum and the insert as
                // integers. The five-character limit above keeps them within int range.
                var sshPort = int.Parse(context.Request["SSHPort"]);
                var sipPort = int.Parse(context.Request["SIPPort"]);

                // The checksum covers the raw txtIpstart/txtIpend (before zero stripping), the
                // parsed timeout and ports, the seven day times and waittime, in this exact order.
                // If it does not match, nothing is stored and the result has no rows and no error.
                if (General.ValidChecksum(context.Request["chksm"], context.Request["txtIpstart"] +
                                                                     context.Request["txtIpend"] + pingTimeout +
                                                                     sshPort + day1time + day2time + day3time +
                                                                     day4time + day5time + day6time + day7time +
                                                                     waittime + sipPort))
                {
                    // ExecuteInsert fills this with the identity of the new row. The Scan now
                    // link, the Show schedule and Show options links, and the credential mapping
                    // all use it.
                    int id;
					
                    // Column IPIgnoreWindows takes the chWindows box, and IPIgnoreKnownWindows
                    // takes chNewWindowsOnly. The local variable names do not line up with the
                    // columns, so match by parameter, not by name.
                    DB.ExecuteInsert(
                        @"INSERT INTO tsysIPScanRanges 
                                        (Servername,Ipstart,Ipend,Enabled,PingTimeout,IPIgnoreWindows,DontPing,Day1,Day2,Day3,Day4,Day5,Day6,Day7,Day1time,Day2time,Day3time,
                                        Day4time,Day5time,Day6time,Day7time,NoSSH,Recurring,Minutes,Waittime,SSHport,SIPPort,SavePingedIP,Description,IPIgnoreKnownWindows)
                                        VALUES(@servername,@ipstart,@ipend,@enabled,@pingTimeout,@ipIgnoreWindows,@dontPing,@day1,@day2,@day3,@day4,@day5,@day6,@day7,
                                        @day1time,@day2time,@day3time,@day4time,@day5time,@day6time,@day7time,@noSsh,@recurring,@minutes,@waittime,@sshPort,@sipPort,
                                        @savePingedIp,@description,@newWindowsOnly)", out id,
                        DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@ipstart", iprangeFrom),
                        DB.NewDBParameter("@ipend", iprangeTo), DB.NewDBParameter("@enabled", enabler),
                        DB.NewDBParameter("@pingTimeout", pingTimeout), DB.NewDBParameter("@ipIgnoreWindows", ipIgnoreUnknownWindows),
                        DB.NewDBParameter("@dontPing", dontPing), DB.NewDBParameter("@day1", day1),
                        DB.NewDBParameter("@day2", day2), DB.NewDBParameter("@day3", day3), DB.NewDBParameter("@day4", day4),
                        DB.NewDBParameter("@day5", day5), DB.NewDBParameter("@day6", day6), DB.NewDBParameter("@day7", day7),
                        DB.NewDBParameter("@day1time", day1time), DB.NewDBParameter("@day2time", day2time),
                        DB.NewDBParameter("@day3time", day3time), DB.NewDBParameter("@day4time", day4time),
                        DB.NewDBParameter("@day5time", day5time), DB.NewDBParameter("@day6time", day6time),
                        DB.NewDBParameter("@day7time", day7time), DB.NewDBParameter("@noSsh", nossh),
                        DB.NewDBParameter("@recurring", recurring), DB.NewDBParameter("@minutes", minutes),
                        DB.NewDBParameter("@waittime", waittime), DB.NewDBParameter("@sshPort", sshPort),
                        DB.NewDBParameter("@sipPort", sipPort), DB.NewDBParameter("@savePingedIp", savePingedId),
                        DB.NewDBParameter("@description", description), DB.NewDBParameter("@newWindowsOnly", ipIgnoreWindows));

                    //Update core services about changes
                    UpdateController.Update(UpdateItem.IpScanRanges);

                    // This runs after the insert because AddScanTime reads the ping timeout back
                    // from the new row.
                    string duration = AddScanTime(iprangeFrom, iprangeTo, servername);
                    // show is the range cell. It is plain black unless the estimate comes back
                    // red.
                    string show = "<span style='color:#000000'>" + System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo) + "</span>";
                    // AddScanTime returns "<text>,<color>". When index 1 is red, the cell floats
                    // an info icon whose rel attribute carries the estimate text from index 0.
                    if (duration.Split(',')[1] == "#FF0000")
                    {
                        show = "<span style='color:#FF0000; float:left;'>" + System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo) +
                               "</span><img align='absmiddle' class='infoImageBalloon' style='cursor: help;float:right;' src='../../images/unknown16.png' width='10' height='10' rel='E"+
							   "Estimate scanning time is " + duration.Split(',')[0] +"'/>";

                    }

                    // Cells are positional, and the empty strings keep their slots. The range text
                    // is HTML-encoded for display and URL-encoded inside links.
                    string[] row =
                    {
                "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=3&amp;UniqueInfo=" 
				+ id + "&amp;Servername=" + System.Web.HttpUtility.UrlEncode(servername)  + "' " + (enabler == 0 ? "disabled='disabled'" : "") 
				+ " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() 
				+ "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>", 
				System.Web.HttpUtility.HtmlEncode(servername),
                System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo), 
				"<input type='checkbox' class='checkenabled iprangescanningenabled' name='chkEnabled' " + ConvertChecked(enabler) + " title='Enabled'/>", 
                "<img src='" + General.PathPrefix() + "images/network.gif' width='16' height='16'>",
                "IP Range",
                show,
                System.Web.HttpUtility.HtmlEncode(description), 
				"<span class='lock'><a href='ShowSchedule.aspx?type=IPrange&amp;at=1&amp;IprangeID=" + id 
				+ "' class='ShowIPSchedule showdetails'><img width='9' height='9' src='" + General.PathPrefix() 
				+ "images/expand.gif' style='padding-top:1px'/>&nbsp;Show schedule</a></span>",
                "<span class='lock'><a href='ShowOptions.aspx?type=IPrange&amp;at=1&amp;IprangeID=" + id 
				+ "' class='ShowIPOptions showdetails'><img width='9' height='9' src='" + General.PathPrefix() 
				+ "images/expand.gif' style='padding-top:1px'/>&nbsp;Show options</a></span>", "",
                "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=3&UniqueInfo=" 
				+ System.Web.HttpUtility.UrlEncode(iprangeFrom + "-" + iprangeTo) + "&amp;Servername=" + System.Web.HttpUtility.UrlEncode(servername) 
				+ "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" + General.PathPrefix() + "images/edit.png'/></a>", 
                "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>", ""};

                    // The row is added before logging and mapping run. If either of those throws,
                    // the general catch also appends the originalvalue row, so AddedRows can hold
                    // two entries alongside Error.
                    jsreturnObject.AddedRows.Add(row);
                    // The log entry uses the zero-stripped start and end and the current user,
                    // under LoggingType.Insert.
                    LoggingController.InsertLogItem(
                        (int) LoggingType.Insert,
                        "Added Scanning target of type 'IP Range' with start '" + iprangeFrom + "' and end '" + iprangeTo +
                        "'. (Scanning targets)", User.Current());
                    // Uses the identity value returned by the insert, so it must stay after
                    // ExecuteInsert.
                    CredentialMappingsController.UpdateMapping(CredentialMappingType.IPRange, id.ToString());
                }
            }
            catch (SqlException ex)
            {
                // Error is set first. Emsg then holds either the duplicate message or the raw code
                // and text.
                jsreturnObject.Error = true;
                // 2601 and 2627 are the SQL Server duplicate-key errors (unique index and unique
                // constraint). Only the first error in the collection is checked.
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    jsreturnObject.Emsg = "This IP range already exists! \n Please enter a unique IP range.";
                }
                else
                {
                    // ErrorCode is the exception's HRESULT, not the SQL error number. So this
                    // message shows the HRESULT followed by the server's text.
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                // This branch covers the same duplicate case for a SQL Server Compact database,
                // which reports the error through NativeError rather than Number.
                jsreturnObject.Error = true;
                // 25016 is the SQL Server Compact error for a duplicate value in a unique index.
                if (ex.Errors[0].NativeError == 25016)
                {
                    jsreturnObject.Emsg = "This IP range already exists! \n Please enter a unique IP range.";
                }
                else
                {
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // This compares the exact type, so only a plain CustomException (a user-facing
                // validation message) skips the log file. Subclasses are still logged.
                if (ex.GetType() != typeof (CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                jsreturnObject.Error = true;
                // ex.Message becomes Emsg whether or not the exception was written to the log
                // file.
                jsreturnObject.Emsg = ex.Message;
                // On failure, the submitted originalvalue comes back as a single-cell row
                // alongside the error.
                jsreturnObject.AddedRows.Add(new[] {System.Web.HttpUtility.HtmlEncode(context.Request["originalvalue"])});
            }
            // Every path reaches this return. Error is only set inside the catch blocks, so a
            // checksum mismatch returns an object that carries neither rows nor an error.
            return jsreturnObject;
        }

        /// <summary>
        /// Estimates how long a scan of the stored range takes. It reads PingTimeout from the saved
        /// row, so callers must run it after the row is inserted or updated under these exact start
        /// and end values. Rows[0] throws if no such row exists.
        /// </summary>
        internal static String AddScanTime(String ipstart, String ipend, String servername)
        {

            // ipRangeLength is a long so that sums across first-octet spans stay in range. Each
            // first-octet step adds 255*255*255 = 16,581,375.
            var ipRangeLength = 0L;

            // pingTimeOut stays as text here and is only parsed at the division below. A
            // non-numeric stored value would throw there.
            var pingTimeOut = DB.ExecuteDataset("Select PingTimeout from TsysIPScanRanges Where Servername = @servername AND Ipstart = @ipstart AND Ipend = @ipend",
                new System.Data.IDbDataParameter[] { DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@ipstart", ipstart),
                DB.NewDBParameter("@ipend", ipend)}).Rows[0]["PingTimeout"].ToString();
            // The octets are compared as strings, so start and end must both be in the same
            // zero-stripped form. An octet that is equal in both adds nothing.
            try
            {
                var ipStart = ipstart.Split('.');
                var ipEnd = ipend.Split('.');
                // When a start octet is larger than its end octet, the loop body never runs and
                // that octet adds 0.
                if (ipStart[0] != ipEnd[0])
                {
                    var sIp1 = int.Parse(ipStart[0]);
                    var eIp1 = int.Parse(ipEnd[0]);
                    for (var i = sIp1; i <= eIp1; i++)
                    {
                        ipRangeLength += 255*255*255;
                    }
                }
                if (ipStart[1] != ipEnd[1])
                {

                    var sIp2 = int.Parse(ipStart[1]);
                    var eIp2 = int.Parse(ipEnd[1]);
                    for (var i = sIp2; i <= eIp2; i++)
                    {
                        ipRangeLength += 255*255;
                    }
                }
                if (ipStart[2] != ipEnd[2])
                {

                    var sIp3 = int.Parse(ipStart[2]);
                    var eIp3 = int.Parse(ipEnd[2]);
                    for (var i = sIp3; i <= eIp3; i++)
                    {
                        ipRangeLength += 255;
                    }
                }
                // A string with fewer than four parts throws an index error here or earlier. So
                // does a non-numeric octet, through int.Parse. The empty catch keeps whatever was
                // summed so far, and the estimate carries on from that partial count.
                if (ipStart[3] != ipEnd[3])
                {

                    var sIp4 = int.Parse(ipStart[3]);
                    var eIp4 = int.Parse(ipEnd[3]);
                    for (var i = sIp4; i <= eIp4; i++)
                    {
                        ipRangeLength += 1;
                    }
                }
            }
            catch
            {
            }

            // threads keeps 0 when no tsysASServers row matches the server name. The long division
            // below then throws a DivideByZeroException.
            var threads = 0;
            // If the query returns several rows, the value from the last row wins.
            foreach (System.Data.DataRow rows in DB.ExecuteDataset("SELECT IPscanThreads from tsysASServers WHERE servername = @servername",
                new System.Data.IDbDataParameter[] { DB.NewDBParameter("@servername",servername) }).Rows)
            {
                threads = int.Parse(rows["IPscanThreads"].ToString());
            }

            // This is long integer division, so fractions of a second are dropped. For example, 50
            // addresses × a timeout of 2 ÷ 10 threads = 10 seconds. AddScanTime runs inside the
            // callers' try blocks, so a throw here reaches their general catch after the row has
            // already been saved.
            var duration = (ipRangeLength * int.Parse(pingTimeOut)) / threads;        
            var color = "#000";
            // 240*60 = 14400 seconds, so an estimate over four hours is flagged red. Callers
            // compare against the literal "#FF0000", so the two strings have to change together.
            if(duration > 240*60 )
                color = "#FF0000";
            // The long converts implicitly to the double that FromSeconds takes. For example,
            // 20000 seconds gives 0 days 5 hours 33 minutes 20 seconds, which is over 14400 and so
            // turns red.
            var time = TimeSpan.FromSeconds(duration);
            // Returns "<text>,<color>". Callers split on ',' and take [0] as the text and [1] as
            // the color. The formatted text must never contain a comma.
            return string.Format("{0} days {1} hours {2} minutes {3} second(s)", time.Days, time.Hours, time.Minutes,
                time.Seconds) + "," + color;
        }


        /// <summary>
        /// Returns the checked attribute only for 1. Any other value leaves the checkbox unchecked.
        /// </summary>
        private static String ConvertChecked(int check)
        {
            return check == 0x00000001 ? "checked='checked'" : "";
        }

        /// <summary>
        /// Removes one IP range found by server name and the "start-end" text in UniqueInfo. Unlike
        /// the other handlers, it takes the context as a parameter, returns nothing and has no
        /// catch, so any failure reaches its caller. It writes no log entry.
        /// </summary>
        private static void DelIprange(System.Web.HttpContext context)
        {
            var servername = System.Web.HttpUtility.UrlDecode(context.Request["servername"]);
            var link = new[] {'-'};
            // UniqueInfo is "start-end". Spaces are removed from both parts before they are
            // matched against the stored values.
            var details = context.Request["UniqueInfo"].Split(link);
            // If UniqueInfo has no '-', details[1] throws an IndexOutOfRangeException before
            // anything is read or deleted.
            var ipend = details[1].Replace(" ", "");
            var ipstart = details[0].Replace(" ", "");

            // The ID is read before the delete because the row is gone afterwards, and
            // RemoveMapping still needs it.
            var iprangeId =
                int.Parse(DB.ExecuteScalar(
                    "SELECT TOP 1 IprangeID FROM tsysIPScanRanges WHERE Servername = @servername AND Ipstart = @ipstart AND Ipend = @ipend",
                    DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@ipstart", ipstart),
                DB.NewDBParameter("@ipend", ipend)).ToString());

            // The delete matches the same server, start and end as the ID lookup above. Each
            // statement declares its own parameter names.
            DB.ExecuteNonQuery("DELETE FROM tsysIPScanRanges WHERE Servername = @servername AND Ipstart = @Ipstart AND Ipend = @Ipend",
                DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@Ipstart", ipstart), DB.NewDBParameter("@Ipend", ipend));

            // Services are notified only after the row is deleted, so they see the new state.
            UpdateController.Update(UpdateItem.IpScanRanges);
            CredentialMappingsController.RemoveMapping(iprangeId.ToString(), CredentialMappingType.IPRange);
        }

        /// <summary>
        /// Updates the row found by server name and the original start and end in UniqueInfo. Each
        /// new value comes from its own field or, when that field is absent, from the single
        /// "value" field. On success it returns a five-cell row for the edited line, not the full
        /// row that AddIPrange builds.
        /// </summary>
        private static JsReturnObject EditIprange()
        {
            var context = System.Web.HttpContext.Current;
            var jsreturnObject = new JsReturnObject();
            try
            {
                // The field names differ from AddIPrange (PingTimeout instead of txtPingTimeout,
                // Enabled instead of enabledcheck, Description instead of description), so the
                // edit form posts its own keys.
                if (context.Request["PingTimeout"].Length > 000002)
                {
                    throw new CustomException("Ping Time-out is too big. Please enter a smaller number.");
                }
                if (context.Request["SSHPort"].Length > 000005)
                {
                    throw new CustomException("SSH port is too big. Please enter a smaller number.");
                }
                if (context.Request["SIPPort"].Length > 000005)
                {
                    throw new CustomException("SIP port is too big. Please enter a smaller number.");
                }

                var servername = System.Web.HttpUtility.UrlDecode(context.Request["servername"]);
                var link = new[] { '-' };
                // The original start and end identify the row to update. The new values may differ
                // from them.
                var details = context.Request["UniqueInfo"].Split(link);
                //Revert if error with split
                var origIpstart = details[0] ?? (System.Text.RegularExpressions.Regex.Replace(context.Request["originalvalue"], "0*([0-9]+)", "${1}"));
                // The original start and end are used exactly as posted, with no zero stripping.
                // They must therefore match the stored text character for character for the UPDATE
                // to find the row.
                var origIpend = details[1] ?? (System.Text.RegularExpressions.Regex.Replace(context.Request["originalvalue"], "0*([0-9]+)", "${1}"));

                // When Ipstart/Ipend are absent, the single "value" field is used instead, with
                // leading zeros stripped as in AddIPrange.
                var iprangeTo = context.Request["Ipend"] ?? (System.Text.RegularExpressions.Regex.Replace(context.Request["value"], "0*([0-9]+)", "${1}"));
                var iprangeFrom = context.Request["Ipstart"] ??
                                  (System.Text.RegularExpressions.Regex.Replace(context.Request["value"], "0*([0-9]+)", "${1}"));

                // The ports are passed to the database as strings, without parsing. Only the
                // five-character limit above applies to them.
                var sshPort = context.Request["SSHport"]?? context.Request["value"];
                var sipPort = context.Request["SIPport"] ?? context.Request["value"];

                // As in AddIPrange, a non-numeric timeout throws a FormatException here, before
                // the UPDATE runs.
                var pingTimeout = int.Parse(context.Request["PingTimeout"]);
                var ipIgnoreWindows = (context.Request["chNewWindowsOnly"] == "on") ? 1 : 0;
                var ipIgnoreUnknownWindows = (context.Request["chWindows"] == "on") ? 1 : 0;
                var nossh = (context.Request["chNoSSH"] == "on") ? 1 : 0;
                var savePingedId = (context.Request["savePingedId"] == "on") ? 1 : 0;
                var dontPing = (context.Request["chPing"] == "on") ? 1 : 0;

                // Here the day flags, times, recurrence and wait time come from
                // GetscanScheduleFromRequest rather than from separate fields.
                var sc = GetscanScheduleFromRequest(context);

                var enabler = (context.Request["Enabled"] == "on") ? 1 : 0;

                // The description falls back to "value" like the range and the ports. The
                // 1000-character limit below applies to whichever text was chosen.
                var description = context.Request["Description"] ?? context.Request["value"];
                if (!string.IsNullOrWhiteSpace(description))
                {
                    if (description.Length > 1000)
                    {
                        throw new CustomException(
                            "The allowed max. charachters of the description field is 1000.");
                    }
                }
                // If the original start and end match no row, the UPDATE changes nothing and the
                // code goes on. AddScanTime then looks up the new values, and its Rows[0] needs
                // such a row to exist.
                DB.ExecuteNonQuery(
                    @"UPDATE tsysIPScanRanges SET Ipstart = @ipstart, Ipend = @ipend, Enabled = @enabled, PingTimeout = @pingTimeout, IPIgnoreWindows = @ipIgnoreWindows, 
                                    DontPing = @dontPing, Day1 = @day1, Day2 = @day2, Day3 = @day3, Day4 = @day4, Day5 = @day5, Day6 = @day6, Day7 = @day7, Day1time = @day1time, 
                                    Day2time = @day2time, Day3time = @day3time, Day4time = @day4time, Day5time = @day5time, Day6time = @day6time, Day7time = @day7time, NoSSH = @noSsh, 
                                    Recurring = @recurring, Minutes = @minutes, Waittime = @waittime, SSHport = @sshPort, SIPPort = @sipPort, SavePingedIP = @savePingedIp, 
                                    Description = @description, IPIgnoreKnownWindows = @ipIgnoreKnownWindows 
                                    WHERE Servername = @servername AND Ipstart = @originalIpstart AND Ipend = @originalIpend", DB.NewDBParameter("@servername", servername),
                    DB.NewDBParameter("@originalIpstart", origIpstart), DB.NewDBParameter("@originalIpend", origIpend),
                    DB.NewDBParameter("@ipstart",iprangeFrom),
                    DB.NewDBParameter("@ipend", iprangeTo), DB.NewDBParameter("@enabled", enabler),
                    DB.NewDBParameter("@pingTimeout", pingTimeout), DB.NewDBParameter("@ipIgnoreWindows", ipIgnoreUnknownWindows),
                    DB.NewDBParameter("@dontPing", dontPing), DB.NewDBParameter("@day1", sc.Day1),
                    DB.NewDBParameter("@day2", sc.Day2), DB.NewDBParameter("@day3", sc.Day3),
                    DB.NewDBParameter("@day4", sc.Day4), DB.NewDBParameter("@day5", sc.Day5),
                    DB.NewDBParameter("@day6", sc.Day6), DB.NewDBParameter("@day7", sc.Day7),
                    DB.NewDBParameter("@day1time", sc.Day1Time), DB.NewDBParameter("@day2time", sc.Day2Time),
                    DB.NewDBParameter("@day3time", sc.Day3Time), DB.NewDBParameter("@day4time", sc.Day4Time),
                    DB.NewDBParameter("@day5time", sc.Day5Time), DB.NewDBParameter("@day6time", sc.Day6Time),
                    DB.NewDBParameter("@day7time", sc.Day7Time), DB.NewDBParameter("@noSsh", nossh),
                    DB.NewDBParameter("@recurring", sc.Recurring), DB.NewDBParameter("@minutes", sc.Minutes),
                    DB.NewDBParameter("@waittime", sc.Waittime), DB.NewDBParameter("@sshPort", sshPort),
                    DB.NewDBParameter("@sipPort", sipPort), DB.NewDBParameter("@savePingedIp", savePingedId),
                    DB.NewDBParameter("@description", description), DB.NewDBParameter("@ipIgnoreKnownWindows", ipIgnoreWindows));
                
                //Update core services about changes
                UpdateController.Update(UpdateItem.IpScanRanges);

                // This runs after the UPDATE so the estimate uses the new range and ping timeout.
                string duration = AddScanTime(iprangeFrom, iprangeTo, servername);
                // The display rule is the same as in AddIPrange, except that here the icon path is
                // prefixed with General.PathPrefix().
                string show = "<span style='color:#000000'>" + System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo) + "</span>";
                if (duration.Split(',')[1] == "#FF0000")
                {
                    show = "<span style='color:#FF0000; float:left;'>" + System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo) +
                           "</span><img align='absmiddle' class='infoImageBalloon' style='cursor: help;float:right;' src='" + General.PathPrefix() + "images/unknown16.png' width='10' height='10' rel='E" +
						   "Estimate scanning time is " + duration.Split(',')[0] + "'/>";

                }

                // The ID is looked up by the new start and end, because the update may have
                // changed them.
                var iprangeID =
                    (int)DB.ExecuteScalar("SELECT IprangeID FROM tsysIPScanRanges WHERE Servername=@servername AND Ipstart=@ipstart AND Ipend=@ipend",
                        DB.NewDBParameter("@servername", servername), DB.NewDBParameter("@ipstart", iprangeFrom),
                        DB.NewDBParameter("@ipend", iprangeTo));

                // The credential mapping is refreshed for the edited range's ID, so mappings stay
                // attached across a change of start or end.
                CredentialMappingsController.UpdateMapping(CredentialMappingType.IPRange, iprangeID.ToString());
                // The edited row has its own layout: range display, description, range text, edit
                // link, enabled flag.
                string[] editedRow =
                       {
                    show, System.Web.HttpUtility.HtmlEncode(description),
                    System.Web.HttpUtility.HtmlEncode(iprangeFrom + "-" + iprangeTo),
                    "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=3&UniqueInfo=" + System.Web.HttpUtility.UrlEncode(iprangeFrom + "-" + iprangeTo) 
					+ "&amp;Servername=" + System.Web.HttpUtility.UrlEncode(servername) + "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" 
					+ General.PathPrefix() + "images/edit.png'/></a>", enabler.ToString()};
                // The last cell is enabler.ToString(), which is always "1" or "0".
                jsreturnObject.AddedRows.Add(editedRow);
            }
            catch (SqlException ex)
            {
                // A new start and end that collide with an existing row arrive here with a
                // duplicate number. The failed single UPDATE leaves the old values in place.
                jsreturnObject.Error = true;
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    jsreturnObject.Emsg = "This IP range already exists! \n Please enter a unique IP range.";
                }
                else
                {
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsreturnObject.Error = true;
                if (ex.Errors[0].NativeError == 25016)
                {
                    jsreturnObject.Emsg = "This IP range already exists! \n Please enter a unique IP range.";
                }
                else
                {
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof (CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                jsreturnObject.Error = true;
                jsreturnObject.Emsg = ex.Message;
                // As in AddIPrange, the posted originalvalue comes back HTML-encoded as a
                // single-cell row next to the error.
                jsreturnObject.AddedRows.Add(new[] {System.Web.HttpUtility.HtmlEncode(context.Request["originalvalue"])});
            }
            return jsreturnObject;
        }

        /// <summary>
        /// Inserts a workgroup scan target for a server and returns one table row shaped like the
        /// IP range row. "Autoscan" fills the schedule cell and the options cells are empty. There
        /// is no checksum and no length check other than the description, and no credential mapping
        /// is made.
        /// </summary>
        private static JsReturnObject AddWorkgroup()
        {
            var context = System.Web.HttpContext.Current;
            var jsreturnObject = new JsReturnObject();
            // This handler reads "Servername" and "Description", not the lower-case keys that
            // AddIPrange uses.
            var servername = System.Web.HttpUtility.UrlDecode(context.Request["Servername"]);
            var workgroup = context.Request["WorkgroupTxt"];
            string description = context.Request["Description"];
            // This check runs before the try block, so its CustomException reaches the caller
            // instead of being returned in Emsg.
            if (!string.IsNullOrWhiteSpace(description))
            {
                if (description.Length > 1000)
                {
                    throw new CustomException(
                        "The allowed max. charachters of the description field is 1000.");
                }
            }
            var enabler = (context.Request["enabledcheck"] == "on") ? 1 : 0;
            try
            {
                // The workgroup and description go into the table exactly as posted, and are null
                // when those fields are absent.
                DB.ExecuteNonQuery(
                    "INSERT INTO tsysASWorkgroups(Servername, Workgroup, Description, Enabled) VALUES(@Servername,@Workgroup,@Description,@Enabled)",
                    DB.NewDBParameter("@Servername", servername), DB.NewDBParameter("@Workgroup", workgroup),
                    DB.NewDBParameter("@Description", description), DB.NewDBParameter("@Enabled", enabler));

                //Update core services about changes
                UpdateController.Update(UpdateItem.AsWorkgroups);

                // The workgroup is URL-encoded in hrefs and HTML-encoded in rel and visible text.
                string[] row =
                {
                "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=2&amp;UniqueInfo=" + System.Web.HttpUtility.UrlEncode(workgroup)  
				+ "&amp;Servername=" + System.Web.HttpUtility.UrlEncode(servername) + "' rel='" + System.Web.HttpUtility.HtmlEncode(workgroup) + "' " 
				+ (enabler == 0 ? "disabled='disabled'" : "") + " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() 
				+ "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>", 
				System.Web.HttpUtility.HtmlEncode(servername), System.Web.HttpUtility.HtmlEncode(workgroup), 
				"<input type='checkbox' class='checkenabled workgroupscanningenabled' name='chkEnabled' " + ConvertChecked(enabler) + " title='Enabled'/>", 
                "<img src='" + General.PathPrefix() + "images/workgroup.png' width='16' height='16'>",
                "Workgroup", 
                System.Web.HttpUtility.HtmlEncode(workgroup), System.Web.HttpUtility.HtmlEncode(description), "Autoscan", "", "",
                "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=2&UniqueInfo=" + System.Web.HttpUtility.UrlEncode(workgroup) 
				+ "&amp;Servername=" + System.Web.HttpUtility.UrlEncode(servername) + "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" 
				+ General.PathPrefix() + "images/edit.png'/></a>", 
                "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>", ""};

                // Exactly one row is added on success, before logging. As in AddIPrange, a logging
                // failure makes the catch append a second, originalvalue row.
                jsreturnObject.AddedRows.Add(row);

                // The log message uses the raw workgroup text, not its encoded forms.
                LoggingController.InsertLogItem((int) LoggingType.Insert,
                    "Added Scanning target of type 'Workgroup' with name '" + workgroup + "'. (Scanning targets)",
                    User.Current());
            }
            catch (SqlException ex)
            {
                jsreturnObject.Error = true;
                // The same SQL Server duplicate numbers as for ranges, 2601 and 2627, are mapped
                // here to the workgroup message.
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    jsreturnObject.Emsg = "This workgroup already exists! \n Please enter a unique workgroup.";
                }
                else
                {
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsreturnObject.Error = true;
                // NativeError 25016 is the same SQL Server Compact duplicate code checked in the
                // range handlers.
                if (ex.Errors[0].NativeError == 25016)
                {
                    jsreturnObject.Emsg = "This workgroup already exists! \n Please enter a unique workgroup.";
                }
                else
                {
                    jsreturnObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof (CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                jsreturnObject.Error = true;
                jsreturnObject.Emsg = ex.Message;
                jsreturnObject.AddedRows.Add(new[] { System.Web.HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            // Only the catch blocks set Error. A description that is too long never reaches this
            // return, because its exception was thrown before the try.
            return jsreturnObject;
        }
    }
}
