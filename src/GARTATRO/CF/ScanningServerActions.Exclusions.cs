/*
 * Handles scanning-configuration requests: importing IP scan ranges from an uploaded CSV, adding
 * scan exclusions, and deleting them. Each handler reads its inputs from the current HttpContext
 * request, works through the DB helper, and writes a JsReturnObject as JSON to the response, with
 * failures turned into Error and Emsg instead of escaping. Successful changes call
 * UpdateController.Update with the matching UpdateItem and write a LoggingController entry. The
 * import is all-or-nothing: every range it inserted is deleted again if any row failed. Adding an
 * exclusion first checks every targeted scan server and inserts nothing if any of them already has
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Text.RegularExpressions;
using GARTATRO.WS.Exclude;
using GARTATRO.CF;

using System.Web;
using System.Web.Script.Services;
using System.Web.Services;
using GARTATRO.Exceptions;
using System.Web.UI.WebControls;

using System.Web.Script.Serialization;

using GARTATRO;
using System.Data.SqlServerCe;
using System.Web.UI;
using System.Threading;

namespace GARTATRO.CF
{
  public static partial class ScanningServerActions
  {
    #region Import scanning ranges
    /// <summary>
    /// Reads the CSV from the page's "FileUpload" control and treats each row with more than nine
    /// cells as a range to insert into tsysIPScanRanges for the request's "servername". A row that
    /// fails to validate or insert adds an HTML line to the error text. Afterwards, zero imports or
    /// any row error is thrown into the outer catch, and the rollback below deletes every ID in
    /// NewRanges. Credential mappings are updated only when the whole file succeeded. JSON is
    /// written on every path.
    /// </summary>
    private static void ImportScanningRanges()
    {

      // The handler must be a Page, because the upload control is found through it.
      Page MyPage = (Page)HttpContext.Current.Handler;

      JsReturnObject returnObj;

      string emsg;

      FileUpload FileUpload = (FileUpload)MyPage.FindControl("FileUpload");


      HttpContext context = HttpContext.Current;

      emsg = "";
      returnObj = new JsReturnObject();

      // Clears any buffered output so the JSON written at the end is the whole response body.
      context.Response.Clear();
      // ImportedCount counts rows inserted, NewRanges keeps their IDs for rollback and mapping,
      // and RowCount numbers every CSV row from 1, header rows included, for the error text.
      int ImportedCount = 0;
      List<int> NewRanges = new List<int>();
      int RowCount = 0;

      // A missing or zero-length upload skips the import and goes to the file-size error in the
      // else branch.
      if (FileUpload.PostedFile != null && FileUpload.PostedFile.ContentLength > 0)
      {
        // The extension is lowercased, so ".CSV" passes the check as well.
        string ext = Path.GetExtension(FileUpload.FileName).ToLower();

        try
        {
          if (ext != ".csv")
          {
            emsg += "Only file extensions .csv are allowed.";
            // Caught by the outer catch, which adds the "Could not process this file" prefix
            // because nothing has been imported yet.
            throw new CustomException(emsg, string.Empty);
          }
          // The finally below disposes this stream whether parsing and inserting finish or throw.
          Stream fs = FileUpload.PostedFile.InputStream;
          try
          {
            List<string[]> impFile = General.ParseCSV(fs, -1);

            if (impFile.Count > 0)
            {
              bool Ipv4;
              string StartIp;
              string EndIp;
              // Snapshot of the highest range ID before this import inserts anything. Any
              // duplicate whose ID is above it was inserted earlier from this same file. Example:
              // the snapshot is 40 and row 5 repeats a range inserted from row 2 as ID 41, so row
              // 5 gets "already been mentioned in the import file".
              DataTable ranges = DB.ExecuteDataset("SELECT TOP 1 IprangeID FROM tsysIPScanRanges ORDER BY IprangeID DESC");
              // An empty table gives 0, so every duplicate found later counts as coming from this
              // file.
              var RangeMaxId = ranges.Rows.Count > 0 ? (int)ranges.Rows[0][0] : 0;

              foreach (string[] item in impFile)
              {
                RowCount++;
                // Skips a header row, meaning first cell "start ip" or second cell "end ip" in any
                // case, and rows of nine cells or fewer. Skipped rows still advance RowCount but
                // add no message. Cells up to index 10 are read below, so a ten-cell row passes
                // here and is then reported as a row error.
                if (item[0].ToLower() != "start ip" && item[1].ToLower() != "end ip" && item.Length > 9)
                {
                  // The server name comes from the request, not the CSV, so every row is stored
                  // for the same server.
                  string Servername = HttpUtility.UrlDecode(context.Request["servername"]);
                  try
                  {
                    #region Validate and add
                    // Both raw cells are validated before leading zeros are stripped.
                    Ipv4 = RegexValidation.IPv4(item[0]);
                    var Ipv4End = RegexValidation.IPv4(item[1]);

                    if (!Ipv4 || !Ipv4End)
                    {
                      // Names whichever address failed. Example: only the end is bad gives
                      // "Invalid End IP.", and both bad gives "Invalid Start IP and End IP."
                      throw new CustomException("Invalid " + (!Ipv4 ? "Start IP" : "End IP") + (!Ipv4 && !Ipv4End ? " and End IP" : "") + ".", string.Empty);
                    }

                    StartIp = Regex.Replace(item[0], "0*([0-9]+)", "${1}").Trim();
                    EndIp = Regex.Replace(item[1], "0*([0-9]+)", "${1}").Trim();
                    string Description = item[2];
                    int Enabled = 1;
                    // Column layout: 2 description, 3 timeout, 4 DoNotPingIP, 5 SavePingedIp, 6
                    // Ignore, 7 OSSPing, 8 DontPing, 9 ScheduleType, 10 SSHport. A non-numeric
                    // cell makes int.Parse throw, and that becomes this row's error message.
                    int Timeout = int.Parse(item[3]);
                    int OSSPing = int.Parse(item[7]);
                    int Ignore = int.Parse(item[6]);
                    int DontPing = int.Parse(item[8]);
                    int SavePingedIp = int.Parse(item[5]);
                    int DoNotPingIP = int.Parse(item[4]);
                    // A value of 1 in column 4 forces SavePingedIp to 0, whatever column 5 says.
                    if (DoNotPingIP == 1)
                    {
                      SavePingedIp = 0;
                    }
                    // A value of 1 in column 6 forces column 7's value to 0, so both ignore flags
                    // are never stored as set together.
                    if (Ignore == 1)
                    {
                      OSSPing = 0;
                    }
                    int ScheduleType = int.Parse(item[9]);
                    int SSHport = int.Parse(item[10]);

                    // Every imported range gets this same time for all seven days.
                    string ScheduleTime = "12:00";

                    if (StartIp == "" || EndIp == "")
                    {
                      throw new CustomException("No range specified.", string.Empty);
                    }

                    // Uniqueness is per server, start and end. Rows inserted earlier in this loop
                    // are already in the table, so a repeated row inside the file is caught here
                    // too.
                    DataTable uniqueRangeCheck = DB.ExecuteDataset(
                                "SELECT IprangeID FROM tsysIPScanRanges WHERE Servername = @servername AND Ipstart = @ipstart AND Ipend = @ipend",
                                     DB.NewDBParameter("@servername", Servername),
                                     DB.NewDBParameter("@ipstart", StartIp),
                                     DB.NewDBParameter("@ipend", EndIp)
                                     );
                    // The ID found is compared with the snapshot from before the loop to choose
                    // between the two messages.
                    if (uniqueRangeCheck.Rows.Count > 0)
                    {
                      throw new CustomException(((int)uniqueRangeCheck.Rows[0][0] > RangeMaxId) ? "This IP range has already been mentioned in the import file." : "This IP range already exists.", string.Empty);
                    }

                    int NewRangeId;
                    // All seven days are enabled with the fixed time, and Recurring, Minutes and
                    // Waittime are fixed values. The new identity comes back in NewRangeId.
                    DB.ExecuteInsert(
                        @"INSERT INTO tsysIPScanRanges (Servername,Ipstart,Ipend,Enabled,PingTimeout,IPIgnoreWindows,DontPing,Day1,Day2,Day3,Day4,Day5,Day6,Day7,Day1time,
                                                            Day2time,Day3time,Day4time,Day5time,Day6time,Day7time,NoSSH,Recurring,Minutes,Waittime,SSHport,SIPport,SavePingedIP,Description,IPIgnoreKnownWindows) 
                                                            VALUES(@servername,@ipstart,@ipend,@enabled,@pingTimeout,@ipIgnoreWindows,@dontPing,1,1,1,1,1,1,1,@time,@time,@time,@time,@time,@time,@time,@neSsh,
                                                            0,1,1,@sshPort,@sipPort,@savePingedIp,@description,@newWindowsOnly)",
                        out NewRangeId,
                        DB.NewDBParameter("@servername", Servername),
                        DB.NewDBParameter("@ipstart", StartIp),
                        DB.NewDBParameter("@ipend", EndIp),
                        DB.NewDBParameter("@enabled", Enabled),
                        DB.NewDBParameter("@pingTimeout", Timeout),
                        DB.NewDBParameter("@ipIgnoreWindows", Ignore),
                        DB.NewDBParameter("@dontPing", DoNotPingIP),
                        DB.NewDBParameter("@neSsh", DontPing),
                        DB.NewDBParameter("@time", ScheduleTime),
                        DB.NewDBParameter("@sshPort", ScheduleType),
                        DB.NewDBParameter("@savePingedIp", SavePingedIp),
                        DB.NewDBParameter("@description", Description),
                        DB.NewDBParameter("@newWindowsOnly", OSSPing),
                        DB.NewDBParameter("@sipPort", SSHport)
                    );
                    // Recorded straight after the insert so the rollback can remove this row if a
                    // later row fails.
                    NewRanges.Add(NewRangeId);
                    ImportedCount++;
                    #endregion
                  }
                  catch (Exception ex)
                  {
                    if (item[0].ToLower() != "start ip")
                    {
                      // The explanatory heading is added once, before the first failed row.
                      if (emsg == "")
                      {
                        emsg += "<br>Some of the rows in the csv could not be imported! Could be that the key has already been imported, or some information is missing. <br>";
                      }
                      if (item[0] != "" || item[1] != "")
                      {
                        emsg += "<br>Row " + RowCount + ":&nbsp;" + HttpUtility.HtmlEncode(item[0]) + "-" + HttpUtility.HtmlEncode(item[1]) + "&nbsp;&nbsp;&nbsp;" + ex.Message;
                      }
                      else
                      {
                        emsg += "<br>Row " + RowCount + ":&nbsp;" + ex.Message;
                      }
                      // Kept in step with emsg so the checks after the loop can test
                      // returnObj.Emsg.
                      returnObj.Emsg = emsg;
                    }
                  }


                }

              }
              // Nothing inserted: the general notice plus every row message is thrown to the outer
              // catch.
              if (ImportedCount == 0)
              {
                throw new CustomException("There are no valid entries in this file, or the file does not have the correct format. <br><br>"
                    + returnObj.Emsg, string.Empty);
              }
              else if (!string.IsNullOrEmpty(returnObj.Emsg))
              {
                // Some rows were inserted but at least one failed. This is still thrown, so the
                // error flag causes the inserted rows to be deleted.
                throw new CustomException(returnObj.Emsg, string.Empty);
              }
            }
          }
          finally
          {
            if (fs != null)
            {
              fs.Dispose();
            }
          }
        }
        catch (Exception ex)
        {
          returnObj.Error = true;
          // The generic prefix is added only when no row was inserted. Example: three rows
          // inserted and one failing leaves only the row list.
          returnObj.Emsg = (ImportedCount > 0 ? "" : "Could not process this file. The file might not have the correct format or have no correct entries. <br><br>") + ex.Message;
        }
        // Rolls back this request's inserts by ID, for example "DELETE ... IN (41,42,43)". The
        // list holds only integers from the insert calls.
        if (returnObj.Error && NewRanges.Count > 0)
        {
          DB.ExecuteNonQuery(
            "DELETE FROM tsysIPScanRanges WHERE IprangeID IN (" + string.Join(",", NewRanges) + ")");

        }
        if (!returnObj.Error)
        {
          // The log entry is written only when the whole file went in.
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.System, "Imported IP Ranges from file '" + FileUpload.FileName + "'. (Scanning targets)", User.Current());
        }
      }
      else
      {
        returnObj.Error = true;
        // The limit shown comes from the application-state value "MaxFileSize".
        returnObj.Emsg = "Filesize has to be between 0MB and " + context.Application["MaxFileSize"] + "MB.";
      }
      if (!returnObj.Error)
      {
        // Mappings are created only after a fully successful import, so rolled-back IDs are never
        // mapped.
        foreach (var item in NewRanges)
        {
          GARTATRO.Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.IPRange, item.ToString());
        }
      }
      context.Response.Write(returnObj.GetJson());
    }

    #endregion

    #region Exclusions
    /// <summary>
    /// Adds one exclusion of the kind given in the request field "exclusions": "1" computer name,
    /// "2" domain, "3" asset types, "4" IPv4 address or range, "5" event source with event ID.
    /// Kinds 1 to 4 are stored per scan server. The targets are every row of tsysASServers when
    /// isGlobal, otherwise each server whose "server"+ServerName field is "on". Each kind checks
    /// all targets before inserting, so a partial match inserts nothing and reports where the entry
    /// already exists.
    /// </summary>
    internal static void EditExclusions()
    {
      Page MyPage = (Page)HttpContext.Current.Handler;
      string[] IpAddresses;
      HttpContext context = HttpContext.Current;
      JsReturnObject returnObj = new JsReturnObject();
      try
      {
        string emsg = "";
        string comment = context.Request["comment"].Trim();
        // A checkbox sends "on" when ticked, and anything else counts as not global.
        bool isGlobal = context.Request["isGlobal"] == "on";
        string windowsName = context.Request["excludewindows"];
        string domainName = context.Request["domainName"];
        DataTable scanservers = DB.ExecuteDataset("SELECT ServerName FROM tsysASServers");
        List<string> existServers = new List<string>();


        // A server must be chosen only when the exclusion isn't global and more than one scan
        // server exists.
        if (!isGlobal && scanservers.Rows.Count > 1)
        {
          bool HasScanserver = false;
          foreach (DataRow dr in scanservers.Rows)
          {
            if (context.Request["server" + dr["ServerName"]] == "on")
            {
              HasScanserver = true;
              break;
            }
          }
          if (!HasScanserver)
          {
            // A plain Exception rather than CustomException, so the general catch also writes it
            // to the error log file.
            throw new Exception("* No scanserver selected.");
          }
        }

        if (context.Request["exclusions"] == "1")
        {
          // The request's "chksm" must validate against the raw name. Otherwise this branch does
          // nothing and the JSON carries no error.
          if (General.ValidChecksum(context.Request["chksm"], windowsName))
          {


            windowsName = windowsName.Trim();
            // First pass only collects targeted servers that already exclude this name, and
            // nothing is written yet.
            foreach (DataRow dr in scanservers.Rows)
            {
              if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
              {
                if (DB.ExecuteScalar(
                    "SELECT AssetName FROM TsysDonotscan WHERE Servername = @ServerName AND Assetname=@Assetname",
                    DB.NewDBParameter("@ServerName", dr["ServerName"].ToString()),
                    DB.NewDBParameter("@Assetname", windowsName)
                   ) != null)
                {
                  existServers.Add(dr["ServerName"].ToString());
                }
              }
            }

            if (existServers.Count > 0)
            {
              // With one scan server the message names no server. With more, the matching servers
              // are listed as HTML, for example "<li>A</li><li>B</li>".
              if (scanservers.Rows.Count == 1)
              {
                emsg = "This computer is already excluded.";
              }
              else
              {
                emsg = "This computer is already exluded for the following scanservers: <ul style=\"margin: 5px 0px 0px 0px;\"><li>";
                emsg += string.Join("</li><li>", existServers) + "</li></ul>";
              }
            }
            else
            {
              // Reached only when no targeted server had the name, so every target gets the row
              // together.
              foreach (DataRow dr in scanservers.Rows)
              {
                if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
                {
                  DB.ExecuteNonQuery("INSERT INTO TsysDonotscan(AssetName, Comment, ServerName) VALUES(@AssetName, @Comment,@ServerName)",
                                         DB.NewDBParameter("@AssetName", windowsName),
                                         DB.NewDBParameter("@Comment", comment),
                                         DB.NewDBParameter("@ServerName", dr["ServerName"]));
                }
              }
            }

            // An empty emsg means the insert pass ran, and only then are the update and the log
            // entry made.
            if (string.IsNullOrEmpty(emsg))
            {
              GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.DoNotScan);
              GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Config, "Added Exclusion of type 'Windows computer'. (Scanning exclusions)", User.Current());
            }
            else
            {
              returnObj.Error = true;
              returnObj.Emsg = emsg;
            }
          }
        }
        else if (context.Request["exclusions"] == "2")
        {
          // Same checksum rule as the computer branch, computed over the raw domain name.
          if (General.ValidChecksum(context.Request["chksm"], domainName))
          {


            domainName = domainName.Trim();
            // Same two-pass scheme as the computer branch, against tsysDomainExclude.
            foreach (DataRow dr in scanservers.Rows)
            {
              if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
              {
                if (DB.ExecuteScalar(
                     "SELECT DomainName FROM tsysDomainExclude WHERE Servername = @ServerName AND DomainName = @DomainName",
                     DB.NewDBParameter("@ServerName", dr["ServerName"].ToString()),
                     DB.NewDBParameter("@DomainName", domainName)) != null)
                {
                  existServers.Add(dr["ServerName"].ToString());
                }
              }
            }

            if (existServers.Count > 0)
            {
              if (scanservers.Rows.Count == 1)
              {
                emsg = "This domain is already excluded.";
              }
              else
              {
                emsg = "This domain is already exluded for the following scanservers:<ul style=\"margin: 5px 0px 0px 0px;\"><li>";
                emsg += string.Join("</li><li>", existServers) + "</li></ul>";
              }
            }
            else
            {
              foreach (DataRow dr in scanservers.Rows)
              {
                if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
                {
                  DB.ExecuteNonQuery("INSERT INTO tsysDomainExclude(ServerName, DomainName, Comment) VALUES(@ServerName, @DomainName, @Comment)",
                                         DB.NewDBParameter("@ServerName", dr["ServerName"]),
                                         DB.NewDBParameter("@DomainName", domainName),
                                         DB.NewDBParameter("@Comment", comment));
                }
              }
            }

            if (string.IsNullOrEmpty(emsg))
            {
              GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.DomainExclusions);
              GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Config, "Added Exclusion of type 'Domain exclusion'. (Scanning exclusions)", User.Current());
            }
            else
            {
              returnObj.Error = true;
              returnObj.Emsg = emsg;
            }
          }
        }
        else if (context.Request["exclusions"] == "3")
        {
          // Comma-separated asset type keys with empty entries dropped. A missing field counts as
          // empty and is rejected below.
          string[] assetTypes = (context.Request["excludedTypes"] ?? "").Trim().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
          if (assetTypes.Length == 0)
          {
            throw new CustomException("* " + Tr.Do("Select at least one asset type", Tr.TranslationEncoding.Html), string.Empty);
          }
          for (int i = 0; i < assetTypes.Length; i++)
          {
            // Looked up only for the display name used in the "already excluded" list.
            DataTable assetTypeData = DB.ExecuteDataset("select AssetType, AssetTypename, AssetTypeIcon16 from tsysAssetTypes where AssetType = @assettype", DB.NewDBParameter("@assettype", assetTypes[i]));
            foreach (DataRow dr in scanservers.Rows)
            {
              if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
              {
                if (DB.ExecuteDataset(
                    "SELECT AssetType FROM tsysAssetTypeExclude WHERE AssetType = @assettype AND ServerName = @ScanServer",
                    DB.NewDBParameter("@assettype", assetTypes[i]),
                    DB.NewDBParameter("@ScanServer", dr["ServerName"])
                    ).Rows.Count > 0)
                {
                  // Lists the asset type's name rather than the server. The break stops after the
                  // first server that has it, so each type appears at most once.
                  existServers.Add(assetTypeData.Rows[0]["AssetTypename"].ToString());
                  break;
                }
              }
            }

          }
          // Any type already excluded on any targeted server blocks the whole request, and no type
          // is inserted.
          if (existServers.Count > 0)
          {
            emsg = "The following asset types are already excluded for the selected scanservers:<ul style=\"margin: 5px 0px 0px 0px;\"><li>";
            emsg += string.Join("</li><li>", existServers) + "</li></ul>";
            returnObj.Error = true;
            returnObj.Emsg = emsg;
          }
          else
          {
            // Inserts one row per selected type per targeted server. Example: two types and three
            // servers give six rows.
            for (int i = 0; i < assetTypes.Length; i++)
            {
              DataTable assetTypeData = DB.ExecuteDataset("select AssetType, AssetTypename, AssetTypeIcon16 from tsysAssetTypes where AssetType = @assettype", DB.NewDBParameter("@assettype", assetTypes[i]));
              foreach (DataRow dr in scanservers.Rows)
              {
                if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
                {
                  DB.ExecuteNonQuery("insert into tsysAssetTypeExclude(AssetType, ServerName, Comment) VALUES(@assettype,@ServerName, @Comment)",
                                         DB.NewDBParameter("@assettype", assetTypes[i]),
                                         DB.NewDBParameter("@ServerName", dr["ServerName"]),
                                         DB.NewDBParameter("@Comment", comment));
                }
              }
            }
            GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.AssetTypeExclusions);
            GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Config, "Added Exclusion of type 'Assettype exclusion'. (Scanning exclusions)", User.Current());
          }

        }
        else if (context.Request["exclusions"] == "4")
        {
          {
            // The checksum covers the raw "IPaddress" value before it is split or normalized.
            if (General.ValidChecksum(context.Request["chksm"], context.Request["IPaddress"]))
            {
              string ipAddress = "";
              // A '-' marks a range, and only the first two pieces are used as start and end.
              // Without a '-' the value is a single address.
              IpAddresses = context.Request["IPaddress"].Split(new char[] { '-' });
              if (IpAddresses.Length > 1)
              {
                // Leading zeros are stripped here, but the checks below parse the raw octets.
                string startIp = Regex.Replace(IpAddresses[0], "0*([0-9]+)", "${1}");
                string endIp = Regex.Replace(IpAddresses[1], "0*([0-9]+)", "${1}");
                // Both ends need exactly four dot-separated parts, and each must parse as an int,
                // be at most four characters long and be no more than 255.
                if ((IpAddresses[0].Split(new char[] { '.' })).Length == 4 && (IpAddresses[1].Split(new char[] { '.' })).Length == 4)
                {
                  string[] startIpArray = (IpAddresses[0].Split(new char[] { '.' }));
                  for (int i = 0; i < 4; i++)
                  {
                    int chkArray;
                    if (!int.TryParse(startIpArray[i], out chkArray))
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (startIpArray[i].Length > 4)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (int.Parse(startIpArray[i]) > 255)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                  }
                  string[] endIpArray = (IpAddresses[1].Split(new char[] { '.' }));
                  for (int i = 0; i < 4; i++)
                  {
                    int chkArray;
                    if (!int.TryParse(endIpArray[i], out chkArray))
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (endIpArray[i].Length > 4)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (int.Parse(endIpArray[i]) > 255)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                  }
                }
                else
                {
                  throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                }
                if (int.Parse(IpAddresses[0].Split(new char[] { '.' })[0]) > int.Parse(IpAddresses[1].Split(new char[] { '.' })[0]))
                {
                  throw new GARTATRO.Exceptions.CustomException("The end IP should be bigger than the start IP of the range", string.Empty);
                }
                if (int.Parse(IpAddresses[0].Split(new char[] { '.' })[0]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[0]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[1]) > int.Parse(IpAddresses[1].Split(new char[] { '.' })[1]))
                {
                  throw new GARTATRO.Exceptions.CustomException("The end IP should be bigger than the start IP of the range", string.Empty);
                }
                if (int.Parse(IpAddresses[0].Split(new char[] { '.' })[0]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[0]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[1]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[1]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[2]) > int.Parse(IpAddresses[1].Split(new char[] { '.' })[2]))
                {
                  throw new GARTATRO.Exceptions.CustomException("The end IP should be bigger than the start IP of the range", string.Empty);
                }
                if (int.Parse(IpAddresses[0].Split(new char[] { '.' })[0]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[0]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[1]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[1]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[2]) == int.Parse(IpAddresses[1].Split(new char[] { '.' })[2]) && int.Parse(IpAddresses[0].Split(new char[] { '.' })[3]) > int.Parse(IpAddresses[1].Split(new char[] { '.' })[3]))
                {
                  throw new GARTATRO.Exceptions.CustomException("The end IP should be bigger than the start IP of the range", string.Empty);
                }
                ipAddress = (startIp + "-" + endIp).Trim();
              }
              else
              {
                string startIp = Regex.Replace(IpAddresses[0], "0*([0-9]+)", "${1}");
                // A single address must pass the same four-octet checks as each end of a range.
                if ((IpAddresses[0].Split(new char[] { '.' })).Length == 4)
                {
                  string[] startIpArray = (IpAddresses[0].Split(new char[] { '.' })); ;
                  for (int i = 0; i < 4; i++)
                  {
                    int chkArray;
                    if (!int.TryParse(startIpArray[i], out chkArray))
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (startIpArray[i].Length > 4)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                    if (int.Parse(startIpArray[i]) > 255)
                    {
                      throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                    }
                  }
                }
                else
                {
                  throw new GARTATRO.Exceptions.CustomException("Please enter a valid IPv4 range.", string.Empty);
                }
                ipAddress = startIp.Trim();
              }
              // The existence check matches the stored string exactly, so a different range that
              // overlaps an existing one is not counted as already excluded.
              foreach (DataRow dr in scanservers.Rows)
              {
                if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
                {
                  if (DB.ExecuteDataset("SELECT Servername FROM tsysIPExclude WHERE Servername = @servername AND IPaddress = @ipaddress",
                                            DB.NewDBParameter("@servername", dr["ServerName"]),
                                            DB.NewDBParameter("@ipaddress", ipAddress)
                                             ).Rows.Count > 0)
                  {
                    existServers.Add(dr["ServerName"].ToString());
                  }
                }
              }
              // Inserts for every target only when no target already had this address or range.
              if (existServers.Count == 0)
              {

                foreach (DataRow dr in scanservers.Rows)
                {
                  if (isGlobal || context.Request["server" + dr["ServerName"]] == "on")
                  {
                    DB.ExecuteNonQuery("INSERT INTO tsysIPExclude(Servername, IPaddress, Comment) VALUES(@Servername,@IPaddress,@Comment)",
                                           DB.NewDBParameter("@Servername", dr["ServerName"]),
                                           DB.NewDBParameter("@IPaddress", ipAddress),
                                           DB.NewDBParameter("@Comment", comment));
                  }
                }

                GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.IpExcluxions);
                GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Config, "Added Exclusion of type 'IP Address exclusion'. (Scanning exclusions)", User.Current());
              }
              else
              {
                if (scanservers.Rows.Count > 1)
                {
                  // The wording depends on whether the stored value contains '-', that is, whether
                  // it is a range or a single address.
                  emsg = "This " + (ipAddress.Contains('-') ? "IP range" : "IP address") + " is already exluded for the following scanservers:<ul style=\"margin: 5px 0px 0px 0px;\"><li>";
                  emsg += string.Join("</li><li>", existServers) + "</li></ul>";
                }
                else
                {
                  emsg = "This " + (ipAddress.Contains('-') ? "IP range" : "IP address") + " is already exluded.";
                }
                returnObj.Error = true;
                returnObj.Emsg = emsg;
              }
            }
          }

        }
        else if (context.Request["exclusions"] == "5")
        {

          // Event exclusions belong to no scan server, so the server selection plays no part in
          // this branch.
          int identity = 0;
          int eventId;
          string eventSource;
          if (String.IsNullOrEmpty(context.Request["EventID"].ToString()))
          {
            throw new CustomException("The event ID was not in a correct format", string.Empty);
          }
          // Rejects a non-numeric ID, for example "12a", before any database access.
          if (!Int32.TryParse(context.Request["EventID"], out eventId))
          {
            throw new CustomException("The event ID must be a numeric value.", string.Empty);
          }

          eventSource = context.Request["Sourcename"];
          if (string.IsNullOrEmpty(eventSource))
          {
            throw new CustomException("The event name was empty", string.Empty);
          }
          // A duplicate is the same source name with the same event code. Its plain Exception is
          // logged to file by the general catch.
          if (DB.ExecuteDataset("SELECT Sourcename FROM tsyseventignore WHERE Sourcename = @source AND Eventcode = @code",
                                    DB.NewDBParameter("@source", eventSource),
                                    DB.NewDBParameter("@code", eventId)
                                    ).Rows.Count > 0)
          {
            throw new Exception("This event is already excluded.");
          }

          DB.ExecuteInsert("INSERT INTO tsyseventignore(Sourcename, Eventcode, Comment) VALUES(@source,@code, @Comment)", out identity,
                                  DB.NewDBParameter("@source", eventSource),
                                  DB.NewDBParameter("@code", eventId),
                                  DB.NewDBParameter("@Comment", comment));

          GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.EventsIgnore);
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Config, "Added Exclusion of type 'Eventsource - Event ID exclusion'. (Scanning exclusions)", User.Current());

        }
      }
      catch (SqlException sqlex)
      {
        returnObj.Error = true;
        // 2601 and 2627 are SQL Server's duplicate-key error numbers.
        if (sqlex.Errors[0].Number == 2601 || sqlex.Errors[0].Number == 2627) //error thrown if index is unique on table.
        {
          returnObj.Emsg = "This IP address already exists! \n Please enter a unique IP address.";
        }
        else
        {
          returnObj.Emsg = sqlex.ErrorCode + ": " + sqlex.Message;
        }
      }
      catch (SqlCeException cfex)
      {
        returnObj.Error = true;
        if (cfex.Errors[0].NativeError == 25016) //error thrown if index is unique on table.
        {
          returnObj.Emsg = "This IP address already exists! \n Please enter a unique IP address.";
        }
        else
        {
          returnObj.Emsg = cfex.ErrorCode + ": " + cfex.Message;
        }
      }
      catch (Exception ex)
      {
        // The type is compared exactly, so only CustomException itself skips file logging and any
        // other type is logged.
        if (ex.GetType() != typeof(CustomException))
        {
          ErrorLogging.LogToFile(ex, "");
        }
        returnObj.Error = true;
        returnObj.Emsg = ex.Message;
        // Sends back the HTML-encoded "originalvalue" from the request in AddedRows.
        returnObj.AddedRows.Add(new[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
      }

      // JSON is written on every path, success or failure.
      MyPage.Response.Write(returnObj.GetJson());
    }

    /// <summary>
    /// Returns display text naming the scan servers that hold an exclusion. exclusiontype "1" to
    /// "4" chooses the table and column, as in EditExclusions. When the number of matching rows
    /// equals the number of scan servers, the result is "All Scanningservers". With no match, the
    /// passed server name is returned. Otherwise the Servername values of the matches are joined
    /// with commas.
    /// </summary>
    private static string CheckUsedScanningServers(string excluded, string scanninserver, string exclusiontype)
    {
      string retVal = "";
      string table = "";
      string content = "";
      switch (exclusiontype)
      {
        case "1":
          table = "TsysDonotscan";
          content = "AssetName";
          break;
        case "2":
          table = "tsysDomainExclude";
          content = "DomainName";
          break;
        case "3":
          table = "tsysAssetTypeExclude";
          content = "AssetType";
          break;
        case "4":
          table = "tsysIPExclude";
          content = "IPaddress";
          break;
      }

      DataTable scanservername = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");
      
      DataTable srvname = DB.ExecuteDataset("SELECT * FROM " + table + " WHERE " + content + " = @excluded",
                         DB.NewDBParameter("@excluded", excluded));
      // Only counts are compared, so the result depends on one row per server for this value.
      if (scanservername.Rows.Count == srvname.Rows.Count)
      {
        retVal = "All Scanningservers";
      }
      else if (srvname.Rows.Count == 0)
      {
        retVal = scanninserver;

      }
      else
      {
        // Example: matches for A and B. The first pass appends ", A" and the trim leaves "A". The
        // second gives "A, B".
        foreach (DataRow item in srvname.Rows)
        {
          if (srvname.Rows.Count == 1)
          {
            retVal = item["Servername"].ToString();
          }
          else
          {
            retVal += ", " + item["Servername"];
          }
          retVal = retVal.Trim(new char[] { ' ', ',' });
        }
      }
      retVal = retVal.TrimEnd(',');
      return retVal;
    }

    /// <summary>
    /// Deletes one exclusion of the kind given in the request field "type", using the same "1" to
    /// "5" numbering as EditExclusions. The "target" value names the exclusion. When
    /// "excludeOption" is "all", the server condition is left out of the SQL and every server's row
    /// goes. Otherwise only the row for the URL-decoded "Servername" is removed. On success it
    /// calls the matching update, writes a log entry, and always replies with JSON.
    /// </summary>
    private static void DelExclusions()
    {
      HttpContext context = HttpContext.Current;
      string scanserver;
      string target;
      bool allservers;
      JsReturnObject returnObj = new JsReturnObject();
      Page MyPage = (Page)HttpContext.Current.Handler;
      try
      {
        scanserver = HttpUtility.UrlDecode(context.Request["Servername"]);
        target = context.Request["target"];
        allservers = (context.Request["excludeOption"] ?? "") == "all";
        if (context.Request["type"] == "1")
        {

          // The server parameter is passed even when the SQL omits it for "all".
          DB.ExecuteNonQuery(
              "DELETE FROM TsysDonotscan WHERE AssetName=@AssetName" + (allservers ? "" : " AND Servername=@Servername"),
              DB.NewDBParameter("@AssetName", target),
          DB.NewDBParameter("@Servername", scanserver));
          GARTATRO.Controllers.UpdateController.Update(GARTATRO.Enums.UpdateItem.DoNotScan);

          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Delete, "Deleted exclusion of type 'Windows computer'. (Scanning exclusions)", User.Current());
        }
        else if (context.Request["type"] == "2")
        {
          DB.ExecuteNonQuery(
              "DELETE FROM tsysDomainExclude WHERE DomainName = @DomainName" + (allservers ? "" : " AND ServerName = @ServerName"),
                DB.NewDBParameter("@DomainName", target),
         DB.NewDBParameter("@ServerName", scanserver));
          GARTATRO.Controllers.UpdateController.Update(GARTATRO.Enums.UpdateItem.DomainExclusions);
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Delete, "Deleted exclusion of type 'Domain'. (Scanning exclusions)", User.Current());
        }
        else if (context.Request["type"] == "3")
        {
          // The target is an asset type display name, so its key is looked up first and that key
          // is deleted.
          string assetTypeByName = DB.ExecuteScalar(
              "select AssetType from tsysAssetTypes where AssetTypename = @assettypename",
                 DB.NewDBParameter("@assettypename", target)).ToString();
          DB.ExecuteNonQuery(
              "delete from tsysAssetTypeExclude where AssetType = @assettype" + (allservers ? "" : " AND ServerName = @ServerName"),
                DB.NewDBParameter("@assettype", assetTypeByName),
                DB.NewDBParameter("@ServerName", scanserver));
          GARTATRO.Controllers.UpdateController.Update(GARTATRO.Enums.UpdateItem.AssetTypeExclusions);
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Delete, "Deleted exclusion of type 'Assettype'. (Scanning exclusions)", User.Current());

        }
        else if (context.Request["type"] == "4")
        {
          DB.ExecuteNonQuery("DELETE FROM tsysIPExclude WHERE IPaddress=@IPaddress" + (allservers ? "" : " AND ServerName=@ServerName"),
                DB.NewDBParameter("@IPaddress", target),
                DB.NewDBParameter("@ServerName", scanserver)
                );
          GARTATRO.Controllers.UpdateController.Update(GARTATRO.Enums.UpdateItem.IpExcluxions);
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Delete, "Deleted exclusion of type 'IP Address'. (Scanning exclusions)", User.Current());
        }
        else if (context.Request["type"] == "5")
        {
          // Event exclusions are deleted by their IgnoreID row key, not by source and event code.
          string Eventid = context.Request["eventid"];
          DB.ExecuteNonQuery(
              @"DELETE FROM tsyseventignore WHERE IgnoreID=@IgnoreID",
          DB.NewDBParameter("@IgnoreID", Eventid));
          GARTATRO.Controllers.UpdateController.Update(GARTATRO.Enums.UpdateItem.EventsIgnore);
          GARTATRO.Controllers.LoggingController.InsertLogItem(GARTATRO.Enums.LogCategories.Delete, "Deleted exclusion of type 'Eventsource - Eventid'. (Scanning exclusions)", User.Current());
        }
        
      }
      catch (Exception ex)
      {
        // Every failure in this method, database errors included, is reported with its message and
        // is not logged to file.
        returnObj.Error = true;
        returnObj.Emsg = ex.Message;
      }
      MyPage.Response.Write(returnObj.GetJson());
    }
    #endregion

  }






}
