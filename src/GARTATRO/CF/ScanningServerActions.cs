/*
 * Server-side handlers for a scanning-server settings page. They manage four kinds of rows:
 * do-not-scan asset exclusions, IP exclusions, eventlog-only scan schedules and weekly computer or
 * Active Directory scan schedules. Each handler reads its form fields from
 * HttpContext.Current.Request and writes with parameterized DB calls. After each change it calls
 * UpdateController.Update with the matching UpdateItem. Add handlers also check a client checksum
 * before writing. Results go back as a JsReturnObject, written straight to the response as JSON or
 * returned to the caller. On failure, Error and Emsg are set, and the request's originalvalue is
 * echoed back in AddedRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using GARTATRO.Exceptions;
using GARTATRO.WS.Exclude;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.Controllers;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        /// <summary>
        /// Adds an asset name to TsysDonotscan, either for the posted server or for every server in
        /// tsysASServers when isGlobal is set. It writes the JSON result to the current page's
        /// response, not as a return value.
        /// </summary>
        private static void Addexclusion()
        {
            // The handler is cast to Page so the JSON can be written through its Response at the
            // end.
            Page currentPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // One result object collects rows or errors along every path, including the catch
            // block.
            JsReturnObject ret = new JsReturnObject();
            string errormessage = "";
            try
            {
                string exclusion = context.Request["exclude"];
                String comment = context.Request["comment"];
                string servername = context.Request["servername"];
                // Only the exact string "true" makes the exclusion global; a missing or other
                // value means the posted server only.
                bool isGlobal = context.Request["isGlobal"] == "true";
                // This lookup runs before the character check and only for the posted server. Its
                // result decides the non-global branch and whether a row is returned to the
                // client.
                bool valueExists = DB.ExecuteScalar("SELECT AssetName FROM TsysDonotscan WHERE Servername = @ServerName AND Assetname=@Assetname", DB.NewDBParameter("@ServerName", servername), DB.NewDBParameter("@Assetname", exclusion)) != null;
                // A forbidden character throws a plain Exception, not a CustomException, so the
                // catch block also logs it to file before returning the message.
                if (exclusion.Contains('\\')
                    || exclusion.Contains('=')
                    || exclusion.Contains(':')
                    || exclusion.Contains(';')
                    || exclusion.Contains('"')
                    || exclusion.Contains('<')
                    || exclusion.Contains('>')
                    || exclusion.Contains(','))
                    throw new Exception("'\\ = | : ; \" < > ,' are not allowed in the assetname. ");



                // The checksum covers the exclusion text alone. If it does not match, nothing is
                // written and the result goes back with no rows and no error flag.
                if (General.ValidChecksum(context.Request["chksm"], exclusion))
                {
                    // In global mode, each server in tsysASServers is handled on its own; servers
                    // that already hold the name are counted, not rewritten.
                    if (isGlobal)
                    {
                        DataTable servernames = DB.ExecuteDataset("SELECT ServerName FROM tsysASServers");
                        int existCount = 0;
                        foreach (DataRow r in servernames.Rows)
                        {
                            // Per-server existence check, so only servers without this asset name
                            // get a new row.
                            if (DB.ExecuteScalar("SELECT AssetName FROM TsysDonotscan WHERE Servername = @ServerName AND Assetname=@Assetname", DB.NewDBParameter("@ServerName", r["ServerName"].ToString()), DB.NewDBParameter("@Assetname", exclusion)) == null)
                            {
                                DB
                                    .ExecuteNonQuery("INSERT INTO TsysDonotscan(AssetName, Comment, ServerName) VALUES(@AssetName, @Comment,@ServerName)"
                                        ,DB.NewDBParameter("@AssetName", exclusion)
                                        , DB.NewDBParameter("@Comment", comment)
                                        , DB.NewDBParameter("@ServerName", r["ServerName"]));
                                // The update signal is raised after each insert, so a global add
                                // across several servers raises it several times.
                                UpdateController.Update(UpdateItem.DoNotScan);

                            }
                            else
                            {
                                existCount++;
                            }
                        }
                        // Partial duplicates are not an error. Example: three servers, name
                        // already on one, gives existCount 1. That is not equal to 3, so
                        // errormessage stays empty and the add succeeds for the other two.
                        if (existCount > 0)
                        {
                            // With a single server, any existing row means the whole request was a
                            // duplicate.
                            if (servernames.Rows.Count == 1)
                            {
                                errormessage = "This computer is already excluded.";
                            }
                            else if (servernames.Rows.Count > 1 && servernames.Rows.Count == existCount)
                            {
                                errormessage = "This computer is already exluded in all scanservers.";
                            }
                        }
                    }
                    else if(!valueExists)
                    {
                           // Non-global insert for the posted server, reached only when the
                           // earlier lookup found no matching row.
                           DB
                                   .ExecuteNonQuery(
                                       "INSERT INTO TsysDonotscan(AssetName, Comment, ServerName) VALUES(@AssetName, @Comment,@ServerName)",
                                       DB.NewDBParameter("@AssetName", exclusion),
                                       DB.NewDBParameter("@Comment", comment),
                                       DB.NewDBParameter("@ServerName", servername));

                           UpdateController.Update(UpdateItem.DoNotScan); 
                     }
                    else
                     {
                            // A duplicate on the posted server in non-global mode is reported as
                            // an error instead of inserted.
                            errormessage = "This computer is already excluded.";
                     }
                    // An empty message means success. The update is signalled once more here,
                    // after any per-insert signals above.
                    if (string.IsNullOrEmpty(errormessage))
                    {
                        UpdateController.Update(UpdateItem.DoNotScan);
                        // valueExists refers only to the posted server. So in global mode, if that
                        // server already had the name, other servers may still get inserts but no
                        // row is returned for display.
                        if (!valueExists)
                            ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(exclusion), HttpUtility.HtmlEncode(comment) });
                    }
                    else
                    {
                        ret.Error = true;
                        ret.Emsg = errormessage;
                    }
                }
               
                
            }
            catch (Exception ex)
            {
                // The exact-type comparison means only CustomException itself skips file logging;
                // any other exception, including subclasses, is logged.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                // The client's original value is sent back so it can restore the edited cell after
                // a failure.
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });


            }

            // Retourneren van data naar de client

            currentPage.Response.Write(ret.GetJson());
        }

        /// <summary>
        /// Deletes one exclusion row matched by asset name and server name. It writes no response
        /// and has no catch, so an exception reaches the caller.
        /// </summary>
        private static void DelTsysDonotscan()
        {

            HttpContext context = HttpContext.Current;
            // The AssetID field carries the asset name, which is what the DELETE matches on.
            string AssetID = context.Request["AssetID"];
            string ServerName = context.Request["ServerName"];
            DB.ExecuteNonQuery("DELETE FROM TsysDonotscan WHERE AssetName=@AssetName AND Servername=@Servername"
                                    ,DB.NewDBParameter("@AssetName", AssetID)
                                    , DB.NewDBParameter("@Servername", ServerName));

            // Signals that the do-not-scan list changed, as every write in this class does for its
            // own item.
            UpdateController.Update(UpdateItem.DoNotScan);


        }

        /// <summary>
        /// Updates the name and comment of one exclusion row and writes a JSON result. It serves
        /// both a full form post, which sends AssetID and Comment, and an inline cell edit, which
        /// sends value and originalvalue.
        /// </summary>
        private static void EditTsysDonotscan()
        {
            Page currentPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                // With AssetID present, the new and old names are both AssetID, so only the
                // comment changes.
                String exclude = context.Request["AssetID"] ?? context.Request["value"];
                // When Comment is absent, the posted value is used as the comment as well as the
                // new name.
                String Comment = context.Request["Comment"] ?? context.Request["value"];
                // In an inline edit, the row to update is found by the name before editing, taken
                // from originalvalue.
                String orExclude = context.Request["AssetID"] ?? context.Request["originalvalue"];
                string ServerName = context.Request["ServerName"];
                // The WHERE clause uses both the old name and the server name, so the same asset
                // name on other servers is left untouched.
                DB.ExecuteNonQuery("UPDATE TsysDonotscan SET AssetName=@exclude, [Comment]=@Comment WHERE AssetName=@AssetName AND Servername=@Servername"
                                    ,DB.NewDBParameter("@AssetName", orExclude)
                                    , DB.NewDBParameter("@exclude", exclude)
                                    , DB.NewDBParameter("@Comment", Comment)
                                    , DB.NewDBParameter("@Servername", ServerName));
                UpdateController.Update(UpdateItem.DoNotScan);
                // The returned cell is the posted value, HTML-encoded for display. A form post
                // without value returns an encoded null.
                ret.AddedRows.Add(new string[]
                                      {
                                          HttpUtility.HtmlEncode(context.Request["value"])
                                      });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            // Retourneren van data naar de client
            currentPage.Response.Write(ret.GetJson());

        }

        /// <summary>
        /// Flags one scanning server to scan all its IP ranges by setting IPscannow to 1 on its
        /// tsysASServers row. It replies with plain text, not JSON.
        /// </summary>
        private static void ScanAllIpRanges()
        {
            Page currentPage = (Page)HttpContext.Current.Handler;
            // The server name is URL-decoded again after ASP.NET has already decoded the request
            // field.
            string ServerName = HttpUtility.UrlDecode(HttpContext.Current.Request["servername"]);

            DB.ExecuteNonQuery("UPDATE tsysASServers SET IPscannow=1 WHERE Servername=@Servername"
                                    ,DB.NewDBParameter("@Servername", ServerName));
            // AsServers is the update item here because the change is to the server row, not to a
            // schedule.
            UpdateController.Update(UpdateItem.AsServers);

            // Clear discards anything already buffered, so the reply is only the confirmation
            // text.
            currentPage.Response.Clear();
            currentPage.Response.Write("All IP ranges will be scanned");

            

        }

        #region Eventlog

        /// <summary>
        /// Adds an eventlog-only schedule row to tsyslogschedule. Scantype 1 means a Windows
        /// computer target and 2 means an Active Directory path. It returns a JsReturnObject
        /// holding the new table row for the client, or an error.
        /// </summary>
        private static JsReturnObject AddEventlogscan(int scantype)
        {
            HttpContext context = HttpContext.Current;
            string scantarget;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string servername = context.Request["servername"];
                // A checkbox posts "on" when ticked and nothing otherwise, so 1 or 0 is stored.
                int enabled = context.Request["enabledcheck"] == "on" ? 1 : 0;
                // Despite the name, this field holds a unit choice, minutes or hours, later
                // reduced to one letter.
                string everyXMonths = context.Request["minhourip"];
                string description;
                int ftype = scantype;

                scantarget = context.Request["Target"];
                string filterscantypeText = "Windows Computer (Eventlog only)";
                // For type 2 the target comes from the Adsi field, and the label shown in the
                // table changes to match.
                if (scantype == 2)
                {
                    scantarget = context.Request["Adsi"];
                    filterscantypeText = "Active Directory Path (Eventlog only)";
                }

                else
                {
                    scantarget = context.Request["target"];
                }
                // Any value other than "Minutes", including a missing field, becomes "H".
                if (everyXMonths == "Minutes")
                {
                    everyXMonths = "M";
                }
                else
                {
                    everyXMonths = "H";
                }

                string netbiosdomain = context.Request["DomNetbios"];
                string txtRecurring = context.Request["txtRecurr"];
                description = context.Request["Description"];
                // CustomException is used so the length error reaches the client without being
                // logged to file.
                if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");


                // The checksum covers the raw target, domain and recurrence text, taken before the
                // AD path is normalized below.
                if (General.ValidChecksum(context.Request["chksm"], scantarget + netbiosdomain + txtRecurring))
                {
                    if (scantype == 2)
                    {
                        // AD paths are passed through Utils.SplitTrimAndJoin with these separator
                        // tokens before they are stored.
                        var splitTargets = new List<string> {",", "dc=", "ou=", "cn="};
                        scantarget = Utils.SplitTrimAndJoin(scantarget, splitTargets);
                    }
                    int ScheduleID;

                    // ExecuteInsert returns the new ScheduleID through its out parameter. Every
                    // link and cell built below depends on that ID.
                    DB.ExecuteInsert(
                        "INSERT INTO tsyslogschedule(Servername,Scantype,Scantarget,Netbiosdomain,EveryXvalue,EveryX,Enabled,Description)" +
                        "VALUES(@servername,@scantype,@scantarget,@netbiosdomain,@everyXvalue,@everyX,@enabled,@description)", out ScheduleID,
                        DB.NewDBParameter("@servername", servername)
                        , DB.NewDBParameter("@scantype", ftype)
                        , DB.NewDBParameter("@scantarget", scantarget)
                        , DB.NewDBParameter("@netbiosdomain", netbiosdomain)
                        , DB.NewDBParameter("@everyXvalue", txtRecurring)
                        , DB.NewDBParameter("@everyX", everyXMonths)
                        , DB.NewDBParameter("@enabled", enabled)
                        , DB.NewDBParameter("@description", description));

                    UpdateController.Update(UpdateItem.LogSchedule);
                    // The edit-link type code is 10 for a computer target and 11 for an AD path;
                    // the schedule handlers use a different range.
                    int filtertypeInt = scantype + 9;
                    // The cell order forms one table row on the client; the client table depends
                    // on this order. Server names are URL-encoded inside links and HTML-encoded in
                    // text cells. A disabled schedule gets a disabled Scan now link.
                    String[] row = 
                        {
                            "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + 11 + "&amp;UniqueInfo=" + ScheduleID + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' " + (enabled == 0 ? "disabled='disabled'" : "") +  " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() + "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>",
                            HttpUtility.HtmlEncode(servername),
                            ScheduleID.ToString(),
                            "<input type='checkbox' class='checkenabled " + (scantype == 1 ? "eventlogcomputerscanningenabled" : "eventlogadpathscanningenabled") + "' name='chkEnabled' " + ConvertChecked(enabled) + " title='Enabled'/>",
                            " <img src='" + General.PathPrefix() + "images/event.png' width='16' height='16' > ",
                            HttpUtility.HtmlEncode(filterscantypeText),
                            HttpUtility.HtmlEncode(scantarget + "(" + netbiosdomain.ToUpper() + ")"),
                            HttpUtility.HtmlEncode(description),
                            "<a href='ShowSchedule.aspx?type=EventlogScan&amp;servername=" + HttpUtility.UrlEncode(servername) + "&amp;ScheduleID=" + ScheduleID + "' class='ShowIPSchedule showdetails'><img width='9' height='9' src='" + General.PathPrefix() + "images/expand.gif'>Show schedule</a>",
                            "",
                            "",
                            "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=" + filtertypeInt + "&UniqueInfo=" + ScheduleID + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" + General.PathPrefix() + "images/edit.png'/></a>",
                            "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>",
                            ""
                        };
                    ret.AddedRows.Add(row);
                    // The audit log records the raw request values of target or adsi and
                    // domnetbios, not the normalized target.
                    switch (scantype)
                    {
                        case 1:
                            // Log level 2 is passed with the current user for a computer target.
                            LoggingController.InsertLogItem(2, "Added Scanning target of type 'Windows computer (eventlog only)' with target '" + context.Request["target"] + "' and domain '" + context.Request["domnetbios"] + "'. (Scanning targets)",User.Current());
                            break;
                        case 2:
                            LoggingController.InsertLogItem(2, "Added Scanning target of type 'Active directory path (eventlog only)' with adsi path '" + context.Request["adsi"] + "' and domain '" + context.Request["domnetbios"] + "'. (Scanning targets)", User.Current());
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }
            // The caller serializes this object; this method writes nothing to the response.
            return ret;
        }


        /// <summary>
        /// Deletes one eventlog schedule by server and ScheduleID. int.Parse throws on a missing or
        /// non-numeric UniqueInfo, and nothing here catches it.
        /// </summary>
        private static void DelEventlogscan(HttpContext context)
        {
            HttpContext HcContext = context;

            String Servername = HcContext.Request["servername"];
            int ScheduleID = int.Parse(HcContext.Request["UniqueInfo"]);

            DB.ExecuteNonQuery("DELETE FROM tsyslogschedule WHERE Servername=@Servername AND ScheduleID=@ScheduleID"
                                    ,DB.NewDBParameter("@Servername", Servername)
                                    , DB.NewDBParameter("@ScheduleID", ScheduleID));
            // Signals the LogSchedule change after the delete.
            UpdateController.Update(UpdateItem.LogSchedule);
        }

        /// <summary>
        /// Rewrites an existing eventlog schedule. It returns a short row for the client, not the
        /// full row built by the add handler.
        /// </summary>
        private static JsReturnObject EditEventlogscan(int scantype)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string scantarget, description, everyXMonths, netbiosdomain;
                String servername = context.Request["servername"];
                // This handler reads the schedule ID from UniqueInformation. The other handlers
                // read UniqueInfo.
                int scheduleId = int.Parse(context.Request["UniqueInformation"]);
                scantarget = "";
                 
                // A computer target is stored as posted; any other scantype is treated as an AD
                // path and normalized as in the add handler.
                if (scantype == 1)
                {
                    scantarget = context.Request["target"];
                }
                else
                {
                    var splitTargets = new List<string> {",", "dc=", "ou=", "cn="};
                    scantarget = Utils.SplitTrimAndJoin(context.Request["Adsi"], splitTargets);
                }


                // Same unit mapping as on add: "Minutes" gives M, and everything else gives H.
                if (context.Request["minhourip"] == "Minutes")
                {
                    everyXMonths = "M";
                }
                else
                {
                    everyXMonths = "H";
                }
                netbiosdomain = context.Request["Netbiosdomain"];
                description = context.Request["Description"];
                if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");

               
                // Parsed as an int here, so a non-numeric recurrence raises FormatException, which
                // the catch block logs and reports.
                int everyX = int.Parse(context.Request["txtRecurr"]);
                int enabled = context.Request["enabled"] == "on" ? 1 : 0;


                // EveryX receives the unit letter and EveryXvalue the number, the same mapping as
                // the insert. Scantype is not changed by this update.
                DB.ExecuteNonQuery(@"UPDATE tsyslogschedule SET Description=@Description,
                                        EveryX=@EveryX, EveryXvalue=@EveryXvalue,Scantarget=@Scantarget,Netbiosdomain=@Netbiosdomain, 
                                        Enabled=@Enabled WHERE Servername=@Servername AND ScheduleID=@ScheduleID"
                                    ,DB.NewDBParameter("@Servername", servername)
                                    , DB.NewDBParameter("@ScheduleID", scheduleId)
                                    , DB.NewDBParameter("@EveryX", everyXMonths)
                                    , DB.NewDBParameter("@Scantarget", scantarget)
                                    , DB.NewDBParameter("@Netbiosdomain", netbiosdomain)
                                    , DB.NewDBParameter("@EveryXvalue", everyX)
                                    , DB.NewDBParameter("@Description", description)
                                    , DB.NewDBParameter("@Enabled", enabled));
                UpdateController.Update(UpdateItem.LogSchedule);

                // Five cells come back: the target with the upper-cased domain, the description,
                // the ID, an empty cell and the enabled flag as 0 or 1.
                ret.AddedRows.Add(new string[]
                                      {
                                          HttpUtility.HtmlEncode(scantarget + "(" + netbiosdomain.ToUpper() + ")"), 
                                          HttpUtility.HtmlEncode(description), 
                                          scheduleId.ToString(),
                                          "",
                                          enabled.ToString()
                                      });
            }
            catch (Exception ex)
            {
                // Same error pattern as the other handlers: log unless CustomException, then echo
                // originalvalue.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            return ret;
        }

        #endregion

        #region Scheduled scanning
        /// <summary>
        /// Adds a weekly computer-scan schedule to tsysAdsischedule, with a per-day flag and time
        /// for each of the seven days. Scantype 1 is a Windows computer and 2 an Active Directory
        /// computer path. It returns the new table row or an error.
        /// </summary>
        private static JsReturnObject AddSchedule(int scantype)
        {
            HttpContext context = HttpContext.Current;
            string scantarget;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string servername = context.Request["Servername"];
                string description;
                string netbiosdomain;
                int enabled;
                string returntext;
                string returnimagepath;
                // The label and icon for the returned row depend on the type. These icons use a
                // fixed relative path instead of General.PathPrefix.
                if (scantype == 2)
                {
                    scantarget = context.Request["Adsi"];
                    returntext = "Active Directory Computer Path";
                    returnimagepath = " <img src='../../images/ou.gif' width='16' height='16' > ";
                }
                else
                {
                    scantarget = context.Request["Target"];
                    returntext = "Windows Computer";
                    returnimagepath = " <img src='../../images/cok.png' width='16' height='16' > ";
                }
                int ftype = scantype;
                netbiosdomain = context.Request["DomNetbios"];
                enabled = context.Request["enabledcheck"] == "on" ? 1 : 0;
                // Day1 through Day7 run Monday to Sunday; each ticked checkbox gives 1, otherwise
                // 0.
                int day1 = context.Request["chMon"] == "on" ? 1 : 0;
                int day2 = context.Request["chTue"] == "on" ? 1 : 0;
                int day3 = context.Request["chWed"] == "on" ? 1 : 0;
                int day4 = context.Request["chThu"] == "on" ? 1 : 0;
                int day5 = context.Request["chFri"] == "on" ? 1 : 0;
                int day6 = context.Request["chSat"] == "on" ? 1 : 0;
                int day7 = context.Request["chSun"] == "on" ? 1 : 0;
                // Day times are kept as posted text and stored without parsing.
                string txtMon = context.Request["txtMon"];
                string txtTue = context.Request["txtTue"];
                string txtWed = context.Request["txtWed"];
                string txtThu = context.Request["txtThu"];
                string txtFri = context.Request["txtFri"];
                string txtSat = context.Request["txtSat"];
                string txtSun = context.Request["txtSun"];
                description = context.Request["Description"];
                if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");

                // The checksum covers the raw target, domain and all seven time strings in
                // Monday-to-Sunday order. In C#, a null field concatenates as empty.
                if (General.ValidChecksum(context.Request["chksm"], scantarget + netbiosdomain + txtMon + txtTue + txtWed + txtThu + txtFri + txtSat + txtSun))
                {
                    // AD paths are normalized only after the checksum has passed, so the checksum
                    // is computed on the posted form.
                    if (scantype == 2)
                    {
                        var splitTargets = new List<string> { ",", "dc=", "ou=", "cn=" };
                        scantarget = Utils.SplitTrimAndJoin(scantarget, splitTargets);
                    }

                    int ScheduleID;
                    // The new ScheduleID comes back through the out parameter and is used in every
                    // link of the returned row.
                    DB.ExecuteInsert(
                        @"INSERT INTO tsysAdsischedule(Servername,Scantarget,Scantype,Netbiosdomain,Enabled,Day1,Day2,Day3,Day4,Day5,Day6,Day7,
Day1time,Day2time,Day3time,Day4time,Day5time,Day6time,Day7time,Description) 
Values(@servername,@scantarget,@scantype,@netbiosdomain,@enabled,@day1,@day2,@day3,@day4,@day5,@day6,@day7,@day1time,@day2time,@day3time,
@day4time,@day5time,@day6time,@day7time,@description)"
                        , out ScheduleID
                        , DB.NewDBParameter("@servername", servername)
                        , DB.NewDBParameter("@scantarget", scantarget)
                        , DB.NewDBParameter("@scantype", ftype)
                        , DB.NewDBParameter("@netbiosdomain", netbiosdomain)
                        , DB.NewDBParameter("@enabled", enabled)
                        , DB.NewDBParameter("@day1", day1)
                        , DB.NewDBParameter("@day2", day2)
                        , DB.NewDBParameter("@day3", day3)
                        , DB.NewDBParameter("@day4", day4)
                        , DB.NewDBParameter("@day5", day5)
                        , DB.NewDBParameter("@day6", day6)
                        , DB.NewDBParameter("@day7", day7)
                        , DB.NewDBParameter("@day1time", txtMon)
                        , DB.NewDBParameter("@day2time", txtTue)
                        , DB.NewDBParameter("@day3time", txtWed)
                        , DB.NewDBParameter("@day4time", txtThu)
                        , DB.NewDBParameter("@day5time", txtFri)
                        , DB.NewDBParameter("@day6time", txtSat)
                        , DB.NewDBParameter("@day7time", txtSun)
                        , DB.NewDBParameter("@description", description));

                    UpdateController.Update(UpdateItem.ScheduledComputerScanning);
                    // The type code is 7 for a computer target and 8 for an AD path, and it is
                    // used in both the Scan now and edit links.
                    int filtertypeInt = scantype + 6;
                    // Same column layout as the eventlog row, so the client can place either kind
                    // into one scanning-targets table.
                    String[] row = 
                        {
                            "<a href='ScanningServerActions.aspx?action=scantargetnow&amp;type=" + filtertypeInt + "&amp;UniqueInfo=" + ScheduleID + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' " + (enabled == 0 ? "disabled='disabled'" : "") +  " class='btn scannow scanbtn'><img alt='' src='" + General.PathPrefix() + "images/scannow.png' align='absbottom' width='10' height='10' style='padding-top: 2px;'>&nbsp;Scan now</a>",
                            HttpUtility.HtmlEncode(servername), 
                            ScheduleID.ToString(),
                            "<input type='checkbox' class='checkenabled " + (scantype == 1 ? "windowscomputerscanningenabled" : "adcomputerpathscanningenabled") + "' name='chkEnabled' " + ConvertChecked(enabled) + " title='Enabled'/>",
                            returnimagepath, HttpUtility.HtmlEncode(returntext), 
                            HttpUtility.HtmlEncode(scantarget + "(" + netbiosdomain.ToUpper() + ")"), 
                            HttpUtility.HtmlEncode(description), 
                            "<a href='ShowSchedule.aspx?type=Adsischedule&amp;servername=" + HttpUtility.UrlEncode(servername) + "&amp;ScheduleID=" + ScheduleID + "' class='ShowIPSchedule showdetails'><img width='9' height='9' src='" + General.PathPrefix() + "images/expand.gif'>Show schedule</a>",
                            "",
                            "",
                            "<a href='ScanningServerActions.aspx?action=actEditScanTarget&amp;type=" + filtertypeInt + "&UniqueInfo=" + ScheduleID + "&amp;Servername=" + HttpUtility.UrlEncode(servername) + "' class='actEditScanTarget' class='table-action-editlink AddForm'><img src='" + General.PathPrefix() + "images/edit.png'/></a>",
                            "<a class='actDelScanTarget' href='#' rel='actDelScanTarget'><img src='" + General.PathPrefix() + "images/delete16.png'></a>",
                            ""
                        };
                    ret.AddedRows.Add(row);
                    // The audit entry records the posted target or adsi value and the domnetbios
                    // field.
                    switch (scantype)
                    {
                        case 1:
                            LoggingController.InsertLogItem(2, "Added Scanning target of type 'Windows computer' with target '" + context.Request["target"] + "' and domain '" + context.Request["domnetbios"] + "'. (Scanning targets)",User.Current());
                            break;
                        case 2:
                            LoggingController.InsertLogItem(2, "Added Scanning target of type 'Active directory computer path' with Adsi path '" + context.Request["adsi"] + "' and domain '" + context.Request["domnetbios"] + "'. (Scanning targets)", User.Current());
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            return ret;
        }


        /// <summary>
        /// Deletes one weekly schedule by server and ScheduleID. A missing or non-numeric
        /// UniqueInfo throws from int.Parse to the caller.
        /// </summary>
        private static void DelScheduledscan(HttpContext context)
        {
            HttpContext HcContext = context;

            String Servername = HcContext.Request["servername"];
            int ScheduleID = int.Parse(HcContext.Request["UniqueInfo"]);

            DB.ExecuteNonQuery("DELETE FROM tsysAdsischedule WHERE Servername=@Servername AND ScheduleID=@ScheduleID"
                                    , DB.NewDBParameter("@Servername", Servername)
                                    , DB.NewDBParameter("@ScheduleID", ScheduleID));
            UpdateController.Update(UpdateItem.ScheduledComputerScanning);
        }

        /// <summary>
        /// Rewrites every field of a weekly schedule, including Scantype from the argument, so an
        /// edit can switch a row between computer and AD path.
        /// </summary>
        private static JsReturnObject EditScheduledscan(int scantype)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string scantarget, description, netbiosdomain;
                String servername = context.Request["servername"];
                int scheduleId = int.Parse(context.Request["UniqueInfo"]);
                // The day flags and times come from GetscanScheduleFromRequest instead of being
                // read field by field, as the add handler does.
                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);
                // This handler reads the capitalized Enabled field; the add handler reads
                // enabledcheck.
                int enabled = context.Request["Enabled"] == "on" ? 1 : 0;
                description = context.Request["Description"];
                if (!String.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");

                scantarget = "";
                if (scantype == 1)
                {
                    scantarget = context.Request["target"];
                }
                else
                {
                    var splitTargets = new List<string> {",", "dc=", "ou=", "cn="};
                    scantarget = Utils.SplitTrimAndJoin(context.Request["Adsi"], splitTargets);
                }
                // For an inline edit, the domain falls back to the generic value field.
                netbiosdomain = context.Request["Netbiosdomain"] ?? context.Request["value"];


                // The row is matched on server name and ScheduleID together, and all seven day
                // flags and times are overwritten.
                DB.ExecuteNonQuery(@"UPDATE tsysAdsischedule SET Scantarget = @scantarget, Netbiosdomain = @netbiosdomain, Description = @description, Day1 = @day1, Day2 = @day2, 
                                    Day3 = @day3, Day4 = @day4, Day5 = @day5, Day6 = @day6, Day7 = @day7, Day1time = @day1time, Day2time = @day2time, Day3time = @day3time, 
                                    Day4time = @day4time, Day5time = @day5time, Day6time = @day6time, Day7time = @day7time, Scantype = @scantype, Enabled = @enabled 
                                    WHERE Servername = @servername AND ScheduleID = @scheduleId"
                                    , DB.NewDBParameter("@servername", servername)
                                    , DB.NewDBParameter("@scheduleId", scheduleId)
                                    , DB.NewDBParameter("@scantarget", scantarget)
                                    , DB.NewDBParameter("@netbiosdomain", netbiosdomain)
                                    , DB.NewDBParameter("@description", description)
                                    , DB.NewDBParameter("@day1", scanSchedule.Day1)
                                    , DB.NewDBParameter("@day2", scanSchedule.Day2)
                                    , DB.NewDBParameter("@day3", scanSchedule.Day3)
                                    , DB.NewDBParameter("@day4", scanSchedule.Day4)
                                    , DB.NewDBParameter("@day5", scanSchedule.Day5)
                                    , DB.NewDBParameter("@day6", scanSchedule.Day6)
                                    , DB.NewDBParameter("@day7", scanSchedule.Day7)
                                    , DB.NewDBParameter("@day1time", scanSchedule.Day1Time)
                                    , DB.NewDBParameter("@day2time", scanSchedule.Day2Time)
                                    , DB.NewDBParameter("@day3time", scanSchedule.Day3Time)
                                    , DB.NewDBParameter("@day4time", scanSchedule.Day4Time)
                                    , DB.NewDBParameter("@day5time", scanSchedule.Day5Time)
                                    , DB.NewDBParameter("@day6time", scanSchedule.Day6Time)
                                    , DB.NewDBParameter("@day7time", scanSchedule.Day7Time)
                                    , DB.NewDBParameter("@scantype", scantype)
                                    , DB.NewDBParameter("@enabled", enabled));
                UpdateController.Update(UpdateItem.ScheduledComputerScanning);
                // The reply has the same five-cell shape as the eventlog edit, so the client can
                // update either row the same way.
                ret.AddedRows.Add(new string[]
                                      {
                                          HttpUtility.HtmlEncode(scantarget + "(" + netbiosdomain.ToUpper() + ")"), 
                                          HttpUtility.HtmlEncode(description), 
                                          scheduleId.ToString(),
                                          "", 
                                          enabled.ToString()
                                      });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// Deletes one IP exclusion matched on server and address. The address is used exactly as
        /// posted, with no leading-zero stripping.
        /// </summary>
        private static void DelIpExclude()
        {
            HttpContext context = HttpContext.Current;
            String Servername = context.Request["servername"];
            String Ipaddress = context.Request["Ipaddress"];

            DB.ExecuteNonQuery("DELETE FROM tsysIPExclude WHERE Servername=@Servername AND IPaddress=@IPaddress"
                                    ,DB.NewDBParameter("@Servername", Servername)
                                    , DB.NewDBParameter("@IPaddress", Ipaddress));
            // Signals the IP exclusion change after the delete.
            UpdateController.Update(UpdateItem.IpExcluxions);
        }

        /// <summary>
        /// Adds an IP address to a server's exclusion list after removing leading zeros from each
        /// number group. It writes the JSON result to the response and turns duplicate-key errors
        /// into a readable message.
        /// </summary>
        private static void AddIPexclude()
        {
            Page currentPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {


                string Servername = context.Request["servername"];
                string Ipaddress = Regex.Replace(context.Request["IPaddress"], "0*([0-9]+)", "${1}");

                // The checksum is checked against the posted address before zero stripping, so the
                // client computes it on what the user typed.
                if (General.ValidChecksum(context.Request["chksm"], context.Request["IPaddress"]))
                {
                    DB.ExecuteNonQuery("INSERT INTO tsysIPExclude(Servername, IPaddress) VALUES(@Servername,@IPaddress)"
                                        ,DB.NewDBParameter("@Servername", Servername)
                                        , DB.NewDBParameter("@IPaddress", Ipaddress));
                    UpdateController.Update(UpdateItem.IpExcluxions);
                    String[] f = { HttpUtility.HtmlEncode(Ipaddress) };
                    // The normalized address is returned, so the client shows the form that was
                    // stored.
                    ret.AddedRows.Add(f);
                }
            }
            catch (SqlException sex)
            {
                ret.Error = true;
                if (sex.Errors[0].Number == 2601 || sex.Errors[0].Number == 2627)
                {
                    ret.Emsg = "This IP address already exists! \n Please enter a unique IP address.";
                }
                else
                {
                    ret.Emsg = sex.ErrorCode + ": " + sex.Message;
                }
            }
            catch (SqlCeException sex)
            {
                ret.Error = true;
                if (sex.Errors[0].NativeError == 25016)
                {
                    ret.Emsg = "This IP address already exists! \n Please enter a unique IP address.";
                }
                else
                {
                    ret.Emsg = sex.ErrorCode + ": " + sex.Message;
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged unless it is a CustomException, and the original
                // value is echoed back.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });


            }


            // Retourneren van data naar de client

            currentPage.Response.Write(ret.GetJson());
        }

        /// <summary>
        /// Changes one excluded IP address in place and writes a JSON result. The row is found by
        /// server and the original address, and the new address is zero-stripped the same way as on
        /// add.
        /// </summary>
        private static void EditIpExclude()
        {
            Page currentPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                String Servername = context.Request["servername"];
                // The original address is matched exactly as the client sends it, without
                // normalization.
                String Original_Ipaddress = context.Request["originalvalue"];
                String New_Ipaddress = Regex.Replace(context.Request["value"], "0*([0-9]+)", "${1}");
                DB.ExecuteNonQuery("UPDATE tsysIPExclude SET IPaddress=@newIpaddress WHERE Servername=@Servername AND IPaddress=@ipaddress"
                                    ,DB.NewDBParameter("@Servername", Servername)
                                    , DB.NewDBParameter("@ipaddress", Original_Ipaddress)
                                    , DB.NewDBParameter("@newIpaddress", New_Ipaddress));
                UpdateController.Update(UpdateItem.IpExcluxions);
                // The normalized new address is returned so the edited cell shows the stored
                // value.
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(New_Ipaddress) });
            }
            catch (Exception ex)
            {
                // Unlike the add handler, a duplicate-key error here is not singled out; it goes
                // through the general path and is logged.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });


            }
            // Retourneren van data naar de client
            currentPage.Response.Write(ret.GetJson());

        }
    }
}
