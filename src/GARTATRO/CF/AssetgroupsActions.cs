/*
 * Serves the asset group and IP range location pages. Load dispatches on the request's action:
 * postbacks change data and write a JSON reply, and other requests fill the page's ref fields for
 * rendering. Groups, their asset links and their filters live in tblAssetGroups, tblAssetGroupLink
 * and tsysAssetGroupFilter. IP range locations live in tsysIPLocations, and every change to them
 * re-points tblAssets.LocationID, where -1 means no location. Ranges arrive from a form, a CSV
 * upload or Active Directory subnets, and all pass through IPtoIPnumeric, whose digit-string key
 * is what the range queries compare.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Web.UI;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Web;
using System.IO;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using GARTATRO.WS.Exclude;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using Newtonsoft.Json;
using Lucene.Net.Util;




namespace GARTATRO.CF
{
    /// <summary>
    /// Holds no state besides the two lookup maps below, which this code never modifies. Every
    /// entry point reads its inputs from HttpContext.Current and writes any reply to the current
    /// response.
    /// </summary>
    public static class AssetgroupsActions
    {

        /// <summary>
        /// Maps the built-in filter codes stored in tsysAssetGroupFilter.Compare to the labels
        /// shown to users, for codes 1 to 18. SaveFilter treats any code below 19 as one of these
        /// and takes its label from here. AddGroup gives every new dynamic group a filter with code
        /// 12, labelled State here.
        /// </summary>
        private static Dictionary<int, string> FilterTypes = new Dictionary<int, string>()
        {
            {11, "Architecture"}, 
            {1, "Asset Name"}, 
            {7, "Asset Type"}, 
            {18, "Chassis"}, 
            {6, "Computer OU"}, 
            {2, "Domain"}, 
            {14, "Domain Role"}, 
            {5, "IP Location"}, 
            {15, "Location"}, 
            {17, "Manufacturer"}, 
            {13, "Memory"}, 
            {16, "Model"}, 
            {10, "Scan Server"}, 
            {3, "Software Installed"}, 
            {12, "State"}, 
            {8, "Windows OS"}, 
            {9, "Windows Service Pack"} 
        };

        /// <summary>
        /// Maps filter codes 19 to 38 to the Customname keys of tsysCustomNames. Codes above 18 are
        /// custom fields. SaveFilter, GetCustom and GetCustomType turn such a code into a
        /// Customname with this map, then read the field's display name, type and values from that
        /// table.
        /// </summary>
        private static Dictionary<int, string> CustomNames = new Dictionary<int, string>()
        {
            {19, "Custom01"},
            {20, "Custom02"},
            {21, "Custom03"},
            {22, "Custom04"},
            {23, "Custom05"},
            {24, "Custom06"},
            {25, "Custom07"},
            {26, "Custom08"},
            {27, "Custom09"},
            {28, "Custom10"},
            {29, "Custom11"},
            {30, "Custom12"},
            {31, "Custom13"},
            {32, "Custom14"},
            {33, "Custom15"},
            {34, "Custom16"},
            {35, "Custom17"},
            {36, "Custom18"},
            {37, "Custom19"},
            {38, "Custom20"}
        };

        /// <summary>
        /// Entry point called by the page. Each ref argument is a field the page renders from. Only
        /// the branch chosen by the action assigns the fields it needs; the rest keep whatever the
        /// caller passed in. Postback actions change data and write their own JSON reply. Other
        /// actions either load data into the ref fields or, for quick edits, deletes and membership
        /// changes, change data directly. The action is lowercased first, so matching in both
        /// switches ignores case.
        /// </summary>
        public static void Load(ref DataTable filters, 
                                ref Dictionary<int, string> filterTypes, 
                                ref DataRow currentFilter,
                                ref DataTable assetTypes, 
                                ref DataTable domainRoles, 
                                ref DataTable oss, 
                                ref DataTable states, 
                                ref DataTable scanServers, 
                                ref DataTable customFields, 
                                ref Dictionary<int, string> customNames,
                                ref DataTable iplocations,
                                ref DataTable chassiss,
                                ref DataRow currentIPLocation,
                                ref bool hasherror,
                                ref int count)
        {
            // The page object is needed for IsPostBack and, in the handlers, for writing the reply
            // to its Response.
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;

            // 'addfilter' and 'editfilter' appear in both switches. A postback saves the filter,
            // while a plain request loads the lookup tables for the add or edit form.
            if (page.IsPostBack)
            {
                // The request indexer yields null for a missing key, so a request without an
                // action makes ToLower throw here.
                string action = curContext.Request["action"].ToLower();

                switch (action)
                {                
                    // Both spellings create a group. AddGroup decides between static and dynamic
                    // by checking whether the action is 'adddynamicgroup'.
                    case "adddynamicgroup":
                    case "frmaddgroup":
                        AddGroup();
                        break;
                    case "addfilter":
                        SaveFilter();
                        break;
                    case "editfilter":
                        SaveFilter();
                        break;
                    case "editiplocation":
                        EditIPLocation();
                        break;
                    case "importiplocation":
                        ImportIpLocation();
                        break;
                    case "importiplocationad":
                        ImportIpLocationAD();
                        break;
                    case "frmaddiprangelocation":
                        Addiprangelocation();
                        break;
                }
            } else
            {
                string action = curContext.Request["action"].ToLower();
                switch (action)
                {
                    // Inline edits from the static and dynamic group tables go to the same rename
                    // handler.
                    case "dynassetgrouptbl":
                    case "assetgrouptable":
                        EditGroupName();
                        break;
                    // Both delete actions share one handler, which reads the group's dynamic flag
                    // only to word the log entry.
                    case "deldynassetgroup":
                    case "delassetgroup":
                        DelGroupName();
                        break;
                    case "delfromgroup":
                        DelFromGroup();
                        break;
                    case "addtogroup":
                        AddToGroup();
                        break;
                    case "loadfilters":
                        LoadFilters(ref filters, ref filterTypes, ref customFields, ref customNames);
                        break;
                    case "addfilter":
                        LoadAddFilter(ref filterTypes, ref assetTypes, ref domainRoles, ref oss, ref states, ref scanServers, ref customFields, ref customNames, ref iplocations, ref chassiss);
                        break;
                    case "editfilter":
                        LoadEditFilter(ref filterTypes, ref currentFilter, ref assetTypes, ref domainRoles, ref oss, ref states, ref scanServers, ref customFields, ref customNames, ref iplocations, ref chassiss);
                        break;
                    case "delfilter":
                        DelFilter();
                        break;
                    case "getcustomtype":
                        GetCustom();
                        break;
                    case "editiplocation":
                        LoadIPLocation(ref currentIPLocation);
                        break;
                    case "loadiplocations":
                        LoadAllIpLocations(ref iplocations, ref hasherror, ref count);
                        break;
                    case "iprangelocations":
                        EditIprangelocations();
                        break;
                    case "deliplocation":
                        Deliplocation();
                        break;
                    case "loadimportrangesad":
                        ImportScanningRangesAD();
                        break;
                }
            }
        }

        /// <summary>
        /// Creates one IP range location from the posted form. It normalises and orders the two
        /// addresses and checks the share credentials when a share is given. It rejects ranges that
        /// the overlap test flags, encrypts the password and inserts the row. It then assigns every
        /// asset inside the range to the new location. The reply is a JsReturnObject whose added
        /// row matches the columns of the locations table. Any failure becomes Error and Emsg
        /// instead of an exception leaving the method.
        /// </summary>
        private static void Addiprangelocation()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext curContext = HttpContext.Current;

            JsReturnObject retObject = new JsReturnObject();

            try
            {
                
                IPAddress startIpObj = IPAddress.Parse(Regex.Replace(curContext.Request["Realstart"], @"0*([0-9]+)", "${1}"));
                IPAddress endIpObj = IPAddress.Parse(Regex.Replace(curContext.Request["Realend"], @"0*([0-9]+)", "${1}"));


                //Check if input is valid
                if(int.Parse(startIpObj.ToString().Split('.')[0]) > int.Parse(endIpObj.ToString().Split('.')[0]))
                {
                    throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                        
                }
                else if(int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) > int.Parse(endIpObj.ToString().Split('.')[1]))
                {
                        throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }
                else if(int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) > int.Parse(endIpObj.ToString().Split('.')[2]))
                {
                        throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }
                else if(int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) == int.Parse(endIpObj.ToString().Split('.')[2]) && int.Parse(startIpObj.ToString().Split('.')[3]) > int.Parse(endIpObj.ToString().Split('.')[3]))
                {
                        throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }
                //Get IP location as string
                string IpLocation = curContext.Request["IPLocation"];
                string PackageShare = curContext.Request["PackageShare"];
                string ShareUsername = curContext.Request["ShareUsername"];
                string SharePassword = curContext.Request["SharePassword"];
                //Get numeric ip's from IP address object

                object startIpNum = IPtoIPnumeric(startIpObj.ToString());
                // These digit-string keys are stored in StartIP and EndIP and are used again below
                // to find the new row when assigning assets.
                object endIpNum = IPtoIPnumeric(endIpObj.ToString());

                string validationMsg = "";
                // Credentials are checked only when a share path was posted. An empty password is
                // rejected first. UserValidator then only has to avoid reporting LoginFailure; any
                // other status is accepted, and validationMsg is not used.
                if (curContext.Request["PackageShare"] != string.Empty)
                {

                    if (curContext.Request["SharePassword"] == string.Empty)
                    {
                        throw new ArgumentException("Password can not be empty.");
                    }

                    

                    if (UserValidator.ValidateCredentials(ShareUsername, SharePassword, out validationMsg) == Enums.CredentialStatus.LoginFailure)
                    {

                        throw new ArgumentException("Password or username are incorrect...");
                    }
                }

                long newStart = Convert.ToInt64(IPtoIPnumeric(startIpObj.ToString()));
                long newEnd = Convert.ToInt64(IPtoIPnumeric(endIpObj.ToString()));

                Dictionary<int, List<string>> somedict = new Dictionary<int, List<string>>();
                // Reads every stored range except the -1 entry, which is the same value assets
                // receive when they have no location. Only the first row per LocationID goes into
                // somedict, as its start and end strings.
                DataTable allips = DB.ExecuteDataset("Select Realstart, Realend, IPLocation, LocationID from tsysIPLocations WHERE LocationID <> -1");
                bool error = false;

                



                foreach (DataRow dr in allips.Rows)
                {
                    List<string> ipvalues = new List<string>();

                    ipvalues.Add(dr["Realstart"].ToString());
                    ipvalues.Add(dr["Realend"].ToString());
                    if (!somedict.ContainsKey((int)dr["LocationID"]))
                    {
                        somedict.Add((int)dr["LocationID"], ipvalues);
                    }
                }

                //Validate no overlap
                foreach (int val in somedict.Keys)
                {
                    long start = Convert.ToInt64(IPtoIPnumeric(somedict[val][0]));
                    long end = Convert.ToInt64(IPtoIPnumeric(somedict[val][1]));

                    // An existing range sets the flag when at least one new endpoint is at or
                    // above its start and at least one new endpoint is at or below its end. A
                    // single hit decides the outcome; the loop continues without changing it.
                    if (newStart >= start || newEnd >= start)
                    {
                        if (newStart <= end || newEnd <= end)
                        {
                            error = true;
                        }
                    }
                }

                if (error)
                {
                    throw new CustomException("The IP range overlaps with an existing one.", "");
                }

                string pws = "";
                int? credentialHash= null;

                //Check if password is changed
                if (SharePassword != "*****")
                {
                    // '*****' is the placeholder the form shows for a stored password. Any other
                    // value, including an empty one, is encrypted with the application's current
                    // algorithm, and the current key hash is stored beside it; LoadAllIpLocations
                    // compares that hash later. With the placeholder, an empty password and a null
                    // hash are stored.
                    PasswordEncryption passwordEncryption = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                    credentialHash = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).credentialEncryptionHash; 

                    pws = passwordEncryption.EncodePassword(SharePassword);
                }
                int ipLocationID;
                // ExecuteInsert returns the new LocationID through ipLocationID, and a null
                // credentialHash is stored as DBNull. A unique-key clash surfaces as a
                // SqlException or SqlCeException, which the catches below report as a duplicate
                // location.
                DB.ExecuteInsert("INSERT INTO tsysIPLocations(StartIP,EndIP,IPLocation,Realstart,Realend, PackageShare, ShareUsername, SharePassword, ShareKeyHash) VALUES(@p1,@p2,@p3,@p4,@p5,@PackageShare,@ShareUsername,@SharePassword,@hash)", out ipLocationID,
                    DB.NewDBParameter("@p1", startIpNum),
                    DB.NewDBParameter("@p2", endIpNum),
                    DB.NewDBParameter("@p3", IpLocation),
                    DB.NewDBParameter("@p4", startIpObj.ToString()),
                    DB.NewDBParameter("@p5", endIpObj.ToString()),
                    DB.NewDBParameter("@PackageShare", PackageShare),
                    DB.NewDBParameter("@ShareUsername", ShareUsername),
                    DB.NewDBParameter("@SharePassword", pws),
                    DB.NewDBParameter("@hash", (credentialHash.HasValue) ? (object)credentialHash : DBNull.Value));
                


                //Update all assets
                foreach (DataRow dr in DB.ExecuteDataset(@"SELECT assetid FROM tblAssets
                                    JOIN tsysIPLocations On @IPStart <= tblAssets.IPNumeric AND @IPEnd >= tblAssets.IPNumeric
                                    WHERE tsysIPLocations.StartIP = @IPStart AND tsysIPLocations.EndIP = @IPEnd",
                                     DB.NewDBParameter("@IPStart", startIpNum),
                                     DB.NewDBParameter("@IPEnd", endIpNum)).Rows)
                {
                    // The select joins tblAssets to the new location by its StartIP and EndIP keys
                    // and keeps assets whose IPNumeric lies between them, both ends included. Each
                    // matching asset is then updated with its own statement.
                    DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = @locationID
                                    WHERE assetid = @assetid",
                                    DB.NewDBParameter("@locationID", ipLocationID),
                                    DB.NewDBParameter("@assetid", dr["assetid"])
                                   );

                }
                

                //update datatable
                Controllers.UpdateController.Update(UpdateItem.IPLocations);

                // The added row follows the table's columns: name, start, end, share, user name, a
                // status image whose path starts with General.PathPrefix, and an empty last cell.
                string[] addedRow = { IpLocation, startIpObj.ToString(), endIpObj.ToString(), PackageShare, ShareUsername, "<img src=\"" + General.PathPrefix() + "images/online.png\" style=\"margin: 0 auto;\"/>", "" }; 


                retObject.AddedRows.Add(addedRow);

                GARTATRO.Controllers.LoggingController.InsertLogItem(2, "Added IP range location: '" + IpLocation + "'. (IP range locations)", User.Current());
            }
            catch (SqlException ex)
            {
                retObject.Error = true;
                // 2601 and 2627 are the SQL Server error numbers for unique index and unique
                // constraint violations, so a clash is reported as a duplicate location. Other SQL
                // errors show their code and message.
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    retObject.Emsg = "This IP location already exists! \n Please enter a unique IP location.";
                }
                else
                {
                    retObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                retObject.Error = true;
                // For SQL Server Compact, native error 25016 is given the same duplicate message.
                if (ex.Errors[0].NativeError == 25016)
                {
                    retObject.Emsg = "This IP location already exists! \n Please enter a unique IP locations."; 
                }
                else
                {
                    retObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // CustomException carries messages meant for the user, so only other exception
                // types go to the error log. The message is shown to the user in either case.
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                retObject.Error = true;
                retObject.Emsg = ex.Message;
            }
            // Exactly one JSON reply is written, whether the insert worked or failed.
            page.Response.Write(retObject.GetJson());
        }

        /// <summary>
        /// Deletes the IP range location identified by its posted Realstart and Realend strings.
        /// Assets pointing at it are set back to -1 before the row is deleted, so no asset keeps a
        /// LocationID whose row is gone. When no row matches, nothing changes, but the deletion is
        /// still logged and a reply without error is written.
        /// </summary>
        private static void Deliplocation()
        {
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;

            JsReturnObject ReturnData = new JsReturnObject();
            try
            {
                // The posted values go to IPtoIPnumeric as typed, without the leading-zero
                // stripping used elsewhere. They must therefore be the Realstart and Realend text
                // stored for the row for the keys to match.
                object StartIP = IPtoIPnumeric(curContext.Request["Realstart"]);
                object EndIP = IPtoIPnumeric(curContext.Request["Realend"]);
                

                //get location ID
                object locationid = DB.ExecuteScalar(@"SELECT LocationID FROM tsysIPLocations WHERE StartIP=@IPStart AND EndIP=@IPEnd", DB.NewDBParameter("@IPStart", StartIP), DB.NewDBParameter("@IPEnd", EndIP));

                if (locationid != null)
                {

                    int locationID = (int)locationid;
                    //Update all assets to no location
                    DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = -1
                                        WHERE tblAssets.LocationID=@LocationID", DB.NewDBParameter("@LocationID", locationID));

                    //delete the location
                    DB.ExecuteNonQuery("DELETE FROM tsysIPLocations WHERE tsysIPLocations.LocationID = @LocationID", DB.NewDBParameter("@LocationID", locationID)) ;
                }

                GARTATRO.Controllers.LoggingController.InsertLogItem(3, "Deleted IP range location: '" + curContext.Request["IPLocation"] + "'. (IP range locations)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                ReturnData.Error = true;
                ReturnData.Emsg = ex.Message;
            }
            page.Response.Write(ReturnData.GetJson());
          
        }

        /// <summary>
        /// Handles the inline rename of a location in the range table. The name comes from
        /// IPLocation when posted and from the editor's 'value' otherwise. The row is found by the
        /// numeric keys of Realstart and Realend, each falling back to 'originalvalue' when absent.
        /// The reply echoes 'value' on success and 'originalvalue' on failure, so the edited cell
        /// shows the right text either way.
        /// </summary>
        private static void EditIprangelocations()
        {
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;

            JsReturnObject retObject = new JsReturnObject();

            try
            {




                string Name;
                if (curContext.Request["IPLocation"] != null)
                {

                    Name = curContext.Request["IPLocation"];

                }
                else
                {
                    Name = curContext.Request["value"];
                }

                object StartIP = IPtoIPnumeric(curContext.Request["Realstart"] ?? curContext.Request["originalvalue"]);
                object EndIP = IPtoIPnumeric(curContext.Request["Realend"] ?? curContext.Request["originalvalue"]);


                // ExecuteDataset runs the UPDATE and its empty result is discarded. Only the range
                // keys select the row, so the new name may equal another location's name.
                DB.ExecuteDataset(@"UPDATE tsysIPLocations  SET IPLocation=@IPLocation WHERE StartIP=@StartIP AND EndIP=@EndIp",
                    DB.NewDBParameter("@StartIP", StartIP),
                    DB.NewDBParameter("@EndIp", EndIP),
                    DB.NewDBParameter("@IPLocation", Name)
                    );

                retObject.AddedRows.Add(new string[] { curContext.Request["value"] });

                // The log entry carries the old and new names next to the message.
                GARTATRO.Controllers.LoggingController.InsertLogItem(1, "Altered IP range location name: '" + curContext.Request["originalvalue"] + "'. (IP range locations)", curContext.Request["originalvalue"], Name, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                retObject.Error = true;
                retObject.Emsg = ex.Message;
                retObject.AddedRows.Add(new string[] { curContext.Request["originalvalue"] });
            }
            page.Response.Write(retObject.GetJson());
        }

        /// <summary>
        /// Fills currentIPLocation with the whole stored row for the startIP and endIP query
        /// values, for the edit form. Rows[0] expects a matching row and throws
        /// IndexOutOfRangeException when there is none.
        /// </summary>
        private static void LoadIPLocation(ref DataRow currentIPLocation)
        {
            HttpContext curContext = HttpContext.Current;
            

            object StartIP = IPtoIPnumeric(curContext.Request["startIP"]);
            object EndIP = IPtoIPnumeric(curContext.Request["endIP"]);



            if (StartIP != DBNull.Value && EndIP != DBNull.Value)
            {
                currentIPLocation = DB.ExecuteDataset(@"SELECT * FROM tsysIPLocations WHERE StartIP=@StartIP AND EndIP=@EndIP",
                        DB.NewDBParameter("@StartIP", StartIP),
                        DB.NewDBParameter("@EndIP", EndIP)
                        ).Rows[0];
            }
        }

        /// <summary>
        /// Loads one page of up to 100 location rows for the range table. It supports optional
        /// substring filters, a whitelisted sort, the total count under the same filters, and a
        /// flag for passwords stored under another encryption key.
        /// </summary>
        private static void LoadAllIpLocations(ref DataTable iplocations, ref bool hasherror, ref int count)
        {


            HttpContext curContext = HttpContext.Current;
            // 'page' is zero-based, and a missing value means the first page. DB.ExecuteDataset
            // below receives offset page * 100 and count 100, so page 2 starts at row 200.
            int page = int.Parse(curContext.Request["page"] ?? "0");


            //string filter
            int paramCount = 0;
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            string filters = "";



            string name = curContext.Request["name"] ?? "";
            string start = curContext.Request["start"] ?? "";
            string end = curContext.Request["end"] ?? "";
            string share = curContext.Request["share"] ?? "";
            string username = curContext.Request["sharename"] ?? "";

            // Only the word DESC, in any case and with surrounding spaces trimmed, sorts
            // descending; anything else becomes ASC. No request text reaches the ORDER BY clause.
            string sort = (curContext.Request["sort"] ?? "ASC").Trim().ToUpper() == "DESC" ? "DESC" : "ASC";
            string orderby = "IPLocation";
            
            
            string orderStr = curContext.Request["order"] ?? "";
            // The sort column comes from a fixed map of s2 to s6; s1 and unknown codes keep
            // IPLocation. For example, order=s3 with sort=desc gives 'ORDER BY EndIP DESC,
            // IPLocation DESC'.
            switch (orderStr)
            {
                case "s2":
                    orderby = "StartIP";
                    break;

                case "s3":
                    orderby = "EndIP";
                    break;

                case "s4":
                    orderby = "PackageShare";
                    break;

                case "s5":
                    orderby = "ShareUsername";
                    break;
                case "s6":
                    orderby = "ShareKeyHash";
                    break;
            }

            // The secondary sort on IPLocation is dropped only for s1, where IPLocation is already
            // the primary column. A missing order value keeps it, giving 'IPLocation ASC,
            // IPLocation ASC'.
            string secondOrder = (curContext.Request["order"] == "s1") ? "" : ", IPLocation " + sort;

            //add parameters / filters
            if (!name.Equals(""))
            {
                // Each non-empty filter adds one parameter, named by a running counter, and one
                // LIKE clause on its column, with % on both sides for a substring match. With name
                // and share posted, name becomes @p1 on IPLocation and share becomes @p2 on
                // PackageShare.
                parameters.Add(DB.NewDBParameter("@p" + (++paramCount), "%"+name+ "%"));
                filters += " AND IPLocation LIKE @p" + paramCount;
            }

            if (!start.Equals(""))
            {
                parameters.Add(DB.NewDBParameter("@p" + (++paramCount), "%" + start + "%"));
                filters += " AND Realstart LIKE @p" + paramCount;
            }
            if (!end.Equals(""))
            {
                parameters.Add(DB.NewDBParameter("@p" + (++paramCount), "%" + end + "%"));
                filters += " AND Realend LIKE @p" + paramCount;
            }
            if (!share.Equals(""))
            {
                parameters.Add(DB.NewDBParameter("@p" + (++paramCount), "%" + share + "%"));
                filters += " AND PackageShare LIKE @p" + paramCount;
            }
            
            if (!username.Equals(""))
            {
                parameters.Add(DB.NewDBParameter("@p" + (++paramCount), "%" + username + "%"));
                filters += " AND ShareUsername LIKE @p" + paramCount;
            }

            // The count uses the same filter text and parameters as the page query, so paging
            // reflects the filtered total rather than all rows.
            count = int.Parse(DB.ExecuteScalar("SELECT COUNT(LocationID) from tsysIPLocations WHERE LocationID <> -1" + filters, parameters.ToArray()).ToString());


            // Both queries leave out the -1 location entry.
            iplocations = DB.ExecuteDataset("SELECT * from tsysIPLocations WHERE LocationID <> -1" + filters + " ORDER BY " + orderby + " " + sort + secondOrder, page * 100, 100, parameters.ToArray());

            // hasherror becomes true when any stored, non-empty share password carries a
            // ShareKeyHash other than the application's current one. This method only ever sets it
            // to true and never resets it.
            if (DB.ExecuteDataset("SELECT TOP 1 LocationID from tsysIPLocations WHERE LocationID <> -1 AND SharePassword != '' AND ShareKeyHash <> @p1", DB.NewDBParameter("@p1", ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash.ToString())).Rows.Count > 0)
            {
                hasherror = true;
            }
            //hide password
            foreach (DataRow row in iplocations.Rows)
            {
                // Passwords that are empty or stored under the current key hash are blanked in the
                // returned table; rows under another hash keep their stored value. Only the
                // in-memory DataTable changes, not the database.
                if (row["SharePassword"].ToString() == "" || row["ShareKeyHash"].ToString() == ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash.ToString())
                {
                    row["SharePassword"] = "";
                }
            }

        }

        /// <summary>
        /// Saves the full edit form of one location. It repeats the checks of Addiprangelocation,
        /// but the overlap test skips the row's own LocationID, and the row is found by the posted
        /// OldStartIP and OldEndIP keys. After saving, assets in the old range are cleared to -1
        /// and assets in the new range get LocationID, so assets that left the range end with no
        /// location. The reply returns the saved values, the old addresses and Pass.
        /// </summary>
        private static void EditIPLocation()
        {
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;


 

            JsReturnObject retObject = new JsReturnObject();

            try
            {
                string Name = curContext.Request["IPLocation"];
                string PackageShare = curContext.Request["PackageShare"];
                string ShareUsername = curContext.Request["ShareUsername"];
                string SharePassword = curContext.Request["SharePassword"];
                string LocationID = curContext.Request["LocationID"];
                IPAddress startIpObj = IPAddress.Parse(Regex.Replace(curContext.Request["Realstart"], @"0*([0-9]+)", "${1}"));
                IPAddress endIpObj = IPAddress.Parse(Regex.Replace(curContext.Request["Realend"], @"0*([0-9]+)", "${1}")); 

                // Pass goes back to the client as '1' when a new password was stored and '0' when
                // the placeholder kept the old one.
                string Pass = "0";

                //Check if input is valid
                if (int.Parse(startIpObj.ToString().Split('.')[0]) > int.Parse(endIpObj.ToString().Split('.')[0]))
                {
                    throw new CustomException("The end IP should be bigger than the start IP of the range", "");

                }
                else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) > int.Parse(endIpObj.ToString().Split('.')[1]))
                {
                    throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }
                else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) > int.Parse(endIpObj.ToString().Split('.')[2]))
                {
                    throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }
                else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) == int.Parse(endIpObj.ToString().Split('.')[2]) && int.Parse(startIpObj.ToString().Split('.')[3]) > int.Parse(endIpObj.ToString().Split('.')[3]))
                {
                    throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                }

                //Get numeric ip's from IP address object

                object oldStartIP = IPtoIPnumeric(curContext.Request["OldStartIP"]);
                // The old keys come from OldStartIP and OldEndIP as typed. They must equal the
                // stored Realstart and Realend text for the UPDATE below to find the row.
                object oldEndIP = IPtoIPnumeric(curContext.Request["OldEndIP"]);

                object newStartIP = IPtoIPnumeric(startIpObj.ToString());
                object newEndIP = IPtoIPnumeric(endIpObj.ToString());

                long newStart = Convert.ToInt64(IPtoIPnumeric(startIpObj.ToString()));
                long newEnd = Convert.ToInt64(IPtoIPnumeric(endIpObj.ToString()));

                Dictionary<int, List<string>> somedict = new Dictionary<int, List<string>>();
                // Only other locations are read: the row being edited is excluded by its
                // LocationID, so the new range may overlap its own previous bounds.
                DataTable allips = DB.ExecuteDataset("Select Realstart, Realend, IPLocation, LocationID from tsysIPLocations WHERE LocationID != @LocationID AND LocationID <> -1", DB.NewDBParameter("@LocationID", LocationID));
                bool error = false;





                foreach (DataRow dr in allips.Rows)
                {
                    List<string> ipvalues = new List<string>();

                    ipvalues.Add(dr["Realstart"].ToString());
                    ipvalues.Add(dr["Realend"].ToString());
                    somedict.Add((int)dr["LocationID"], ipvalues);
                }

                //Validate no overlap
                foreach (int val in somedict.Keys)
                {
                    long start = Convert.ToInt64(IPtoIPnumeric(somedict[val][0]));
                    long end = Convert.ToInt64(IPtoIPnumeric(somedict[val][1]));

                    if (newStart >= start || newEnd >= start)
                    {
                        if (newStart <= end || newEnd <= end)
                        {
                            error = true;
                        }
                    }
                }

                if (error)
                {
                    throw new CustomException("The IP range is interfering with an existing one", "");
                }

                string pws;

                //Check if password is changed
                if (SharePassword != "*****")
                {
                    PasswordEncryption passwordEncryption = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                    int? credentialHash = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).credentialEncryptionHash;

                   
                    // These share checks run only when a new password was typed. If a share path
                    // is given, neither the password nor the username may be empty.
                    if (curContext.Request["PackageShare"] != string.Empty)
                    {

                        if (curContext.Request["SharePassword"] == string.Empty)
                        {
                            throw new ArgumentException("Password can not be empty.");
                        }

                        if (curContext.Request["ShareUsername"] == string.Empty)
                        {                            
                            throw new ArgumentException("Username can not be empty.");
                        }                        
                    }



                    // The new password is encrypted with the current algorithm, and the current
                    // key hash replaces the stored one.
                    pws = passwordEncryption.EncodePassword(SharePassword);


                    

                    // WHERE matches the old numeric keys while SET writes the new ones, so a range
                    // can be moved and renamed in one statement.
                    DB.ExecuteDataset(@"UPDATE tsysIPLocations  SET StartIP=@p3,EndIP=@p4,IPLocation=@p5,Realstart=@p6,Realend=@p7 , 
                    PackageShare=@PackageShare, ShareUsername=@ShareUsername, SharePassword=@SharePassword, ShareKeyHash = @hash WHERE StartIP=@p1 AND EndIP=@p2",
                        DB.NewDBParameter("@p1", oldStartIP),
                        DB.NewDBParameter("@p2", oldEndIP),
                        DB.NewDBParameter("@p3", newStartIP),
                        DB.NewDBParameter("@p4", newEndIP),
                        DB.NewDBParameter("@p5", Name),
                        DB.NewDBParameter("@p6", startIpObj.ToString()),
                        DB.NewDBParameter("@p7", endIpObj.ToString()),
                        DB.NewDBParameter("@PackageShare", PackageShare),
                        DB.NewDBParameter("@ShareUsername", ShareUsername),
                        DB.NewDBParameter("@SharePassword", pws),
                        DB.NewDBParameter("@hash", (credentialHash.HasValue) ? (object)credentialHash : DBNull.Value)
                        );

                    Pass = "1";
                }
                else
                {

                    // With the placeholder password, SharePassword and ShareKeyHash keep their
                    // stored values.
                    DB.ExecuteDataset(@"UPDATE tsysIPLocations  SET StartIP=@p3,EndIP=@p4,IPLocation=@p5,Realstart=@p6,Realend=@p7 , 
                    PackageShare=@PackageShare, ShareUsername=@ShareUsername WHERE StartIP=@p1 AND EndIP=@p2",
                            DB.NewDBParameter("@p1", oldStartIP),
                            DB.NewDBParameter("@p2", oldEndIP),
                            DB.NewDBParameter("@p3", newStartIP),
                            DB.NewDBParameter("@p4", newEndIP),
                            DB.NewDBParameter("@p5", Name),
                            DB.NewDBParameter("@p6", startIpObj.ToString()),
                            DB.NewDBParameter("@p7", endIpObj.ToString()),
                            DB.NewDBParameter("@PackageShare", PackageShare),
                            DB.NewDBParameter("@ShareUsername", ShareUsername)
                           );

                }
                //Update all assets to no location
                DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = -1
                                    WHERE @IPStart <= tblAssets.IPNumeric AND @IPEnd >= tblAssets.IPNumeric",
                                    DB.NewDBParameter("@IPStart", oldStartIP),
                                    DB.NewDBParameter("@IPEnd", oldEndIP)
                                    );

                //Update all assets
                foreach (DataRow dr in DB.ExecuteDataset(@"SELECT assetid FROM tblAssets
                                    JOIN tsysIPLocations On @IPStart <= tblAssets.IPNumeric AND @IPEnd >= tblAssets.IPNumeric
                                    WHERE tsysIPLocations.StartIP = @IPStart AND tsysIPLocations.EndIP = @IPEnd",
                                     DB.NewDBParameter("@IPStart", newStartIP),
                                     DB.NewDBParameter("@IPEnd", newEndIP)).Rows)
                {
                    // LocationID is the posted string, passed through as a parameter. This pass
                    // runs after the clearing pass, so assets inside both the old and the new
                    // range end with this location rather than -1.
                    DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = @locationID
                                    WHERE assetid = @assetid", 
                                    DB.NewDBParameter("@locationID", LocationID),
                                    DB.NewDBParameter("@assetid", dr["assetid"])
                                    );
                    
                }


                //update datatable
                GARTATRO.Controllers.UpdateController.Update(UpdateItem.IPLocations);

                // The row has eight cells: the five saved values, the posted old start and end,
                // and Pass.
                retObject.AddedRows.Add(new string[] {  Name,
                                                        startIpObj.ToString(), 
                                                        endIpObj.ToString(), 
                                                        PackageShare, 
                                                        ShareUsername, 
                                                        curContext.Request["OldStartIP"],
                                                        curContext.Request["OldEndIP"],
                                                        Pass
                                                    }
                                        );
                GARTATRO.Controllers.LoggingController.InsertLogItem(1, "Altered IP range location: '" + curContext.Request["IPLocation"] + "'. (IP range locations)", User.Current());
            }
            catch (SqlException ex)
            {
                retObject.Error = true;
                if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                {
                    retObject.Emsg = "This IP location already exists! \n Please enter a unique IP location.";
                }
                else
                {
                    retObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                retObject.Error = true;
                if (ex.Errors[0].NativeError == 25016)
                {
                    // Unlike the SQL Server branch, this duplicate message also carries the error
                    // code and text.
                    retObject.Emsg = "This IP location already exists! \n Please enter a unique IP location. <br /> (" + ex.ErrorCode + ": " + ex.Message + ")";
                }
                else
                {
                    retObject.Emsg = ex.ErrorCode + ": " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                retObject.Error = true;
                retObject.Emsg = ex.Message;
            }
            page.Response.Write(retObject.GetJson());
        }

        

       

        internal static object IPtoIPnumeric(string ipAddress)
        {
            object numericValue = DBNull.Value;
            if (ipAddress != "")
            {
                try
                {
                    // The separator expression reduces to the single character '.', so this is a
                    // plain split on dots.
                    string[] ipString = ipAddress.Split(Convert.ToChar(".").ToString().ToCharArray());
                    numericValue = ipString[0];

                    for (int i = 1; i <= 3; i++)
                    {
                        switch (ipString[i].Length)
                        {
                            case 1:
                                numericValue += "00" + ipString[i];
                                break;
                            case 2:
                                numericValue += "0" + ipString[i];
                                break;
                            case 3:
                                numericValue += ipString[i];
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    numericValue = DBNull.Value;
                }
            }

            return numericValue.ToString();
        }


        /// <summary>
        /// Deletes the group named by the groupID query value. Its name and dynamic flag are read
        /// first because the row is gone afterwards and the log entry needs both. A non-numeric
        /// groupID makes int.Parse throw before anything is deleted. No reply is written.
        /// </summary>
        private static void DelGroupName()
        {
            int groupID = int.Parse(HttpContext.Current.Request["groupID"]);

            // Get the old static group name (for logging)
            string oldStaticGrouName = (string)DB.ExecuteScalar("Select assetgroup FROM tblAssetGroups where AssetGroupID=@p1", DB.NewDBParameter("@p1", groupID));
            // Check whether the group is dynamic (for logging)
            bool dynamic = System.Convert.ToBoolean(DB.ExecuteScalar("select dynamic FROM tblAssetGroups where AssetGroupID=@p1",DB.NewDBParameter("@p1",groupID)));
            //Creating the logging message
            string LogOutput = "";

            if (dynamic)
            {
                LogOutput = "Deleted dynamic asset group: '" + oldStaticGrouName +
                                            "'. (Dynamic asset groups)";
            }
            else
            {
                LogOutput = "Deleted static asset group: '" + oldStaticGrouName +
                                           "'. (Static asset groups)";
                
            }


            DB.ExecuteNonQuery("DELETE FROM tblAssetGroups WHERE AssetGroupID=@AssetGroupID", DB.NewDBParameter("@AssetGroupID", groupID));

            GARTATRO.Controllers.UpdateController.Update(UpdateItem.AssetGroups);
            GARTATRO.Controllers.LoggingController.InsertLogItem(3, LogOutput, User.Current());
        }

        /// <summary>
        /// Renames a group from an inline editor, where 'value' is the new name and 'originalvalue'
        /// the old one. Names longer than 150 characters are rejected with a CustomException. The
        /// reply carries the new name on success and the original on failure, so the cell reverts.
        /// </summary>
        private static void EditGroupName()
        {
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;

            JsReturnObject retObject = new JsReturnObject();

            try
            {
                int groupID = int.Parse(curContext.Request["groupID"]);
                string newValue = curContext.Request["value"];
                if (newValue.Length > 150)
                {
                    throw new CustomException("Your group name is too long", "");
                }
                else
                {
                    DB.ExecuteNonQuery("UPDATE tblAssetGroups SET AssetGroup=@AssetGroup WHERE AssetGroupID=@AssetGroupID",
                        DB.NewDBParameter("@AssetGroupID", groupID),
                        DB.NewDBParameter("@AssetGroup", newValue)
                        );
                    GARTATRO.Controllers.UpdateController.Update(UpdateItem.AssetGroups);

                    retObject.AddedRows.Add(new string[] { newValue });

                    GARTATRO.Controllers.LoggingController.InsertLogItem(1, "Altered static asset group name: '" + curContext.Request["originalvalue"] + "'. (Static asset groups)", curContext.Request["originalvalue"], newValue, User.Current());
                }

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex,"");
                retObject.Error = true;
                retObject.Emsg = ex.Message;
                retObject.AddedRows.Add(new string[] { curContext.Request["originalvalue"] });
            }

            page.Response.Write(retObject.GetJson());
        }

        /// <summary>
        /// Creates a static or dynamic group named by 'groupname'. It acts only when the name is
        /// non-empty and either of two conditions holds: the user agent contains 'Trident/6.0' and
        /// the user is authenticated, or General.ValidChecksum accepts 'chksm' for the name.
        /// Otherwise nothing is written to the response at all.
        /// </summary>
        private static void AddGroup()
        {
            JsReturnObject retObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext curContext = HttpContext.Current;
            


            string groupname = curContext.Request["groupname"];
            bool dynamic = (curContext.Request["action"].ToLower()=="adddynamicgroup");
            string userAgent = HttpContext.Current.Request.UserAgent ?? "";
            
            if (groupname != "" && ((userAgent.Contains("Trident/6.0") && User.Current().IsAuthenticated) || General.ValidChecksum(curContext.Request["chksm"], groupname)))
            {
                try
                {
                    if (groupname.Length > 150)
                    {
                        throw new CustomException("Your group name is too long.", "");
                    }
                    else
                    {
                        string LogOutput = "";


                        // The new ID is the current maximum AssetGroupID plus one, so if the
                        // largest stored ID is 41 the group gets 42. MAX over an empty table
                        // yields no number, so int.Parse throws and the generic catch reports it.
                        int newID = int.Parse(DB.ExecuteDataset("SELECT MAX(tblAssetGroups.AssetGroupID) As maxi FROM  tblAssetGroups").Rows[0]["maxi"].ToString());
                        
                        // ++newID inside the parameter list raises newID before it is used, so the
                        // filter insert and the reply below see the same new ID. The name is
                        // stored trimmed, but the reply and the log use it as posted.
                        DB.ExecuteNonQuery("INSERT INTO tblAssetGroups(AssetGroupID,AssetGroup,Builtin,Dynamic) VALUES(@AssetGroupID,@AssetGroup,0, @Dynamic)",
                            DB.NewDBParameter("@AssetGroup", groupname.Trim()), DB.NewDBParameter("@AssetGroupID", ++newID), DB.NewDBParameter("@Dynamic",dynamic));
                        GARTATRO.Controllers.UpdateController.Update(UpdateItem.AssetGroups);


                        string[] addedRow;

                        //if adding a static group
                        if (!dynamic)
                        {
                            // Static rows carry '0' in the second cell, while dynamic rows repeat
                            // the ID there.
                            addedRow = new string[] { groupname, "0", newID.ToString() };
                            LogOutput = "Added static asset group: '" + groupname +
                                            "'. (Static asset groups)";
                        }
                        else
                        {
                            // A new dynamic group starts with one filter: Compare 12, which
                            // FilterTypes labels State; Operator 1, which SaveFilter labels Equal
                            // To; and CompareValue 1.
                            DB.ExecuteDataset("INSERT INTO tsysAssetGroupFilter (AssetGroupID, Compare, Operator, Comparevalue) VALUES (@AssetGroupID, @Compare, @Operator, @Comparevalue)",
                                DB.NewDBParameter("@AssetGroupID", newID),
                                DB.NewDBParameter("@Compare", 12),
                                DB.NewDBParameter("@Operator", 1),
                                DB.NewDBParameter("@Comparevalue", 1));
                            GARTATRO.Controllers.UpdateController.Update(UpdateItem.AssetGroups);
                            
                            addedRow = new string[] { groupname, newID.ToString(), newID.ToString() };
                            LogOutput = "Added dynamic asset group: '" + groupname +
                                            "'. (Dynamic asset groups)";
                        }

                        retObject.AddedRows.Add(addedRow);
                        GARTATRO.Controllers.LoggingController.InsertLogItem(2, LogOutput, User.Current());
                    }
                }
                catch (SqlException ex)
                {
                    retObject.Error = true;
                    if (ex.Errors[0].Number == 2601 || ex.Errors[0].Number == 2627)
                    {
                        retObject.Emsg = "This Asset group already exists! \n Please enter a unique Asset group.";
                    }
                    else
                    {
                        retObject.Emsg = ex.Message.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    retObject.Error = true;
                    if (ex.Errors[0].NativeError == 25016)
                    {
                        retObject.Emsg = "This Asset group already exists! \n Please enter a unique Asset group.";
                    }
                    else
                    {
                        retObject.Emsg = ex.Message.ToString();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                    retObject.Error = true;
                    retObject.Emsg = ex.Message;
                    retObject.AddedRows.Add(new string[] { curContext.Request["originalvalue"] });
                }

                // The reply is written only inside the accepted branch.
                page.Response.Write(retObject.GetJson());
            }
        }

        /// <summary>
        /// Removes assets from the group whose ID is in 'ID'. 'data' lists asset IDs separated by
        /// '|', with one DELETE per ID, so '12|15' removes two links. A missing 'data' value throws
        /// at Split. No reply is written.
        /// </summary>
        private static void DelFromGroup()
        {
            HttpContext curContext = HttpContext.Current;

            string sqlString = @"DELETE FROM tblAssetGroupLink WHERE AssetGroupID=@gid AND AssetID=@assetID";

            foreach (string assetid in curContext.Request["data"].Split('|'))
            {
                DB.ExecuteDataset(sqlString, DB.NewDBParameter("@gid", curContext.Request["ID"]), DB.NewDBParameter("@assetID", assetid));
            }
        }

        /// <summary>
        /// Adds one link row to the group in 'ID' for each '|'-separated asset ID in 'data'. Every
        /// piece, including an empty one left by a trailing '|', becomes its own INSERT. No reply
        /// is written.
        /// </summary>
        private static void AddToGroup()
        {
            HttpContext curContext = HttpContext.Current;

            string sqlInsertString = @"INSERT INTO tblAssetGroupLink (AssetID, AssetGroupID) VALUES (@assetID, @gid)";

            foreach (string assetid in curContext.Request["data"].Split('|'))
            {
                DB.ExecuteDataset(sqlInsertString, DB.NewDBParameter("@gid", curContext.Request["ID"]), DB.NewDBParameter("@assetID", assetid));
            }
        }

        /// <summary>
        /// Loads the filter rows of one group plus the custom field definitions and both code maps,
        /// which the page needs to turn codes into labels. A missing or empty assetGroupID falls
        /// back to 0, and the filters stored under group 0 are returned.
        /// </summary>
        private static void LoadFilters(ref DataTable filters, ref Dictionary<int, string> filterTypes, ref DataTable customFields, ref Dictionary<int, string> customNames)
        {
            HttpContext curContext = HttpContext.Current;

            int assetGroup = 0;
            if (!String.IsNullOrEmpty(curContext.Request["assetGroupID"]))
            {
                assetGroup = int.Parse(curContext.Request["assetGroupID"]);
            }

            filters = DB.ExecuteDataset(
                @"SELECT f.FilterID, f.Operator, f.CompareValue, f.Compare, f.VersionCompareValue FROM tsysAssetGroupFilter f
                                        WHERE AssetGroupID = @AssetGroupID", DB.NewDBParameter("@AssetGroupID", assetGroup)
            );

            // Every custom field's Customname, Displayname, Type and Values, used for labels of
            // codes 19 to 38.
            customFields = DB.ExecuteDataset("SELECT Customname, Displayname, Type, [Values] FROM tsysCustomNames");

            // Both maps are handed out as the shared static instances, not as copies.
            filterTypes = FilterTypes;

            customNames = CustomNames;
        }

        /// <summary>
        /// Fills every lookup list the add-filter form offers: asset types, domain roles, operating
        /// systems, states, scan servers, custom fields, IP location names and chassis types.
        /// Operating systems are grouped by name, keeping the smallest OScode, so a name shared by
        /// several codes appears once. Location names are grouped too, so a name used by several
        /// ranges appears once.
        /// </summary>
        private static void LoadAddFilter(ref Dictionary<int, string> filterTypes, 
            ref DataTable assetTypes, 
            ref DataTable domainRoles, 
            ref DataTable oss, 
            ref DataTable states, 
            ref DataTable scanServers,
            ref DataTable customFields,
            ref Dictionary<int, string> customNames,
            ref DataTable iplocations,
            ref DataTable chassiss)
        {
            filterTypes = FilterTypes;
            customNames = CustomNames;

            assetTypes = DB.ExecuteDataset("SELECT AssetType, AssetTypename FROM tsysAssetTypes ORDER BY AssetTypeName");

            domainRoles = DB.ExecuteDataset("SELECT * FROM tbldomainroles ORDER BY Domainrolename");

            oss = DB.ExecuteDataset("SELECT MIN(OScode) AS OScode, OSname FROM tsysOS GROUP BY OSname ORDER BY OSname");

            states = DB.ExecuteDataset("SELECT * FROM tblState ORDER BY Statename");

            scanServers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");

            customFields = DB.ExecuteDataset("SELECT Customname, Displayname, Type, [Values] FROM tsysCustomNames");

            iplocations = DB.ExecuteDataset("SELECT IPLocation FROM tsysIPLocations WHERE LocationID <> -1 GROUP BY IPLocation");

            chassiss = DB.ExecuteDataset("SELECT chassisType, chassisname FROM tsysChassisTypes ORDER BY chassisname");

        }

        /// <summary>
        /// Loads the same lookups as LoadAddFilter plus the filter being edited. The filterID must
        /// exist, because an unknown ID leaves no row and Rows[0] throws.
        /// </summary>
        private static void LoadEditFilter(ref Dictionary<int, string> filterTypes, 
            ref DataRow currentFilter,
            ref DataTable assetTypes, 
            ref DataTable domainRoles, 
            ref DataTable oss, 
            ref DataTable states, 
            ref DataTable scanServers,
            ref DataTable customFields,
            ref Dictionary<int, string> customNames,
            ref DataTable iplocations,
            ref DataTable chassiss)
        {
            HttpContext curContext = HttpContext.Current;

            int filterid = int.Parse(curContext.Request["filterID"]);

            filterTypes = FilterTypes;
            customNames = CustomNames;

            currentFilter = DB.ExecuteDataset("SELECT * FROM tsysAssetGroupFilter WHERE FilterID = @id", DB.NewDBParameter("@id", filterid)).Rows[0];

            assetTypes = DB.ExecuteDataset("SELECT AssetType, AssetTypename FROM tsysAssetTypes ORDER BY AssetTypeName");

            domainRoles = DB.ExecuteDataset("SELECT * FROM tbldomainroles ORDER BY Domainrolename");

            oss = DB.ExecuteDataset("SELECT MIN(OScode) AS OScode, OSname FROM tsysOS GROUP BY OSname ORDER BY OSname");

            states = DB.ExecuteDataset("SELECT * FROM tblState ORDER BY Statename");

            scanServers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");

            customFields = DB.ExecuteDataset("SELECT Customname, Displayname, Type, [Values] FROM tsysCustomNames");

            iplocations = DB.ExecuteDataset("SELECT IPLocation FROM tsysIPLocations WHERE LocationID <> -1 GROUP BY IPLocation");

            chassiss = DB.ExecuteDataset("SELECT chassisType, chassisname FROM tsysChassisTypes ORDER BY chassisname");


        }


        /// <summary>
        /// Adds or updates one filter of a group and replies with a row for the filter table: ID,
        /// code, type label, operator label, display label and an empty cell. 'filter' supplies
        /// both the stored value and the initial label; both are trimmed, and both are null when
        /// not posted. Custom fields may rewrite the value first. Some built-in codes replace the
        /// label with a name looked up from the value.
        /// </summary>
        private static void SaveFilter()
        {
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;

            int assetGroupID = int.Parse(curContext.Request["assetGroupID"]);
            string value = curContext.Request["filter"] != null ? curContext.Request["filter"].Trim() : null;
            string label = curContext.Request["filter"]  != null ? curContext.Request["filter"].Trim() : null;
            int filterType = int.Parse(curContext.Request["filterType"]);
            string version = curContext.Request["version"] != null ? curContext.Request["version"].Trim() : "";


            JsReturnObject retObject = new JsReturnObject();
            string filterTypeName;

            // Codes 1 to 18 take their label from FilterTypes. Codes from 19 up map through
            // CustomNames to the field's Displayname.
            if (filterType < 19) {
                filterTypeName = FilterTypes[filterType];
            }
            else
            {
                filterTypeName = DB.ExecuteScalar("SELECT Displayname FROM tsysCustomNames WHERE Customname = @value", DB.NewDBParameter("@value", CustomNames[int.Parse(curContext.Request["filterType"])])).ToString();
            }

            if (filterType > 18)
            {
                string filtername = CustomNames[int.Parse(curContext.Request["filterType"])];

                int type = int.Parse(DB.ExecuteScalar("SELECT Type FROM tsysCustomNames WHERE Customname = @value", DB.NewDBParameter("@value", filtername)).ToString());

                // For a custom field of type 3, an absent value is stored and shown as 'No'. Type
                // 2 values are dates: they are parsed with the user's DateFormat and stored as
                // MM-dd-yyyy, so a day-first entry is saved month-first.
                if (type == 3 && value == null)
                {
                    value = "No";
                    label = "No";
                }
                if (type == 2)
                {
                    // ParseExact throws when the text does not fit the user's format or is
                    // missing. This happens before anything is saved.
                    value = DateTime.ParseExact(value, User.Current().DateFormat, null).ToString("MM-dd-yyyy");
                }
            }

            int filterOperator = int.Parse(curContext.Request["operator"]);
            string filterOperatorName;
            // Operator codes 1 to 6 become display labels. Any other code is still stored but
            // shows an empty label.
            switch (filterOperator)
            {
                case 1:
                    filterOperatorName = "Equal To";
                    break;

                case 2:
                    filterOperatorName = "Not Equal To";
                    break;

                case 3:
                    filterOperatorName = "Like";
                    break;

                case 4:
                    filterOperatorName = "Not Like";
                    break;

                case 5:
                    filterOperatorName = ">=";
                    break;
                case 6:
                    filterOperatorName = "<=";
                    break;

                default:
                    filterOperatorName = "";
                    break;
            }
           
            int id = 0;
            string log;

            // The group name is read only for the log text.
            string curAssetGroup = (string)DB.ExecuteScalar("Select assetgroup FROM tblAssetGroups where AssetGroupID=@p1", DB.NewDBParameter("@p1", assetGroupID));

            // Load lowercases the action only for its switch; here the raw value is compared
            // exactly. 'addFilter' inserts and 'editFilter' updates. Any other spelling writes
            // nothing and leaves id at 0 in the reply.
            if (curContext.Request["action"] == "addFilter")
            {
                // ExecuteInsert returns the new FilterID through id. VersionCompareValue is an
                // empty string when no version was posted.
                DB.ExecuteInsert("INSERT INTO tsysAssetGroupFilter (AssetGroupID, Compare, Operator, CompareValue, VersionCompareValue) VALUES (@assetGroup, @filterType , @op, @filter, @version)", out id,
                                  DB.NewDBParameter("@assetGroup",assetGroupID), 
                                  DB.NewDBParameter("@filterType",filterType), 
                                  DB.NewDBParameter("@op",filterOperator), 
                                  DB.NewDBParameter("@filter",value),
                                  DB.NewDBParameter("@version", version)
                                  );
                log = "Added filter to asset group '" + curAssetGroup + "'. (Filters)";
                GARTATRO.Controllers.LoggingController.InsertLogItem(2, log, User.Current());
            }
            else if (curContext.Request["action"] == "editFilter")
            {
                id = int.Parse(curContext.Request["filterID"]);
                // Editing never moves a filter to another group; assetGroupID serves only the log
                // text here.
                DB.ExecuteNonQuery("UPDATE tsysAssetGroupFilter SET Compare=@Compare , Operator=@Operator, CompareValue=@CompareValue, VersionCompareValue = @VersionCompareValue WHERE FilterID = @FilterID",
                    DB.NewDBParameter("@Compare", filterType),
                    DB.NewDBParameter("@Operator", filterOperator),
                    DB.NewDBParameter("@CompareValue", value),
                    DB.NewDBParameter("@FilterID", id),
                    DB.NewDBParameter("@VersionCompareValue", version));
                log = "Altered filter from asset group '" + curAssetGroup + "'. (Filters)";
                GARTATRO.Controllers.LoggingController.InsertLogItem(1, log, User.Current());
            }


            //Get FIlter name for aspx
            switch (filterType)
            {
                // Software Installed (3) shows the value followed by the version. Codes 7, 12, 14
                // and 18 show the name found for the stored ID in the matching lookup table. All
                // other codes keep the posted text as the label.
                case 3:
                    label = value + " " + version;
                    break;
                case 7:
                    label = DB.ExecuteScalar("SELECT AssetTypeName FROM tsysAssetTypes WHERE AssetType = @ID", DB.NewDBParameter("@ID", value)).ToString();
                    break;
                case 12:
                    label = DB.ExecuteScalar("SELECT StateName FROM tblState WHERE State = @ID", DB.NewDBParameter("@ID", value)).ToString();
                    break;
                case 14:
                    label = DB.ExecuteScalar("SELECT Domainrolename FROM tblDomainroles WHERE Domainrole = @ID", DB.NewDBParameter("@ID", value)).ToString();
                    break;
                case 18:
                    label = DB.ExecuteScalar("SELECT Chassisname FROM tsysChassisTypes WHERE ChassisType = @ID", DB.NewDBParameter("@ID", value)).ToString();
                    break;


            }
            // The trailing empty cell fills the table's last column.
            retObject.AddedRows.Add(new string[] { id.ToString(), filterType.ToString(), filterTypeName, filterOperatorName, label , ""});

            page.Response.Write(retObject.GetJson());
        }

        /// <summary>
        /// Deletes one filter by filterID. Its group ID and that group's name are read first for
        /// the log entry, so the filter must exist before anything is deleted. No reply is written.
        /// </summary>
        private static void DelFilter()
        {
            int filterid = int.Parse(HttpContext.Current.Request["filterID"]);

            int assetgroupid = (int)DB.ExecuteScalar("Select assetgroupid from tsysAssetGroupFilter WHERE FilterID = @id", DB.NewDBParameter("@id", filterid));
            string assetgroup = (string)DB.ExecuteScalar("Select assetgroup from tblAssetgroups WHERE Assetgroupid=@id", DB.NewDBParameter("@id", assetgroupid));

            DB.ExecuteNonQuery("DELETE tsysAssetGroupFilter WHERE FilterID = @FilterID", DB.NewDBParameter("@FilterID", filterid));
            GARTATRO.Controllers.LoggingController.InsertLogItem(3, "Deleted filter from asset group '" + assetgroup + "'. (Filters)", User.Current());
        }

        /// <summary>
        /// Like the three helpers below, this expects the ID to exist, because ToString is called
        /// directly on the query result.
        /// </summary>
        public static string GetAssetTypeByID(int id)
        {
            return DB.ExecuteScalar("SELECT AssetTypeName FROM tsysAssetTypes WHERE AssetType = @ID", DB.NewDBParameter("@ID", id)).ToString();
        }

        public static string GetStateByID(int id)
        {
            return DB.ExecuteScalar("SELECT StateName FROM tblState WHERE State = @ID", DB.NewDBParameter("@ID", id)).ToString();
        }

        public static string GetDomainRoleByID(int id)
        {
            return DB.ExecuteScalar("SELECT Domainrolename FROM tblDomainroles WHERE Domainrole = @ID", DB.NewDBParameter("@ID", id)).ToString();
        }

        public static string GetChassisByID(int id)
        {
            return DB.ExecuteScalar("SELECT Chassisname FROM tsysChassisTypes WHERE ChassisType = @ID", DB.NewDBParameter("@ID", id)).ToString();
        }

        /// <summary>
        /// Writes a small JSON object holding the Type and Values of the custom field behind the
        /// posted 'compare' code, which must be a CustomNames key from 19 to 38. Only the first
        /// matching row is used.
        /// </summary>
        internal static void GetCustom()
        {
            HttpContext curContext = HttpContext.Current;
            int compairValue = int.Parse(curContext.Request["compare"]);

            DataTable customType = DB.ExecuteDataset("SELECT * FROM tsysCustomNames WHERE Customname = @customName", DB.NewDBParameter("@customName", CustomNames[compairValue]));

            string results = "{\"type\":\"" + customType.Rows[0]["Type"] + "\",\"values\":\"" + customType.Rows[0]["Values"] + "\"}";
            curContext.Response.Write(results);
        }

        /// <summary>
        /// Returns the numeric Type of the custom field behind a code from 19 to 38. SaveFilter
        /// runs the same query inline.
        /// </summary>
        public static int GetCustomType(int compare)
        {
            return int.Parse(DB.ExecuteScalar("SELECT Type FROM tsysCustomNames WHERE Customname = @customName", DB.NewDBParameter("@customName", CustomNames[compare])).ToString());
        }

        /// <summary>
        /// Imports IP range locations from a .csv file uploaded through the FileText control. Each
        /// row holds name, start and end, optionally followed by share, user and password; a header
        /// row is skipped. Rows are checked and inserted one by one, and once any row fails, later
        /// rows are only checked, not stored. If any row failed or none was valid, every location
        /// inserted by this upload is removed and its assets reset to -1.
        /// </summary>
        private static void ImportIpLocation()
        {
            Page page = (Page)HttpContext.Current.Handler;
            
            FileUpload fileText = (FileUpload)page.FindControl("FileText");

            string errorMessage = "";

            JsReturnObject retObject = new JsReturnObject();

            HttpContext curContext = HttpContext.Current;
            // Anything already buffered for the page is cleared, so the reply holds only the JSON
            // written below.
            curContext.Response.Clear();

            string Value;
            int count, loopCount;
            Dictionary<string, List<string>> somedict;

            // The encryption algorithm and key hash are read once and applied to every row that
            // carries a password.
            PasswordEncryption passwordEncryption = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
            int? credentialHash = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).credentialEncryptionHash;
            
            // Collects the IDs of every location inserted by this upload, so a failed import can
            // remove them again.
            List<int> ipLocations = new List<int>();


            count = 0;
            loopCount = 0;
            // A missing or empty upload skips the whole import and replies with a size message
            // built from the MaxFileSize application value.
            if (fileText.PostedFile != null && fileText.PostedFile.ContentLength > 0)
            {
                string extension = Path.GetExtension(fileText.FileName).ToLower();
                try
                {
                    //Check extension
                    if (extension != ".csv")
                    {
                        errorMessage += "Only file extensions .csv are allowed.";
                        throw new CustomException(errorMessage, "");
                    }

                    using (Stream fs = fileText.PostedFile.InputStream)
                    {

                        // Each parsed line comes back as an array of its fields.
                        List<string[]> rows = General.ParseCSV(fs, -1);

                        if (rows.Count > 0)
                        {
                            foreach (string[] line in rows)
                            {
                                // loopCount is the 1-based line number shown in error messages,
                                // with the header line included.
                                loopCount++;

                                string[] newRow = new string[7];

                                string start = "";
                                string end = "";
                                string name = "";
                                string share = "";
                                string user = "";
                                string pass = "";

                                bool passRow = false;


                                // Lines with fewer than three fields keep an empty start and end
                                // and fail as 'no valid range'. Share details are used only when
                                // the line has at least six fields and share, user and password
                                // are all non-empty; the password is encrypted here.
                                if (line.Length > 2)
                                {
                                    newRow[1] = Value = line[1];
                                    start = Value;
                                    newRow[2] = Value = line[2];
                                    end = Value;
                                    newRow[0] = Value = line[0];
                                    name = Value;
                                    if (line.Length > 5 && line[3] != "" && line[4] != "" && line[5] != "")
                                    {
                                        share = line[3];
                                        user = line[4];
                                        pass = passwordEncryption.EncodePassword(line[5]);
                                        passRow = true;

                                    }
                                }
                                try
                                {

                                    // A line counts as the header when its start, end or name
                                    // equals 'StartIp', 'EndIp' or 'Name' respectively, exactly.
                                    // Such a line is neither checked nor counted.
                                    if (start != "StartIp" && end != "EndIp" && name != "Name")
                                    {
                                        if (start == "" || end == "")
                                        {
                                            throw new CustomException("no valid range was given", "");
                                        }

                                        // RegexValidation.IPv4 checks the raw text, before leading
                                        // zeros are stripped.
                                        bool validStart = RegexValidation.IPv4(start);
                                        bool validEnd = RegexValidation.IPv4(end);

                                        if (!validStart || !validEnd)
                                        {
                                            throw new CustomException("Invalid " + (!validStart ? "Start IP" : "End IP") + (!validStart && !validEnd ? " and End IP" : "") + ".", "");

                                        }

                                        // The stored ranges are read again for every line, so a
                                        // range inserted from an earlier line of the same file
                                        // takes part in the overlap and name checks of later
                                        // lines.
                                        somedict = new Dictionary<string, List<string>>();
                                        DataTable allips = DB.ExecuteDataset("Select Realstart, Realend, LocationID, IPLocation from tsysIPLocations WHERE LocationID <> -1");




                                        // Each entry holds start, end and name, keyed by the
                                        // LocationID as text.
                                        foreach (DataRow dr in allips.Rows)
                                        {
                                            List<string> ipvalues = new List<string>();

                                            ipvalues.Add(dr[0].ToString());
                                            ipvalues.Add(dr[1].ToString());
                                            ipvalues.Add(dr[3].ToString());
                                            somedict.Add(dr[2].ToString(), ipvalues);

                                        }

                                        IPAddress startIpObj = IPAddress.Parse(Regex.Replace(start, @"0*([0-9]+)", "${1}"));
                                        IPAddress endIpObj = IPAddress.Parse(Regex.Replace(end, @"0*([0-9]+)", "${1}"));

                                        //Check if input is valid
                                        if (int.Parse(startIpObj.ToString().Split('.')[0]) > int.Parse(endIpObj.ToString().Split('.')[0]))
                                        {
                                            throw new CustomException("The end IP should be bigger than the start IP of the range", "");

                                        }
                                        else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) > int.Parse(endIpObj.ToString().Split('.')[1]))
                                        {
                                            throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                                        }
                                        else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) > int.Parse(endIpObj.ToString().Split('.')[2]))
                                        {
                                            throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                                        }
                                        else if (int.Parse(startIpObj.ToString().Split('.')[0]) == int.Parse(endIpObj.ToString().Split('.')[0]) && int.Parse(startIpObj.ToString().Split('.')[1]) == int.Parse(endIpObj.ToString().Split('.')[1]) && int.Parse(startIpObj.ToString().Split('.')[2]) == int.Parse(endIpObj.ToString().Split('.')[2]) && int.Parse(startIpObj.ToString().Split('.')[3]) > int.Parse(endIpObj.ToString().Split('.')[3]))
                                        {
                                            throw new CustomException("The end IP should be bigger than the start IP of the range", "");
                                        }

                                        long newStart = Convert.ToInt64(IPtoIPnumeric(startIpObj.ToString()));
                                        long newEnd = Convert.ToInt64(IPtoIPnumeric(endIpObj.ToString()));
                                        int locationID = 0;

                                        bool error = false;


                                        //Validate no overlap
                                        foreach (string val in somedict.Keys)
                                        {
                                            long somedictStart = Convert.ToInt64(IPtoIPnumeric(somedict[val][0]));
                                            long somedictEnd = Convert.ToInt64(IPtoIPnumeric(somedict[val][1]));

                                            //check if ip range to import contains an existing range partially                                            
                                            if (newStart >= somedictStart || newEnd >= somedictStart)
                                            {
                                                if (newStart <= somedictEnd || newEnd <= somedictEnd)
                                                {
                                                    error = true;
                                                }
                                            }

                                            //there can be IP locations with the same name, check if this is the case.
                                            //ranges will look like 'naam(1)' and 'naam(2)'
                                            string[] somedictCompareLocationname = somedict[val][2].Split('(');

                                            // Counts stored names equal to the new name; a stored
                                            // name containing '(' is compared by its part before
                                            // the first '('. With 'Lab' and 'Lab(2)' stored,
                                            // importing 'Lab' counts 2 and the row is renamed
                                            // 'Lab(3)'. With no match, the name is kept.
                                            if (somedictCompareLocationname.Length > 1)
                                            {
                                                if (somedictCompareLocationname[0] == name)
                                                {
                                                    locationID++;
                                                }
                                            }
                                            else if (somedict[val][2] == name)
                                            {
                                                locationID++;
                                            }

                                        }





                                        //there can be IP locations with the same name, check if this is the case.
                                        if (locationID > 0)
                                        {
                                            locationID++;
                                            name = name + "(" + locationID + ")";
                                            newRow[0] = name;
                                        }


                                        if (error)
                                        {
                                            throw new CustomException("There was an overlap with an existing IP range.", "");
                                        }
                                        else
                                        {
                                            object newStartIP = IPtoIPnumeric(startIpObj.ToString());
                                            object newEndIP = IPtoIPnumeric(endIpObj.ToString());
                                            int ipLocationID = 0;

                                            // Once an earlier line has failed, Emsg is non-empty,
                                            // so the insert and the asset update are skipped. The
                                            // line is still added to the reply and counted.
                                            if (string.IsNullOrEmpty(retObject.Emsg))
                                            {

                                                // Lines without full share details insert only the
                                                // range columns.
                                                if (passRow)
                                                {
                                                    DB.ExecuteInsert("INSERT INTO tsysIPLocations(StartIP,EndIP,IPLocation,Realstart,Realend, PackageShare, ShareUsername, SharePassword, ShareKeyHash) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@hash)", out ipLocationID,
                                                        DB.NewDBParameter("@p1", newStartIP),
                                                        DB.NewDBParameter("@p2", newEndIP),
                                                        DB.NewDBParameter("@p3", name),
                                                        DB.NewDBParameter("@p4", startIpObj.ToString()),
                                                        DB.NewDBParameter("@p5", endIpObj.ToString()),
                                                        DB.NewDBParameter("@p6", share),
                                                        DB.NewDBParameter("@p7", user),
                                                        DB.NewDBParameter("@p8", pass),
                                                        DB.NewDBParameter("@hash", (credentialHash.HasValue) ? (object)credentialHash : DBNull.Value));

                                                }
                                                else
                                                {
                                                    DB.ExecuteInsert("INSERT INTO tsysIPLocations(StartIP,EndIP,IPLocation,Realstart,Realend) VALUES(@p1,@p2,@p3,@p4,@p5)", out ipLocationID,
                                                        DB.NewDBParameter("@p1", newStartIP),
                                                        DB.NewDBParameter("@p2", newEndIP),
                                                        DB.NewDBParameter("@p3", name),
                                                        DB.NewDBParameter("@p4", startIpObj.ToString()),
                                                        DB.NewDBParameter("@p5", endIpObj.ToString())
                                                        );
                                                    
                                                }


                                                ipLocations.Add(ipLocationID);

                                            // Assets inside the range get the new LocationID in
                                            // one UPDATE, instead of the per-asset loop used by
                                            // the form handlers.
                                            DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = @locationid
                                            WHERE @IPStart <= tblAssets.IPNumeric AND @IPEnd >= tblAssets.IPNumeric", 
                                                DB.NewDBParameter("@IPStart", newStartIP), 
                                                DB.NewDBParameter("@IPEnd", newEndIP),
                                                DB.NewDBParameter("@locationid", ipLocationID)
                                                );
                                            }


                                            //update datatable

                                            newRow[3] = share;
                                            newRow[4] = user;
                                            // The last two cells stay empty, so no password is
                                            // echoed back.
                                            newRow[5] = "";
                                            newRow[6] = "";



                                            retObject.AddedRows.Add(newRow);

                                            count++;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Failures are collected rather than stopping the loop. The
                                    // first failure adds an introduction; each failed line then
                                    // adds its number, its HTML-encoded name and start, and the
                                    // message. Lines whose first field is 'name', in any case, are
                                    // not reported.
                                    if (line[0].ToLower() != "name")
                                    {
                                        if(errorMessage == "")
                                        {
                                            errorMessage += "The csv file could not be imported because it contains some invalid rows.<br/>Please adjust the rows below and re-import.<br/>";
                                        }
                                        if (line[0] != "" || line[1] != "")
                                        {
                                            errorMessage += "<br>Row " + loopCount + ":&nbsp;" + HttpUtility.HtmlEncode(line[0]) + "-" + HttpUtility.HtmlEncode(line[1]) + "&nbsp;&nbsp;&nbsp;" + ex.Message;
                                        }
                                        else
                                        {
                                            errorMessage += "<br>Row " + loopCount + ":&nbsp;" + ex.Message;
                                        }
                                        retObject.Emsg = errorMessage;
                                        
                                    }
                                }
                            }
                            // With no valid line at all, a plain Exception is raised, which the
                            // catch below also logs to file. Any collected row errors are appended
                            // to its message.
                            if (count == 0)
                            {
                                throw new Exception("There are no valid entries in this file, or the file does not have the correct format. <br><br>" + retObject.Emsg);
                            }
                            // Otherwise any row error turns the whole import into a failure, which
                            // triggers the undo step below.
                            if (!String.IsNullOrEmpty(retObject.Emsg))
                            {
                                throw new CustomException(retObject.Emsg, "");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    retObject.Error = true;
                    if ( ex.Message == "")
                    {
                        retObject.Emsg = (count > 0 ? "" : "Could not process this file. The file might not have the correct format") + ex.Message;
                    }
                    else
                    {
                        if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                        retObject.Emsg = ex.Message;
                    }
                }

                //Remove the new ip locations if the import has failed
                if(retObject.Error && ipLocations.Count > 0)
                {
                    
                    // Undo step: assets first lose the inserted location IDs, then the rows are
                    // deleted in one statement. The IN list holds only the int IDs returned by the
                    // inserts.
                    foreach (int ipLocationID in ipLocations)
                    {
                        DB.ExecuteNonQuery("UPDATE tblAssets SET tblAssets.LocationID = -1 WHERE tblAssets.LocationID = @LocationID", DB.NewDBParameter("@LocationID", ipLocationID));
                    }
                    DB.ExecuteNonQuery("DELETE FROM tsysIPLocations WHERE LocationID IN (" + string.Join(",", ipLocations)  + ")");
                }

                if (!retObject.Error)
                {
                    // Success is logged once for the whole file, naming the file.
                    GARTATRO.Controllers.LoggingController.InsertLogItem(1, "Imported IP Locations from file '" + fileText.FileName + "'. (Asset Groups)", User.Current());

                    retObject.Emsg = "IP locations successfully imported.";
                }

                curContext.Response.Write(retObject.GetJson());
            }
            else
            {
                retObject.Error = true;
                retObject.Emsg = "Filesize has to be between 0MB and " + curContext.Application["MaxFileSize"] + "MB.";
                curContext.Response.Write(retObject.GetJson());
            }

            
        }

        //AD Import
        internal static void ImportScanningRangesAD()
        {
            // Lists the subnets defined in Active Directory for the pick list, as JSON with
            // iTotalRecords, iTotalDisplayRecords and aaData. Stored credentials of Credtype 1 are
            // tried in order, and the first one that lets GetSubnetsFromDomain read the subnets
            // supplies the list. Each aaData entry has the subnet's index as DT_RowId, a checkbox
            // cell and the HTML-encoded 'site: subnet' text. Errors are only logged.
            try
            {

                StringBuilder mySb;
                Dictionary<string, string> somedict;
                string JSONResut;

                HttpContext curContext = HttpContext.Current;
                curContext.Response.Clear();
                var sort = curContext.Request["sSortDir_0"];

                PasswordEncryption passwordEncryption = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                int? credentialHash = ((CredentialEncryption)curContext.Application["CredentialEncryption"]).credentialEncryptionHash;

                //with ldap
                somedict = new Dictionary<string, string>();
                string domain;
                DataTable creds = DB.ExecuteDataset("select Username, Password from tsyscredentials Where Credtype = 1");

                //get domain from string because of multiple name possibilities
                IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
                // Without a DNS domain, the host name is used as the LDAP server. Otherwise only
                // the first label of the domain is kept, so 'corp.local' gives 'corp'.
                if (ipProperties.DomainName == "")
                {
                    domain = Dns.GetHostName();
                }
                else
                {
                    domain = ipProperties.DomainName.Split('.')[0];
                }


                //use first credential that works
                foreach (DataRow dr in creds.Rows)
                {
                    try
                    {
                        // GetSubnetsFromDomain signals failure by returning null, which moves on
                        // to the next credential. An error while decoding a password is logged and
                        // leaves somedict as it was. With no credential rows, the initial empty
                        // dictionary is kept and the reply has an empty list.
                        somedict = GetSubnetsFromDomain(dr[0].ToString(), passwordEncryption.DecodePassword(dr[1].ToString(), credentialHash), domain);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogging.LogToFile(ex,"");
                    }
                    if (somedict != null)
                    {
                        break;
                    }
                }

                mySb = new StringBuilder();
                mySb.Clear();
                JSONResut = String.Empty;

                int iTotalRecords = 0;
                int iTotalDisplayRecords = 0;
                if (somedict != null)
                {
                    Dictionary<string, string> somedict2 = new Dictionary<string, string>();

                    // 'asc' sorts the subnets by their text ascending. Any other value, including
                    // none, sorts them descending.
                    if (sort == "asc")
                    {
                        foreach (KeyValuePair<string, string> item in somedict.OrderBy(pair => pair.Value))
                        {
                            somedict2.Add(item.Key, item.Value);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<string, string> item in somedict.OrderByDescending(pair => pair.Value))
                        {
                            somedict2.Add(item.Key, item.Value);
                        }
                        
                     }

                    // Both totals are the full count; no paging or filtering happens here.
                    iTotalRecords = iTotalDisplayRecords = somedict.Count;



                    mySb.Append('[');
                    foreach (string item in somedict2.Keys)
                    {
                        mySb.Append('{');
                        mySb.Append(string.Format("\"DT_RowId\":{0},", JSONHelper.ToJSON(item)));
                        mySb.Append(string.Format("\"0\":{0},", JSONHelper.ToJSON("<input type=\"checkbox\" class=\"chksoft \"/>")));                        
                        mySb.Append(string.Format("\"1\":{0}", JSONHelper.ToJSON(HttpUtility.HtmlEncode(somedict[item]))));
                        mySb.Append("},");
                    }
                    //remove last ','
                    string result = mySb.ToString().TrimEnd(',');
                    mySb.Clear();
                    mySb.Append(result); 
                    mySb.Append(']');
                }
                
                    // The closing bracket is cut off here and added back after aaData below,
                    // giving '[{...},{...}]'. For an empty subnet list the text goes from '[]' to
                    // '[' and back to '[]'. When no list was read, mySb is empty, nothing is cut,
                    // and aaData becomes an empty string.
                    JSONResut = mySb.ToString();


                    if(JSONResut.Length > 1)
                    JSONResut = JSONResut.Remove(JSONResut.Length - 1);

                    mySb.Clear();
                    mySb.Append('{');
                    mySb.Append("\"iTotalRecords\": ");
                    mySb.Append(iTotalRecords);
                    mySb.Append(',');
                    mySb.Append("\"iTotalDisplayRecords\": ");
                    mySb.Append(iTotalDisplayRecords);
                    mySb.Append(',');
                    mySb.Append("\"aaData\": ");
                if (somedict == null)
                {
                    mySb.Append("\"\"");
                }
                else
                {
                    mySb.Append(JSONResut);
                }
                if (somedict != null)
                {
                    mySb.Append(']');
                }
                    mySb.Append('}');
                    JSONResut = mySb.ToString();
                    curContext.Response.Clear();
                    curContext.Response.Write(JSONResut);
                    // Response.End stops the page after this JSON, so nothing else is rendered
                    // into the reply.
                    curContext.Response.End();
            }


            

            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "");
            }
        }

        internal static Dictionary<string, string> GetSubnetsFromDomain(string username, string password, string domain)
        {
            //Get the configuration container to find other domains
            Dictionary<string, string> somedict = new Dictionary<string, string>();
            try
            {               
                using (DirectoryEntry myLDAPConnection = new DirectoryEntry("LDAP://" + domain + "/RootDSE", username, password, AuthenticationTypes.Secure))
                {
                    using (DirectoryEntry entry = new DirectoryEntry("LDAP://cn=Subnets,cn=Sites," + myLDAPConnection.Properties["configurationNamingContext"].Value, username, password, AuthenticationTypes.Secure))
                    {
                        int index1 = 0;
                        foreach (DirectoryEntry Dentry in entry.Children)
                        {
                            string siteObject = "";

                            foreach (PropertyValueCollection pvc in Dentry.Properties)
                            {
                                if (pvc.PropertyName == "siteObject")
                                {
                                    siteObject = pvc.Value.ToString().Replace("CN=", "").Trim().Split(',')[0];
                                }
                            }

                            somedict.Add(index1.ToString(), siteObject + ": " + Dentry.Name.ToString().Replace("CN=", "").Trim());
                            index1++;
                        }
                    }
                }
            }
            catch
            {
                somedict = null;
            }

            return somedict;
        }


        //Import from asset group AD list
        private static void ImportIpLocationAD()
        {
            // Imports the subnets picked from the Active Directory list. 'tempSelectedOptions' is
            // a JSON object whose values are 'Site: a.b.c.d/n' strings, and each becomes a range
            // covering its whole subnet, named after the site. Ranges flagged by the overlap test
            // are skipped and listed in the reply message. The others are inserted without share
            // details and their assets assigned. Inserted rows stay even when other selections are
            // skipped.
            Page page = (Page)HttpContext.Current.Handler;

            HttpContext curContext = HttpContext.Current;


            bool overlap;
            string notImportedIPRanges = "";

            JsReturnObject retObject = new JsReturnObject();

            // Maps each name to the start and end of every stored range, extended with each range
            // imported in this request.
            Dictionary<string, List<string>> somedict = new Dictionary<string, List<string>>();

            //count the number of imported range locations
            int count = 0;


            int notImported = 0;

            try
            {
                // Malformed JSON makes deserialization throw, and the catch reports it. An empty
                // object is rejected with its own message.
                Dictionary<string, string> selectedLocations = JsonConvert.DeserializeObject<Dictionary<string, string>>(curContext.Request["tempSelectedOptions"]);

                if (selectedLocations.Count == 0)
                {
                    throw new CustomException("No IP locations selected!", "");
                }


                string IP;
                int loopcount;

                //get all current ip ranges
                DataTable alip = DB.ExecuteDataset("Select Realstart, Realend, IPLocation from tsysIPLocations WHERE LocationID <> -1");

                //put all current ip ranges in a dictonary for validating later.
                foreach (DataRow dr in alip.Rows)
                {
                    List<string> ipvalues = new List<string>();

                    ipvalues.Add(dr[0].ToString());
                    ipvalues.Add(dr[1].ToString());

                    loopcount = 0;

                    IP = dr[2].ToString();

                    //there can be IP locations with the same name, check if this is the case.
                    //ranges will look like 'naam(1)' and 'naam(2)'
                    while (somedict.ContainsKey(IP))
                    {
                        // Names used by several stored ranges are made unique as keys by appending
                        // the counter: a second 'Lab' becomes 'Lab0' and a third becomes 'Lab01'.
                        IP = IP + loopcount;
                        loopcount++;
                    }

                    somedict.Add(IP, ipvalues);
                }


                foreach (string key in selectedLocations.Keys)
                {
                    overlap = false;
                    string[] newRow = new string[7];

                    string[] ip = selectedLocations[key].Split(':');
                    IP = ip[0];
                    string[] range = selectedLocations[key].Replace((ip[0] + ":"), "").Trim().Split('/');
                    
                    IPAddress ipAddress = IPAddress.Parse(range[0]);
                    int subnetMask = int.Parse(range[1]);


                    byte[] ipBytes = ipAddress.GetAddressBytes();
                    // Packs the address into one 32-bit value, most significant byte first.
                    uint ip32 = ((uint)ipBytes[0] << 24)
                            + ((uint)ipBytes[1] << 16)
                            + ((uint)ipBytes[2] << 8)
                            + ipBytes[3];


                    uint usedBits = ip32 >> (32 - subnetMask) << (32 - subnetMask);

                    uint endip = usedBits + (uint.MaxValue >> subnetMask);



                    // Both values are unpacked into dotted text one byte at a time.
                    string start = ((usedBits & 0xff000000) >> 24) + "." +
                        ((usedBits & 0x00ff0000) >> 16) + "." +
                        ((usedBits & 0x0000ff00) >> 8) + "." +
                        (usedBits & 0x000000ff);

                    string end = ((endip & 0xff000000) >> 24) + "." +
                        ((endip & 0x00ff0000) >> 16) + "." +
                        ((endip & 0x0000ff00) >> 8) + "." +
                        (endip & 0x000000ff);

                    IPAddress startIpObj = IPAddress.Parse(Regex.Replace(start, @"0*([0-9]+)", "${1}"));
                    IPAddress endIpObj = IPAddress.Parse(Regex.Replace(end, @"0*([0-9]+)", "${1}"));

                    // These numeric keys are stored directly as StartIP and EndIP, while the
                    // dotted strings go to Realstart and Realend.
                    long newStart = Convert.ToInt64(IPtoIPnumeric(startIpObj.ToString()));
                    long newEnd = Convert.ToInt64(IPtoIPnumeric(endIpObj.ToString()));


                    newRow[0] = IP;
                    newRow[1] = start;
                    newRow[2] = end;
                    newRow[3] = String.Empty;
                    newRow[4] = String.Empty;
                    newRow[5] = String.Empty;
                    newRow[6] = String.Empty;


                    loopcount = 0;
                    //check for existing ip locations
                    foreach (string somedictKey in somedict.Keys)
                    {
                        long somedictStart = Convert.ToInt64(IPtoIPnumeric(somedict[somedictKey][0]));
                        long somedictEnd   = Convert.ToInt64(IPtoIPnumeric(somedict[somedictKey][1]));


                        //check if ip range to import contains an existing range partially  
                        if (newStart >= somedictStart || newEnd >= somedictStart)
                        {
                            if (newStart <= somedictEnd || newEnd <= somedictEnd)
                            {
                                //ip overlpas with existing ip range
                                overlap = true;
                            }
                        }

                        //there can be IP locations with the same name, check if this is the case.
                        //ranges will look like 'naam(1)' and 'naam(2)'
                        string[] somedictCompareLocationname = somedictKey.Split('(');

                        // Uses the same duplicate-name count as the file import, but over the
                        // dictionary keys. A key containing '(' is compared by its part before the
                        // first '(', so 'Lab' and 'Lab(2)' both match 'Lab'.
                        if (somedictCompareLocationname.Length > 1)
                        {
                            if (somedictCompareLocationname[0] == IP)
                            {
                                loopcount++;
                            }
                        }
                        else if (somedictKey == IP)
                        {
                            loopcount++;
                        }


                    }

                    //there can be IP locations with the same name, check if this is the case.
                    if (loopcount > 0)
                    {
                        // With n matching names, the new range is named name(n+1).
                        loopcount++;

                        IP = IP + "("+ loopcount + ")";

                        newRow[0] = IP;
                    }

                    if (!overlap)
                    {

                        int locationID;

                        // The row is inserted without share columns, and the new LocationID is
                        // read back to assign assets.
                        DB.ExecuteInsert("INSERT INTO tsysIPLocations(StartIP,EndIP,IPLocation,Realstart,Realend) VALUES(@p1,@p2,@p3,@p4,@p5)", out locationID,
                                    DB.NewDBParameter("@p1", newStart),
                                    DB.NewDBParameter("@p2", newEnd),
                                    DB.NewDBParameter("@p3", IP),
                                    DB.NewDBParameter("@p4", start),
                                    DB.NewDBParameter("@p5", end)
                            );


                        //update datatable
                        retObject.AddedRows.Add(newRow);

                        //update all assets scanned already
                        DB.ExecuteNonQuery(@"UPDATE tblAssets SET tblAssets.LocationID = @locationid
                                            WHERE @IPStart <= tblAssets.IPNumeric AND @IPEnd >= tblAssets.IPNumeric",
                                        DB.NewDBParameter("@IPStart", newStart),
                                        DB.NewDBParameter("@IPEnd", newEnd),
                                        DB.NewDBParameter("@locationid", locationID)
                                        );

                        //add imported range to the checking list
                        List<string> ipvalues = new List<string>();
                        ipvalues.Add(start);
                        ipvalues.Add(end);
                        // Adding the new range here makes later selections in the same request
                        // check against it for overlap and naming.
                        somedict.Add(IP, ipvalues);

                        count++;
                    }
                    else
                    {
                        // Skipped ranges are listed as 'name: reason<br>' and end up in Emsg of a
                        // reply without error.
                        notImportedIPRanges = notImportedIPRanges + IP + ": ";

                        if (overlap)
                        {
                            notImportedIPRanges += "There was an overlap with one of the existing IP ranges. <br>";
                        }
                        notImported++;
                    }
                }

                if (count == 0 && retObject.AddedRows.Count != 0)
                {
                    notImportedIPRanges = "These are the locations that could not be imported: <br><br>" + notImportedIPRanges;
                }

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(ex, "");
                retObject.Error = true;
                retObject.Emsg = ex.Message;

                // On failure the reply is written here. The block below writes one only when there
                // was no error, so each request gets exactly one reply.
                page.Response.Write(retObject.GetJson());
            }
            if (!retObject.Error)
            {
                if (retObject.Emsg != null || retObject.Emsg != "")
                {
                    // The message becomes the list of skipped ranges, which is empty when every
                    // selection was imported.
                    retObject.Emsg = notImportedIPRanges;
                }

                page.Response.Write(retObject.GetJson());
            }
        }

        //Range between a start and an end IP
        internal static IEnumerable<string> getIpRange(IPAddress startIP, IPAddress endIP)
        {
            byte[] startIpBytes = startIP.GetAddressBytes();
            byte[] endIpBytes = endIP.GetAddressBytes();

            int s = (startIpBytes[0] << 24) + (startIpBytes[1] << 16) +
                       (startIpBytes[2] << 8) + (startIpBytes[3]);
            uint e = ((uint)endIpBytes[0] << 24) + ((uint)endIpBytes[1] << 16) +
                       ((uint)endIpBytes[2] << 8) + (endIpBytes[3]);

            return new IpEnumerable((uint)s, e);
        }
        
    }
}
