using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using GARTATRO;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.Extensions;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
	/// <summary>
	/// Every member is static and reads the current request, so nothing is kept between calls and
	/// each handler depends only on HttpContext.Current at the moment it runs.
	/// </summary>
	public static class LicenseActions
	{

        /// <summary>
        /// currentsymbol always receives the current culture's currency symbol, HTML-decoded.
        /// licensetypes and dtresults are filled only by the read handlers and otherwise keep
        /// whatever the caller passed in. The action parameter is required, since every switch
        /// calls ToLower on it.
        /// </summary>
        public static void Load(ref string currentsymbol, ref DataTable licensetypes, ref DataTable dtresults)
        {
            // The page is needed only to learn whether this request is a postback; the cast
            // assumes the request is being served by a Page.
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            currentsymbol = context.Server.HtmlDecode(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol);
            
            // A missing id is null, which is not equal to the empty string, so this branch is also
            // entered then; each read handler repeats the empty check before parsing.
            if (context.Request["id"] != "")
            {
                switch (context.Request["action"].ToLower())
                {
                    // The plain names read the software license tables, the getos names the OS
                    // license tables and the getsql names the SQL license tables, all keyed by the
                    // same id value.
                    case "getinfo":
                        showdetails(ref dtresults, ref licensetypes);
                        break;
                    case "getsoftware":
                        getsoftware(ref dtresults);
                        break;
                    case "getdocs":
                        getdocs(ref dtresults);
                        break;
                    case "getorders":
                        getorders(ref dtresults);
                        break;
                    case "getosinfo":
                        getosinfo(ref dtresults);
                        break;
                    case "getossoftware":
                        getossoftware(ref dtresults);
                        break;
                    case "getosorders":
                        getosorders(ref dtresults);
                        break;
                    case "getosdocs":
                        getosdocs(ref dtresults);
                        break;
                    case "getsqlinfo":
                        getSqlInfo(ref dtresults, ref licensetypes);
                        break;
                    case "getsqldocs":
                        getsqldocs(ref dtresults);
                        break;
                    case "getsqlorders":
                        getsqlorders(ref dtresults);
                        break;
                }

            }

            // On a GET these actions are inline edit, delete, list and download calls from the
            // client, and each handler writes its own response body.
            if (!page.IsPostBack)
            {

                switch (context.Request["action"].ToLower())
                {
                    case "getsoftwarelist": getsoftwarelist();
                        break;
                    case "editlicenses": editlicenses();
                        break;
                    case "dellicense": DelLicense();
                        break;
                    case "editsoftware": editsoftware();
                        break;
                    case "delsoftware": delsoftware();
                        break;
                    case "docstable": docstable();
                        break;
                    case "getdocfile": getdocfile();
                        break;
                    case "deldoc": deldoc();
                        break;
                    case "orderstable": EditOrder();
                        break;
                    case "delorder": delorder();
                        break;
                    case "deloslicense": DelosLicense();
                        break;
                    case "tbloslicenses": edittbloslicenses();
                        break;
                    case "ossoftware": ossoftware();
                        break;
                    case "delossoftware": delossoftware();
                        break;
                    case "osorderstable": EditOsOrder();
                        break;
                    case "delosorder": delosorder();
                        break;
                    case "docstableos": docstableos();
                        break;
                    case "delosdoc": delosdoc();
                        break;
                    case "getosdocfile": getosdocfile();
                        break;
                    case "getsqllicenseslist": getSQLLicenseslist();
                        break;
                    case "delsqllicense": DelSqlLicense();
                        break;
                    case "delsqldoc": delsqldoc();
                        break;
                    case "getsqldocfile": getsqldocfile();
                        break;
                    case "delsqlorder": delsqlorder();
                        break;
                    case "tblsqllicenses": edittblsqllicenses();
                        break;
                    // Both action names reach the same handler, which picks the plain or the
                    // server order table from the serverorder parameter.
                    case "sqlserverorderstable":
                    case "sqlorderstable": EditSqlOrder();
                        break;
                    case "docstablesql": docstablesql();
                        break;
                    // GetSqlServers is the one handler in this step that also fills dtresults for
                    // the page.
                    case "getsqlservers": GetSqlServers(ref dtresults);
                        break;
                    case "editsservers": EditServers();
                        break;
                    case "delsqlserver": DelSqlServer();
                        break;
                    case "addnewos": AddNewOS();
                        break;
                    case "addnewsoftlicense": AddNewSoftware();
                        break;
                }


            }
            else
            {

                // Postback step for form submits. getinfo, getosinfo and getsqlinfo also match in
                // the read step, so on a postback the details are read first and the save runs
                // after; the tables handed back therefore hold the values from before the save.
                switch (context.Request["action"].ToLower())
                {
                    case "getinfo": saveinfo();
                        break;
                    case "addorder": addorder();
                        break;
                    case "addsoftware": addsoftware();
                        break;
                    case "adddoc": AddDoc();
                        break;
                    case "addos": addos();
                        break;
                    case "getosinfo": saveosinfo();
                        break;
                    case "addsqllicense": AddSQLLicense();
                        break;
                    case "getsqlinfo": savesqlinfo();
                        break;
                    case "addsqlserver": AddSqlServer();
                        break;
                }


            }


        }

		/// <summary>
        /// Gets the OS orders.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getosorders(ref DataTable dtresults)
		{
            // Returns early on an empty id and leaves dtresults as passed in; a non-numeric id
            // makes Int32.Parse throw, and nothing in this method catches it.
            HttpContext context = HttpContext.Current;
			if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);

            // Selects every order of one OS license through OSLicenseidID; addorder inserts these
            // rows when to is os, and EditOsOrder and delosorder change them by
            // OSLicensesuborderid.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblOSSublicensesOrders WHERE OSLicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));
		}

		/// <summary>
        /// Getsoftwares the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getossoftware(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
			if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);

            // Sub-license rows list the OSes assigned to the OS license; addos creates them,
            // ossoftware edits their OS column and delossoftware removes them.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblOssubLicenses WHERE OSLicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));
		}

		/// <summary>
        /// Gets the info.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getosinfo(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
			if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);


            // At most one row is expected, since OSLicenseidID is the key that saveosinfo updates
            // by and DelosLicense deletes by.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblOsLicenses WHERE OSLicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));
		}

		/// <summary>
        /// Getorderses the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getorders(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
			if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);


            // Orders belong to a software license through LicenseidID; addorder inserts them when
            // to is neither os nor sql, and EditOrder and delorder change them by
            // LicensesuborderID.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblSublicensesOrders WHERE LicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));

		}

		/// <summary>
        /// Getdocses the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getdocs(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
            if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);


            // Each document row holds Docname and Doclink; the file on disk is named Doclink, an
            // underscore and Docname, which getdocfile and deldoc rebuild from the row.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblSublicenseDocs WHERE LicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));

		}

		/// <summary>
        /// Getosdocses the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getosdocs(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
            if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);


            // Same as getdocs but for OS licenses, whose document rows AddDoc writes when the to
            // parameter is os.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblOSSublicenseDocs WHERE OSLicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));

		}

		/// <summary>
        /// Getsoftwares the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getsoftware(ref DataTable dtresults)
		{
            HttpContext context = HttpContext.Current;
            if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);

            // Each row pairs a softwareName with a softwareVersion; addsoftware inserts these, and
            // editsoftware and delsoftware change them by LicensesubID.
            dtresults = DB.ExecuteDataset("SELECT * FROM tblSublicenses WHERE LicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));
		}

		/// <summary>
        /// Showdetailses the specified dtresults.
		/// </summary>
        /// <param name="dtresults">The dtresults.</param>
        /// <param name="licensetypes">The licensetypes.</param>
        private static void showdetails(ref DataTable dtresults, ref DataTable licensetypes)
		{
            HttpContext context = HttpContext.Current;
            if (context.Request["id"] == "")
				return;

            int licenseid = Int32.Parse(context.Request["id"]);



            // The left outer join keeps the license row even when its LicenseType has no match in
            // tsyslicensetype; the joined type columns are then null.
            dtresults = DB.ExecuteDataset("SELECT * FROM  tblLicenses " +
             "LEFT OUTER JOIN tsyslicensetype " +
             "ON tsyslicensetype.LicenseType = tblLicenses.LicenseType WHERE LicenseidID=@p1", DB.NewDBParameter("@p1", licenseid));
            // The full type list is loaded regardless of the license, ordered by LicenseType, so
            // the caller can offer every type next to the one currently set.
            licensetypes = DB.ExecuteDataset("SELECT * FROM tsyslicensetype ORDER BY LicenseType");
		}

        #region Os license methods(remake)


        /// <summary>
        /// Delosdocs this instance.
        /// </summary>
        private static void delosdoc()
        {

            // The client sends the Doclink GUID under the name LicensesubdocID; the row is looked
            // up first so the stored file name can be rebuilt before the row is gone.
            string id = HttpContext.Current.Request["LicensesubdocID"];

            DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblOSSublicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", id));
            // An unknown GUID ends the call with no response body and nothing deleted.
            if (dtDownload.Rows.Count == 0)
                return;


            string oldlink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

            // The database row is deleted first and the file second, so the file name has to be
            // taken from the row before this statement.
            DB.ExecuteNonQuery("DELETE FROM tblOSSublicenseDocs WHERE Doclink=@Doclink", DB.NewDBParameter("@Doclink", id));

            // FolderMethods.GetPath(LSFolder.LicenseDocs) has to name the same folder that AddDoc
            // saves into under ~/DOCS/Licenses; File.Delete does not throw for a missing file, so
            // a mismatch would leave the file in place without any error.
            File.Delete(FolderMethods.GetPath(LSFolder.LicenseDocs) + oldlink);

        }

        /// <summary>
        /// docstableoses this instance.
        /// </summary>
        private static void docstableos()
        {
			// Inline edit of a document comment: on success the new comment is echoed in
			// AddedRows, on failure originalvalue is echoed so the cell can go back to its old
			// text.
			JsReturnObject r = new JsReturnObject ();
            HttpContext context = HttpContext.Current;
			string str="";
			try
			{
                string id = context.Request["LicensesubdocID"];
                str = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE tblOSSublicenseDocs SET Comments=@Comments WHERE Doclink=@Doclink", DB.NewDBParameter("@Comments", str), DB.NewDBParameter("@Doclink", id));

				// The echoed text is the raw request value, exactly what was written to the
				// Comments column.
				r.AddedRows.Add(new string[]{str});
			}
			catch(Exception  ex)
			{
                // Only exceptions whose exact type is CustomException skip the log; GetType is
                // compared rather than using is, so subclasses of CustomException are still
                // logged.
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex); }

				r.Error = true;
				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
			}
			context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Delosorders this instance.
        /// </summary>
        private static void delosorder()
        {
            // Deletes without writing any response; a missing or non-numeric OSLicensesuborderid
            // makes Int32.Parse throw out of the handler.
            int orderid = Int32.Parse(HttpContext.Current.Request["OSLicensesuborderid"]);

            DB.ExecuteNonQuery("DELETE tblOSSublicensesOrders WHERE OsLicensesuborderid=@OsLicensesuborderid", DB.NewDBParameter("@OsLicensesuborderid", orderid));
        }

        /// <summary>
        /// Edits the os order.
        /// </summary>
        private static void EditOsOrder()
        {
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			string dt;
			try
			{
                // Each field takes its own named parameter when sent and otherwise falls back to
                // value, the single field an inline edit sends. The UPDATE writes all six columns,
                // so every field not sent by name takes value too, which then has to parse both as
                // a price and as a whole number.
                int orderid = Int32.Parse(context.Request["OSLicensesuborderid"]);
                string comments = context.Request["Comments"] ?? context.Request["value"];
                string licensekey = context.Request["Licensekey"] ?? context.Request["value"];
                string ordernumber = context.Request["Ordernumber"] ?? context.Request["value"];
                string pricePerLicenseString = context.Request["Priceperlicense"] ?? context.Request["value"];
                // ConvertPositivePrice turns the price text into a decimal; any exception it
                // throws for unusable input ends in the general catch below with its message shown
                // to the client.
                decimal priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);
                int nrlicenses = Int32.Parse(context.Request["Nrlicenses"] ?? context.Request["value"]);
                dt = context.Request["Orderdate"] ?? context.Request["value"];
                // A blank date, or one for which General.GetSaveDate returns DBNull, is rejected
                // before any write with a CustomException, which the general catch reports without
                // logging.
                if (string.IsNullOrWhiteSpace(dt) || General.GetSaveDate(dt) == DBNull.Value)
                    throw new CustomException("Invalid order date.");

                DB.ExecuteNonQuery("UPDATE tblOSSublicensesOrders SET Comments=@Comments,Licensekey=@Licensekey,Ordernumber=@Ordernumber,Priceperlicense=@Priceperlicense,Nrlicenses=@Nrlicenses,Orderdate=@Orderdate WHERE OSLicensesuborderid=@OSLicensesuborderid", 
                    DB.NewDBParameter("@OSLicensesuborderid", orderid),
                    DB.NewDBParameter("@Comments", comments),
                    DB.NewDBParameter("@Licensekey", licensekey),
                    DB.NewDBParameter("@Ordernumber", ordernumber),
                    DB.NewDBParameter("@Priceperlicense", priceperlicense),
                    DB.NewDBParameter("@Nrlicenses", nrlicenses),
                    DB.NewDBParameter("@Orderdate", General.GetSaveDate(dt))
                );

				// The echo is the request's value text, not the parsed number or converted date.
				r.AddedRows.Add(new string[]{context.Request["value"]});
			}
			catch (System.Data.SqlServerCe.SqlCeException sqlce)
			{
				// On SQL Server Compact the code treats native error 25005 as a bad order date and
				// echoes the old value; any other Compact error sets Error with no message and no
				// echoed row.
				if (sqlce.NativeError == 25005)
				{
					r.Emsg = "Invalid order date.";
					r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
				}
				r.Error = true;
			}
			catch(Exception  ex)
			{
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex); }

				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				r.Error=true;
			}
			context.Response.Write(r.GetJson());
            
        }

        /// <summary>
        /// Deletes the OS software.
        /// </summary>
        private static void delossoftware()
        {
            // The variable named orderid holds OSLicensesubid, the key of a sub-license row, not
            // of an order. No response body is written.
            int orderid = Int32.Parse(HttpContext.Current.Request["OSLicensesubid"]);

            DB.ExecuteNonQuery("DELETE tblOssubLicenses WHERE OSLicensesubid=@OSLicensesubid", DB.NewDBParameter("@OSLicensesubid", orderid));
        }

        /// <summary>
        /// Ossoftwares this instance.
        /// </summary>
        private static void ossoftware()
        {
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			try
			{ 
                // value is the new OS text, saved unchanged, and OSLicensesubid selects the
                // sub-license row to update.
                string os = context.Request["value"];
                int orderid = Int32.Parse(context.Request["OSLicensesubid"]);


                DB.ExecuteNonQuery("UPDATE tblOssubLicenses SET OS=@os WHERE OSLicensesubid=@OSLicensesubid", DB.NewDBParameter("@OSLicensesubid", orderid),
                DB.NewDBParameter("@os", os));
                // Echoing the saved text lets the inline editor show what was stored; on failure
                // originalvalue is echoed instead.
                r.AddedRows.Add(new string[]{os});
				}
			catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true;
				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Saveoslicenseses this instance.
        /// </summary>
        private static void saveosinfo()
        {
            HttpContext context = HttpContext.Current;

			JsReturnObject r = new JsReturnObject ();
			try
			{
                // Form postback: id is the OS license key and every other field arrives under its
                // own name, so a field absent from the form is passed to the update as null.
                int licenseid = Int32.Parse(context.Request["id"]);
                string comments = context.Request["Comments"];
                string licensecontact = context.Request["LicenseContact"];
                string licenseowner = context.Request["LicenseOwner"];
                string pricePerLicenseString = context.Request["Priceperlicense"];
                // Apart from parsing id, this conversion is the only step here that can reject
                // input before the update runs.
                decimal priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);
                

                // Only these four columns change; OS, which serves as the license name, is edited
                // separately by edittbloslicenses.
                DB.ExecuteNonQuery("UPDATE tblOsLicenses SET Comments=@Comments,LicenseContact=@LicenseContact,LicenseOwner=@LicenseOwner, Priceperlicense=@Priceperlicense WHERE OSLicenseidID=@OSLicenseidID", 
					DB.NewDBParameter("@OSLicenseidID",licenseid), 
					DB.NewDBParameter("@Comments",comments),
					DB.NewDBParameter("@LicenseContact",licensecontact),
					DB.NewDBParameter("@LicenseOwner",licenseowner),
                    DB.NewDBParameter("@Priceperlicense", priceperlicense));
            }
             
			catch(Exception  ex)
			{
				
				// Errors here are neither logged nor paired with an AddedRows entry; the client
				// gets only Error and Emsg.
				r.Error=true;
				r.Emsg=ex.Message;
				}
			// Serialised with JSONHelper.ToJSON instead of r.GetJson, as saveinfo and savesqlinfo
			// also do.
			context.Response.Write(JSONHelper.ToJSON(r));
		}

        /// <summary>
        /// Edittbloslicenseses this instance.
        /// </summary>
        private static void edittbloslicenses()
        {
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			try
			{
                // Renames an OS license: value is the new OS name, and the LicenseidID parameter
                // is matched against the OSLicenseidID column.
                string os = context.Request["value"];
                int orderid = Int32.Parse(context.Request["LicenseidID"]);


                DB.ExecuteNonQuery("UPDATE tblOslicenses SET OS=@OS WHERE OSLicenseidID=@OSLicenseidID", DB.NewDBParameter("@OSLicenseidID", orderid),
                DB.NewDBParameter("@OS", os));
                r.AddedRows.Add(new string[]{os});
				}
			catch (System.Data.SqlClient.SqlException sqle)
			{
				r.Error = true;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				// SqlClient errors 2601 and 2627 are SQL Server's duplicate key errors; the code
				// shows a fixed message for them, and for any other SQL error the error code
				// followed by its text.
				if(sqle.Errors[0].Number == 2601 || sqle.Errors[0].Number == 2627){r.Emsg="This License name already exists! \n Please enter a unique License name.";}
				else { r.Emsg = sqle.ErrorCode + ": " + sqle.Message; }
			}
			catch (System.Data.SqlServerCe.SqlCeException sqlce)
			{
				r.Error = true;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				// On SQL Server Compact the same duplicate case is recognised by native error
				// 25016 on the first error in the collection.
				if(sqlce.Errors[0].NativeError==25016){r.Emsg="This License name already exists! \n Please enter a unique License name.";}
				else { r.Emsg = sqlce.ErrorCode + ": " + sqlce.Message; }
			}
			catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true; r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Deloslicenses this instance.
        /// </summary>
        private static void DelosLicense()
        {
            // Deletes the OS license row by its key; no response is written, so the client only
            // sees an empty successful reply.
            int licenseid = Int32.Parse(HttpContext.Current.Request["LicenseidID"]);

            DB.ExecuteNonQuery("DELETE tblOslicenses WHERE OSLicenseidID=@OSLicenseidID", DB.NewDBParameter("@OSLicenseidID", licenseid));
        }

        /// <summary>
        /// Addoses this instance.
        /// </summary>
        private static void addos()
        {
            // Adds the OSes listed in selected. With id -1 each OS becomes a new OS license with
            // price 500 plus a first sub-license of the same name; otherwise each becomes a
            // sub-license of license id. Each item has its own try, so one failing OS does not
            // stop the rest.
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();
            string str = "";
            // erorr keeps the current item's trimmed, still HTML-encoded text so the outer catches
            // can name the item being processed when they run.
            string erorr ="";
            try
            {
                int licenseid = Int32.Parse(context.Request["id"]);

                JavaScriptSerializer jss = new JavaScriptSerializer();
                // Deserialising to string[] needs a JSON array of strings; any other shape throws
                // and ends in the general catch.
                Array arr = (Array)jss.Deserialize(context.Request["selected"], typeof(string[]));
                string str2 = "";
                int success = 0;


                foreach (string s in arr)
                {
                    // Only trailing whitespace is removed, then HTML entities are decoded, so an
                    // item sent as A &amp; B followed by a space is stored as A & B.
                    str = s.TrimEnd();
                    
                    erorr = str;

                    str = HttpUtility.HtmlDecode(str);
                    if (licenseid == -1)
                    {
                        try
                        {
                            int newid;

                            // The new license row gets the fixed price 500; newid, its new
                            // OSLicenseidID, then links the first sub-license and is returned
                            // together with the name.
                            DB.ExecuteInsert("INSERT INTO tblOsLicenses(OS, Priceperlicense) VALUES(@p1,500)", out newid, DB.NewDBParameter("@p1", str));
                            DB.ExecuteNonQuery("INSERT INTO tblOssubLicenses(OSLicenseidID,OS) VALUES(@OSLicenseidID,@os)", DB.NewDBParameter("@OSLicenseidID", newid),
                            DB.NewDBParameter("@os", str));

                            r.AddedRows.Add(new string[] { str, newid.ToString() });
                            success += 1;
                        }
                        catch (System.Data.SqlClient.SqlException sqlException)
                        {
                            // A duplicate error replaces str2 with one fixed message, while other
                            // SQL errors are appended to it; the messages quote the raw item s and
                            // put no space before failed.
                            if (sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
                                str2 = s + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                            else
                                str2 = str2 + s + "failed to be added: " + sqlException.Message;
                        }
                        catch (System.Data.SqlServerCe.SqlCeException sce)
                        {
                            if(sce.Errors[0].NativeError == 25016)
                                str2 = s + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                            else
                                r.Emsg = r.Emsg + s + "failed to be added: " + sce.Message;
                        }

                    }
                    else
                    {
                        try
                        {
                            int newid;

                            // Here newid is the new sub-license key, sent back with the name so
                            // the client can address that row in later edits and deletes.
                            DB.ExecuteInsert("INSERT INTO tblOssubLicenses(OSLicenseidID,OS) VALUES(@id,@os)", out newid, DB.NewDBParameter("@id", licenseid),
                            DB.NewDBParameter("@os", str));
                            r.AddedRows.Add(new string[] { str, newid.ToString() });

                            success += 1;
                        }
                        catch (System.Data.SqlClient.SqlException sqlException)
                        {
                            if (sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
                                str2 = s + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                            else
                                str2 = str2 + s + "failed to be added: " + sqlException.Message;
                        }
                        catch (System.Data.SqlServerCe.SqlCeException sce)
                        {
                            if(sce.Errors[0].NativeError == 25016)
                                str2 = s + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                            else
                                r.Emsg = r.Emsg + s + "failed to be added: " + sce.Message;
                        }

                    }
                    
                }

                // Error is set only when no item succeeded; with partial success the client gets
                // Error false and the failure text in Emsg. For example, selected A and B where B
                // is already on a license adds A, leaves success at 1 and returns the duplicate
                // message for B.
                if (success == 0)
                    r.Error = true;

                // Emsg ends up as the collected per-item failure text, empty when every item was
                // added.
                r.Emsg = str2;
            }
            catch (System.Data.SqlClient.SqlException sqlException)
            {
                    // These catches only see exceptions from outside the per-item blocks, such as
                    // a bad id or malformed JSON; erorr then names the item last started, or is
                    // empty if none was.
                    if (sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
                        r.Emsg = erorr + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                    else
                        r.Emsg = r.Emsg + erorr + "failed to be added: " + sqlException.Message;
            }
            catch (System.Data.SqlServerCe.SqlCeException sce)
            {
                if (sce.Errors[0].NativeError == 25016)
                    r.Emsg = erorr + "failed to be added: Cannot add OS to license, as the same OS was already added to a license. Each OS can only be added to a single license.";
                else
                    r.Emsg = r.Emsg + erorr + "failed to be added: " + sce.Message;
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Error = true;
                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            context.Response.Write(r.GetJson());


        }

        /// <summary>
        /// Docstables this instance.
        /// </summary>
        private static void docstable()
        {
            // Same inline comment edit as docstableos, against tblSublicenseDocs; LicensesubdocID
            // carries the Doclink GUID.
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			string str="";
			try
			{
                string id = context.Request["LicensesubdocID"];
                str = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE tblSublicenseDocs SET Comments=@Comments WHERE Doclink=@Doclink", DB.NewDBParameter("@Doclink", id),
                DB.NewDBParameter("@Comments", str));

				r.AddedRows.Add(new string[]{str});
			}
			catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true;
				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Getdocfiles this instance.
        /// </summary>
        private static void getdocfile()
        {
            HttpContext context = HttpContext.Current;
			try
			{
                // id is the Doclink GUID taken from the download link that AddDoc builds for this
                // document.
                string filename = context.Request["id"];

                DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblSublicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", filename));

                // Rows[0] throws when the GUID matches no row; the catch then answers with status
                // 500 and a short text.
                string oldlink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

                // For browser types containing IE, which covers InternetExplorer as well, the name
                // is percent-encoded with Uri.EscapeDataString; other browsers get the stored name
                // as is inside the quotes.
                if (context.Request.Browser.Type.ToUpper().Contains("INTERNETEXPLORER") || context.Request.Browser.Type.ToUpper().Contains("IE"))
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Uri.EscapeDataString(dtDownload.Rows[0]["Docname"].ToString()) + "\"");
                else
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + dtDownload.Rows[0]["Docname"] + "\"");

                // The generic binary type together with the attachment disposition makes the
                // browser save the file rather than show it.
                context.Response.ContentType = "application/octet-stream";
                // TransmitFile writes the file from disk to the response without buffering it in
                // memory; the path is the docs folder plus the GUID-prefixed name.
                context.Response.TransmitFile(GARTATRO.Enums.FolderMethods.GetPath(GARTATRO.Enums.LSFolder.LicenseDocs) + oldlink);

			}
			catch
			{
				context.Response.StatusCode = 500;
				context.Response.Write("Error while getting file");
			}
        }

        /// <summary>
        /// Getosdocfiles this instance.
        /// </summary>
        private static void getosdocfile()
        {
            HttpContext context = HttpContext.Current;
			try
			{
                string filename = context.Request["id"];

                // OS documents come from tblOSSublicenseDocs but share the LicenseDocs folder with
                // the other document kinds; the GUID prefix keeps the file names apart.
                DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblOSSublicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", filename));

                string oldlink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

                if (context.Request.Browser.Type.ToUpper().Contains("INTERNETEXPLORER") || context.Request.Browser.Type.ToUpper().Contains("IE"))
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Uri.EscapeDataString(dtDownload.Rows[0]["Docname"].ToString()) + "\"");
                else
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + dtDownload.Rows[0]["Docname"] + "\"");

                context.Response.ContentType = "application/octet-stream";
                context.Response.TransmitFile(GARTATRO.Enums.FolderMethods.GetPath(GARTATRO.Enums.LSFolder.LicenseDocs) + oldlink);

			}
			catch
			{
				context.Response.StatusCode = 500;
				context.Response.Write("Error while getting file");
			}
        }

        /// <summary>
        /// Deldocs this instance.
        /// </summary>
        private static void deldoc()
        {

            // Mirrors delosdoc for software license documents: look up the row, delete it, then
            // delete the rebuilt file.
            string id = HttpContext.Current.Request["LicensesubdocID"];

            DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblSublicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", id));
            if (dtDownload.Rows.Count == 0)
                return;

            string oldLink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

            DB.ExecuteNonQuery("DELETE FROM tblSublicenseDocs WHERE Doclink=@Doclink", DB.NewDBParameter("@Doclink", id));

            File.Delete(Enums.FolderMethods.GetPath(Enums.LSFolder.LicenseDocs) + oldLink);

        }


        /// <summary>
        /// Adddocs this instance.
        /// </summary>
        private static void AddDoc()
        {
            // Reads the page's fileupload, doccomment and docname controls, so it works only on a
            // page that declares controls with those IDs.
            System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
            string filename;
            HttpContext context;
            JsReturnObject r;
            

            context = HttpContext.Current;
            r = new JsReturnObject();
            string str = "";

            FileUpload fileupload = (FileUpload)page.FindControl("fileupload");

            // An absent or zero-length file is reported as an error without touching the disk or
            // the database.
            if (fileupload.PostedFile == null || fileupload.PostedFile.ContentLength <= 0)
            {
                r.Error = true;
                r.Emsg = "No file was sent.";
            }
            else
            {
                try
                {
                    // Path.GetFileName drops any folder part that a browser sends along with the
                    // file name.
                    filename = Path.GetFileName(fileupload.PostedFile.FileName);

                    Guid g = Guid.NewGuid();
                    string guid = g.ToString();

                    // id is the owning license key; which table it refers to depends on the to
                    // parameter checked further down.
                    int id = Int32.Parse(context.Request["id"]);

                    string comm = ((TextBox)page.FindControl("doccomment")).Text;

                    string[] allowedExtensions = General.AllowedExtensions;
                    // The extension is lower-cased before the check, so entries in
                    // General.AllowedExtensions must be lower-case and include the leading dot to
                    // match.
                    string extension = Path.GetExtension(fileupload.FileName).ToLower();
                    TextBox doctxt = (TextBox)page.FindControl("docname");
                    // A non-empty docname replaces the stored name but keeps the uploaded
                    // extension: uploading report.PDF with docname Summary stores Summary.pdf.
                    if (doctxt.Text != "")
                        filename = Path.GetFileName(doctxt.Text) + extension;
                    bool allowed = false;
                    foreach (string item in allowedExtensions)
                        if (item == extension)
                            allowed = true;
                    // Both folder levels are created when missing before the file is saved.
                    string path = context.Server.MapPath("~") + "\\DOCS\\";
                    if(!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    path = path + "Licenses\\";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    // The saved name is the new GUID, an underscore and the display name, the same
                    // pattern the download and delete handlers rebuild from Doclink and Docname.
                    string spath = context.Server.MapPath("~/") + "DOCS\\" + General.PathCombine("Licenses", guid + "_" + filename);
                    // The check runs after the folders exist but before SaveAs, so a file with a
                    // rejected extension is never written.
                    if (!allowed)
                    {
                        str = str + "file extension ('" + extension + "') is not allowed.";
                        throw new CustomException(str);
                    }


                    // The file is saved before the database row is inserted.
                    fileupload.PostedFile.SaveAs(spath);

                    int newid;

                    // Any to value other than os or sql, a missing one included, stores a software
                    // license document.
                    if (context.Request["to"] != "os" && context.Request["to"] != "sql")
                    {
                        DB.ExecuteInsert("INSERT INTO tblSublicenseDocs(LicenseidID,Docname,Doclink,Comments) VALUES(@p1,@p2,@p3,@p4)", out newid, DB.NewDBParameter("@p1", id),
                        DB.NewDBParameter("@p2", filename),
                        DB.NewDBParameter("@p3", guid),
                        DB.NewDBParameter("@p4", comm));

                        // The first column is an HTML-encoded link to the download action for this
                        // document kind, followed by the GUID the client uses for later comment
                        // edits and deletes, and the comment.
                        string[] newrow = new string[] { HttpUtility.HtmlEncode("<a href='LicenseActions.aspx?action=getdocfile&id=" + guid + "'>" + filename + "</a>"), guid, comm };
                        r.AddedRows.Add(newrow);
                    }
                    else if (context.Request["to"] != "sql")
                    {
                        DB.ExecuteInsert("INSERT INTO tblOSSublicenseDocs(OSLicenseidID,Docname,Doclink,Comments) VALUES(@p1,@p2,@p3,@p4)", out newid, DB.NewDBParameter("@p1", id),
                        DB.NewDBParameter("@p2", filename),
                        DB.NewDBParameter("@p3", guid),
                        DB.NewDBParameter("@p4", comm));

                        // The link points to getosdocfile so the later download reads the OS
                        // document table.
                        string[] newrow = new string[] { HttpUtility.HtmlEncode("<a href='LicenseActions.aspx?action=getosdocfile&id=" + guid + "'>" + filename + "</a>"), guid, comm };
                        r.AddedRows.Add(newrow);
                    }
                    else
                    {
                        // SQL license documents use LicenseID rather than LicenseidID as their
                        // owner column.
                        DB.ExecuteInsert("INSERT INTO tblSqlLicenseDocs(LicenseID,Docname,Doclink,Comments) VALUES(@p1,@p2,@p3,@p4)", out newid, DB.NewDBParameter("@p1", id),
                        DB.NewDBParameter("@p2", filename),
                        DB.NewDBParameter("@p3", guid),
                        DB.NewDBParameter("@p4", comm));

                        string[] newrow = new string[] { HttpUtility.HtmlEncode("<a href='LicenseActions.aspx?action=getsqldocfile&id=" + guid + "'>" + filename + "</a>"), guid, comm };
                        r.AddedRows.Add(newrow);
                    }
                }
                catch (Exception ex)
                {
                    r.Error = true;
                    r.Emsg = ex.Message;
                }
            }

            // Clear drops anything already buffered for the page, so only the JSON reaches the
            // client.
            context.Response.Clear();
            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Addsoftwares this instance.
        /// </summary>
        private static void addsoftware()
        {
            // Adds software from selected, a JSON array of name and version pairs. With to equal
            // to licenses each distinct name gets a new license plus one sub-license per version;
            // otherwise every pair becomes a sub-license of license id.
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			string str = "";
			try
			{
                int licenseid = Int32.Parse(context.Request["id"]);

                JavaScriptSerializer jss = new JavaScriptSerializer();
                Array arr = (Array)jss.Deserialize(context.Request["selected"], typeof(string[][]));
                // licensenames remembers the names for which this request already created a
                // license, so later pairs with the same name join that license rather than
                // creating another one.
                List<string> licensenames = new List<string>();
                string str2 = "";
                int success = 0;

					
                foreach (object o in arr)
                {
                    // Both elements are HTML-decoded before use; lname holds the version, the
                    // second element of the pair.
                    str = HttpUtility.HtmlDecode(((Array)o).GetValue(0).ToString());
                    string lname =  HttpUtility.HtmlDecode(((Array)o).GetValue(1).ToString());
                    

                    if (context.Request["to"] == "licenses")
                    {
                        try
                        {


                            int newlicenseid;
                            // For a repeated name the license id is looked up by softwareName; the
                            // cast to int needs the scalar to be a non-null int.
                            if (licensenames.Contains(str))
                                newlicenseid = (int)DB.ExecuteScalar("select LicenseidID FROM tblLicenses WHERE softwareName=@name", DB.NewDBParameter("@name", str));
                            else
                            {
                                licensenames.Add(str);
                                // New licenses get the fixed price 500 and LicenseType 11, and
                                // only these are returned in AddedRows, as name and license id.
                                // For example the pairs App 1 and App 2 create one license, two
                                // sub-licenses and one AddedRows entry.
                                DB.ExecuteInsert("INSERT INTO tblLicenses(softwareName, Priceperlicense, LicenseType) VALUES(@name,500,11)", out newlicenseid, DB.NewDBParameter("@name", str));
                                r.AddedRows.Add(new string[] { str, newlicenseid.ToString() });
                            }


                            int newsublicenseid;
                            // The sub-license is inserted in both cases, whether the license was
                            // just created or found by name.
                            DB.ExecuteInsert("INSERT INTO tblSublicenses(LicenseidID,softwareName,softwareVersion) VALUES(@id,@name,@version)", out newsublicenseid, DB.NewDBParameter("@id", newlicenseid),
                            DB.NewDBParameter("@name", str),
                            DB.NewDBParameter("@version", lname));
                            success += 1;
                        }
                        catch (System.Data.SqlClient.SqlException sqlException)
                        {
                            if (sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
                                str2 = "\"" + str + "\" failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
                            else
                                str2 = str2 + "\"" + str + "\" failed to be added: " + sqlException.Message;
                        }
                        catch (System.Data.SqlServerCe.SqlCeException sce)
                        {
                            if (sce.Errors[0].NativeError == 25016)
                                str2 = "\"" + str + "\" failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
                            else
                                str2 = str2 + "\"" + str + "\" failed to be added: " + sce.Message;
                        }

                    }
                    else
                    {
                        try
                        {
                            int newsublicenseid;

                            // Adding to an existing license returns name, sub-license id and
                            // version for each pair that succeeds.
                            DB.ExecuteInsert("INSERT INTO tblSublicenses(LicenseidID,softwareName,softwareVersion) VALUES(@id,@name,@version)", out newsublicenseid, DB.NewDBParameter("@id", licenseid),
                            DB.NewDBParameter("@name", str),
                            DB.NewDBParameter("@version", lname));

                            r.AddedRows.Add(new string[] { str, newsublicenseid.ToString(), lname });
                            success += 1;
                        }
                        catch (System.Data.SqlClient.SqlException sqlException)
                        {
                            if (sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
                                str2 = str + "failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
                            else
                                str2 = str2 + str + "failed to be added: " + sqlException.Message;
                        }
                        catch (System.Data.SqlServerCe.SqlCeException sce)
                        {
                            if (sce.Errors[0].NativeError == 25016)
                                str2 = "\"" + str + "\" failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
                            else
                                str2 = str2 + "\"" + str + "\" failed to be added: " + sce.Message;
                        }

                    }

                    

                }

                // As in addos, Error is set only when nothing was added, and Emsg carries the
                // collected per-item failures.
                if (success == 0)
                    r.Error = true;

                r.Emsg = str2;
				}
			catch (System.Data.SqlClient.SqlException sqlException)
			{
				// These catches see errors from outside the per-item blocks, such as a bad id or
				// malformed JSON; str is then the last decoded name, or empty.
				r.Error = true;
				if(sqlException.Errors[0].Number == 2601 || sqlException.Errors[0].Number == 2627)
					r.Emsg = str + "failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
				else
					r.Emsg = r.Emsg +str + "failed to be added: " + sqlException.Message;
			}
            catch (System.Data.SqlServerCe.SqlCeException sce)
            {
                r.Error = true;
                if (sce.Errors[0].NativeError == 25016)
                    r.Emsg = str + "failed to be added: Cannot add software to license, as the same software was already added to a license. Each piece of software can only be added to a single license.";
                else
                    r.Emsg = r.Emsg + str + "failed to be added: " + sce.Message;
            }
            catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true;
				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
        }


        /// <summary>
        /// Getsoftwarelists this instance.
        /// </summary>
        private static void getsoftwarelist()
        {
            // Serves one page of installed software that is not yet on a license, as JSON with
            // sEcho, iTotalRecords, iTotalDisplayRecords and aaData, filtered, sorted and paged
            // from the request parameters.
            HttpContext context = HttpContext.Current;
            StringBuilder strbl;
            

            int licenseid = Int32.Parse(context.Request["id"]);
            // sEcho is sent back unchanged so the client can match the reply to its request;
            // iDisplayStart is a row offset, not a page number, despite the variable name curPage.
            int sEcho = Int32.Parse(context.Request.Params["sEcho"]);
            int pageSize = Int32.Parse(context.Request.Params["iDisplayLength"]);
            int curPage = Int32.Parse(context.Request.Params["iDisplayStart"]);


            // Fetch search, sort and filter criteria, assuming you need to do it per column...
            string searchPhrase = "%" + context.Request.Params["sSearch"] + "%";
            // Each term is wrapped in % for a contains match; a missing term concatenates as
            // empty, giving %%, which matches any non-null value. searchPhrase filters across
            // name, publisher and version, while the numbered ones each filter a single column.
            string searchPhrase0 = "%" + context.Request["sSearch_1"] + "%";
            string searchPhrase1 = "%" + context.Request["sSearch_2"] + "%";
            string searchPhrase2 = "%" + context.Request["sSearch_3"] + "%";

            string sortColumn, sCols, fetchSql;

            string sortOrder = context.Request["sSortDir_0"]; // asc or desc
            string sortColumnNumString = context.Request["iSortCol_0"];

            // The sort column comes from a fixed list keyed by iSortCol_0, so only these names
            // reach ORDER BY; an unknown index sorts by softwareName, and index 3 sorts by the
            // Count alias.
            switch (sortColumnNumString)
            {
                case "0":
                    sortColumn = "softwareName";
                    break;
                case "1":
                    sortColumn = "SoftwarePublisher";
                    break;
                case "2":
                    sortColumn = "softwareVersion";
                    break;
                case "3":
                    sortColumn = "Count";
                    break;
                default:
                    sortColumn = "softwareName";
                    break;
            }


            strbl = new StringBuilder();


            // Build the WHERE clause depending on the search terms
            strbl.Clear();
     
            fetchSql = "";
            // The shared filter needs the global term to match name, publisher or version, and
            // each column term to match its own column.
            fetchSql += " ((tblSoftwareUni.softwareName LIKE @p1) OR (tblSoftwareUni.SoftwarePublisher LIKE @p1) OR (tblSoftware.softwareVersion LIKE @p1)) " +
                " AND tblSoftwareUni.softwareName LIKE @p11 " +
                " AND tblSoftwareUni.SoftwarePublisher LIKE @p12 " +
                " AND tblSoftware.softwareVersion LIKE @p13 ";

            // Leaves out name and version pairs already recorded as a sub-license of any license.
            fetchSql += " AND NOT EXISTS(SELECT tblSublicenses.softwareName, tblSublicenses.softwareVersion FROM tblSublicenses WHERE tblSublicenses.softwareName=tblSoftwareUni.softwareName AND tblSublicenses.softwareVersion=tblSoftware.softwareVersion) ";
            // id -1 means the list feeds the creation of new licenses, so names that already have
            // a license are left out as well.
            if (licenseid == -1)
            {
                // Only assets whose tblAssetCustom.State is 1 are counted; Count is the number of
                // such installations per name, publisher and version.
                fetchSql = "Select Count(*) As Count, tblSoftwareUni.softwareName,tblSoftwareUni.SoftwarePublisher,tblSoftware.softwareVersion, COUNT(softwareName) As Count2 From tblSoftware" +
                    " Inner Join tblSoftwareUni On tblSoftwareUni.SoftID = tblSoftware.softID " +
                    " INNER JOIN tblAssetCustom ON tblSoftware.AssetID = tblAssetCustom.AssetID " +
                    "WHERE (tblAssetCustom.State = 1) AND softwareName NOT IN(SELECT softwareName FROM tblLicenses) AND " + fetchSql;
            }
            else
            {
                fetchSql = "Select Count(*) As Count,tblSoftwareUni.softwareName,tblSoftwareUni.SoftwarePublisher,tblSoftware.softwareVersion, COUNT(tblSoftwareUni.softwareName) As Count2 From tblSoftware" +
                    " Inner Join tblSoftwareUni On tblSoftwareUni.SoftID = tblSoftware.softID " +
                " INNER JOIN tblAssetCustom ON tblSoftware.AssetID = tblAssetCustom.AssetID " +
                    "WHERE  (tblAssetCustom.State = 1) AND " + fetchSql;
            }
            // sortOrder switches to DESC only when it equals desc; any other value, a missing one
            // included, sorts ascending.
            fetchSql += "Group By tblSoftwareUni.softwareName, tblSoftwareUni.SoftwarePublisher,tblSoftware.softwareVersion " +
                        "ORDER BY " + sortColumn + (sortOrder == "desc" ? " DESC" : " ASC");
 

            DataTable dtDownload = DB.ExecuteDataset(fetchSql,
                       DB.NewDBParameter("@p1", searchPhrase),
                        DB.NewDBParameter("@p11", searchPhrase0),
                        DB.NewDBParameter("@p12", searchPhrase1),
                        DB.NewDBParameter("@p13", searchPhrase2));

            // All filtering is done in SQL, so the total count and the filtered count are the same
            // number.
            int totalRecordCount = dtDownload.Rows.Count;
            strbl.Clear();
            sCols = string.Empty;


            // Paging happens in memory over the full result: iDisplayStart 20 with iDisplayLength
            // 10 yields rows 21 to 30, and a start past the end yields no rows.
            var resultSet = dtDownload.AsEnumerable().Skip(curPage).
                    Take(pageSize);



            int recHat = totalRecordCount;
            int recTot = totalRecordCount;


            foreach (DataRow row in resultSet)
            {
                strbl.Append("{");
                // DT_RowId is the HTML-encoded name followed directly by the version, for example
                // App and 2.0 give App2.0.
                strbl.Append(string.Format("\"DT_RowId\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["softwareName"].ToString()+row["softwareVersion"].ToString()))));
                // Column 0 is a checkbox with class chksoft and column 5 is left empty; the data
                // columns are HTML-encoded before JSON encoding.
                strbl.Append(string.Format("\"0\":{0},", JSONHelper.ToJSON("<input type=\"checkbox\" class=\"chksoft\"/>")));
                strbl.Append(string.Format("\"1\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["softwareName"].ToString()))));
                strbl.Append(string.Format("\"2\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["SoftwarePublisher"].ToString()))));
                strbl.Append(string.Format("\"3\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["softwareVersion"].ToString()))));
                strbl.Append(string.Format("\"4\":{0},", JSONHelper.ToJSON(row["Count"].ToString())));
                strbl.Append("\"5\":\"\"");

                strbl.Append("},");
                
            }

            sCols = strbl.ToString();

            // Each row ended with a comma and the last one is removed; with no rows the string is
            // empty and stays so.
            if (sCols.Length > 1)
                sCols = sCols.Remove(sCols.Length - 1);
            strbl.Clear();
            strbl.Append("{");
            strbl.Append("\"sEcho\": ");
            strbl.Append(sEcho);
            strbl.Append(",");
            strbl.Append("\"iTotalRecords\": ");
            strbl.Append(recTot);
            strbl.Append(",");
            strbl.Append("\"iTotalDisplayRecords\": ");
            strbl.Append(recHat);
            strbl.Append(",");
            strbl.Append("\"aaData\": [");
            strbl.Append(sCols);
            strbl.Append("]");
            strbl.Append("}");

            sCols = strbl.ToString();

            context.Response.Clear();
            context.Response.Write(sCols);
            // End stops the page after the JSON, so no page markup is appended to the reply.
            context.Response.End();

        }

        /// <summary>
        /// Dels the license.
        /// </summary>
        private static void DelLicense()
        {
            // Deletes the license, then its sub-licenses, documents and orders by the same
            // LicenseidID; no response body is written.
            int licenseid = Int32.Parse(HttpContext.Current.Request["LicenseidID"]);

            DB.ExecuteNonQuery("DELETE FROM tblLicenses WHERE LicenseidID=@LicenseidID", DB.NewDBParameter("@LicenseidID", licenseid));
            DB.ExecuteNonQuery("DELETE FROM tblSublicenses WHERE LicenseidID=@LicenseidID", DB.NewDBParameter("@LicenseidID", licenseid));
            DB.ExecuteNonQuery("DELETE FROM tblSublicenseDocs WHERE LicenseidID=@LicenseidID", DB.NewDBParameter("@LicenseidID", licenseid));
            DB.ExecuteNonQuery("DELETE FROM tblSublicensesOrders WHERE LicenseidID=@LicenseidID", DB.NewDBParameter("@LicenseidID", licenseid));


        }

        /// <summary>
        /// Editlicenseses this instance.
        /// </summary>
        private static void editlicenses()
        {
            HttpContext context = HttpContext.Current;
			string str="";
			JsReturnObject r = new JsReturnObject ();
			try
			{
                // Renames a software license: value is the new softwareName, and the duplicate
                // handling below matches edittbloslicenses.
                int licenseid = Int32.Parse(context.Request["LicenseidID"]);
                str = context.Request["value"];


                DB.ExecuteNonQuery("UPDATE tblLicenses SET softwareName=@softwareName WHERE LicenseidID=@LicenseidID",
                DB.NewDBParameter("@LicenseidID", licenseid),
                                DB.NewDBParameter("@softwareName", str));
                r.AddedRows.Add(new string[]{str});
				}
			catch (System.Data.SqlClient.SqlException sqle)
			{
				r.Error = true;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				if(sqle.Errors[0].Number == 2601 || sqle.Errors[0].Number == 2627){r.Emsg="This License name already exists! \n Please enter a unique License name.";}
				else { r.Emsg = sqle.ErrorCode + ": " + sqle.Message; }
			}
			catch (System.Data.SqlServerCe.SqlCeException sqlce)
			{
				r.Error = true;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				if(sqlce.Errors[0].NativeError==25016){r.Emsg="This License name already exists! \n Please enter a unique License name.";}
				else { r.Emsg = sqlce.ErrorCode + ": " + sqlce.Message; }
			}
			catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true; r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
			}


        /// <summary>
        /// Addorders this instance.
        /// </summary>
        private static void addorder()
        {
            // Form postback that inserts an order for license id into one of four tables chosen by
            // to and type, then returns the new row for display.
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();
            int licenseid;

            try
            {
                licenseid = Int32.Parse(context.Request["id"]);
                
                    string comments = context.Request["Comments"];
                string licensekey = context.Request["Licensekey"];
                string dt = context.Request["Orderdate"];
                string ordernumber = context.Request["Ordernumber"];
                // An absent price is taken as the text 500.
                string pricePerLicenseString = context.Request["Priceperlicense"] ?? "500";
                decimal priceperlicense;
                
               
                int numlicenses = 1;
                int type = 1;

                // TryParse sets numlicenses to 0 when Nrlicenses is missing or not a number,
                // replacing the initial 1.
                int.TryParse(context.Request["Nrlicenses"], out numlicenses);

                priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);
                
                if (string.IsNullOrWhiteSpace(dt) || General.GetSaveDate(dt) == DBNull.Value)
                    throw new CustomException("Invalid order date.");

                int newId;
                // to neither os nor sql inserts a software license order, os an OS license order,
                // and sql one of the two SQL order tables.
                if (context.Request["to"] != "os" && context.Request["to"] != "sql")
                {
                    DB.ExecuteInsert("INSERT INTO tblSublicensesOrders(LicenseidID,Comments,Licensekey,Ordernumber,Priceperlicense,Nrlicenses,Orderdate) VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6)", out newId, DB.NewDBParameter("@p0", licenseid), 
                    DB.NewDBParameter("@p1", comments),
                    DB.NewDBParameter("@p2", licensekey),
                    DB.NewDBParameter("@p3", ordernumber),
                    DB.NewDBParameter("@p4", priceperlicense),
                    DB.NewDBParameter("@p5", numlicenses),
                    DB.NewDBParameter("@p6", General.GetSaveDate(dt)));
                }
                else if(context.Request["to"] != "sql")
                {
                    DB.ExecuteInsert("INSERT INTO tblOSSublicensesOrders(OSLicenseidID,Comments,Licensekey,Ordernumber,Priceperlicense,Nrlicenses,Orderdate) VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6)", out newId, DB.NewDBParameter("@p0", licenseid), 
                    DB.NewDBParameter("@p1", comments),
                    DB.NewDBParameter("@p2", licensekey),
                    DB.NewDBParameter("@p3", ordernumber),
                    DB.NewDBParameter("@p4", priceperlicense),
                    DB.NewDBParameter("@p5", numlicenses),
                    DB.NewDBParameter("@p6", General.GetSaveDate(dt)));
                }
                else
                {
                    string table;
                    // type server selects the server order table and keeps type at 1; anything
                    // else selects the plain SQL order table and sets type to 0. The table name is
                    // always one of these two literals, and SQL orders have no license key column.
                    if (context.Request["type"] == "server")
                        table = "tblSqlLicensesServerOrders";
                    else
                    {
                        table = "tblSqlLicensesOrders";
                        type = 0;
                    }

                    DB.ExecuteInsert("INSERT INTO " + table + "(LicenseID,Comments,Ordernumber,Priceperlicense,Nrlicenses,Orderdate) VALUES(@p0,@p1,@p3,@p4,@p5,@p6)", out newId, DB.NewDBParameter("@p0", licenseid), 
                    DB.NewDBParameter("@p1", comments),
                    DB.NewDBParameter("@p3", ordernumber),
                    DB.NewDBParameter("@p4", priceperlicense),
                    DB.NewDBParameter("@p5", numlicenses),
                    DB.NewDBParameter("@p6", General.GetSaveDate(dt)));
                }

                // The price goes through FormatCurrency for display, which drops the currency
                // symbol and a zero fraction.
                string priceString = FormatCurrency(priceperlicense.ToString());
                string[] newrow;
                // SQL rows start with the type flag and omit the license key, so the client reads
                // two different row shapes.
                if (context.Request["to"] != "sql")
                {
                    newrow = new string[] { dt, numlicenses.ToString(), priceString, ordernumber, comments, licensekey, newId.ToString() };
                }
                else
                {
                    newrow = new string[] { type.ToString(), dt, numlicenses.ToString(), priceString, ordernumber, comments, newId.ToString() };
                }
                r.AddedRows.Add(newrow);
            }
            catch (System.Data.SqlServerCe.SqlCeException sqlce)
            {
                if (sqlce.NativeError == 25005)
                {
                    r.Emsg = "Invalid order date.";
                    r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                }
                r.Error = true;
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                r.Error = true;
            }
            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Formats the currency.
        /// </summary>
        /// <param name="priceString">The price string.</param>
        /// <returns></returns>
        private static string FormatCurrency(string priceString)
        {
            // Formats with two decimals in the current culture, removes the currency symbol and
            // trims. Under en-US, 500 gives $500.00, then 500.00, then 500 once three characters
            // are cut; 12.5 gives 12.50 and is kept. The cut assumes a one-character decimal
            // separator, and decimal.Parse reads the text in the same culture that produced it.
            string s = String.Format("{0:C2}", decimal.Parse(priceString)).Replace(NumberFormatInfo.CurrentInfo.CurrencySymbol, string.Empty).Trim();
            if (s.EndsWith("00"))
                s = s.Substring(0, s.Length - 3);
            return s;
        }

        /// <summary>
        /// Delorders this instance.
        /// </summary>
        private static void delorder()
        {
            // Deletes one software license order by its key; no response is written.
            int orderid = Int32.Parse(HttpContext.Current.Request["LicensesuborderID"]);

            DB.ExecuteNonQuery("DELETE FROM tblSublicensesOrders WHERE LicensesuborderID=@LicensesuborderID", DB.NewDBParameter("@LicensesuborderID", orderid));
        }

        /// <summary>
        /// Edits the order.
        /// </summary>
        private static void EditOrder()
        {
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			string dt;
			try
			{
                // Same value fallback and date check as EditOsOrder, applied to
                // tblSublicensesOrders and keyed by LicensesuborderID.
                int orderid = Int32.Parse(context.Request["LicensesuborderID"]);
                string comments = context.Request["Comments"] ?? context.Request["value"];
                string licensekey = context.Request["Licensekey"] ?? context.Request["value"];
                
                string ordernumber = context.Request["Ordernumber"] ?? context.Request["value"];
                string pricePerLicenseString = context.Request["Priceperlicense"] ?? context.Request["value"];
                decimal priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);
                int nrlicenses = Int32.Parse(context.Request["Nrlicenses"] ?? context.Request["value"]);
                dt = context.Request["Orderdate"] ?? context.Request["value"];

                if (string.IsNullOrWhiteSpace(dt) || General.GetSaveDate(dt) == DBNull.Value)
                    throw new CustomException("Invalid order date.");

                DB.ExecuteNonQuery("UPDATE tblSublicensesOrders SET Comments=@Comments,Licensekey=@Licensekey,Ordernumber=@Ordernumber,Priceperlicense=@Priceperlicense,Nrlicenses=@Nrlicenses,Orderdate=@Orderdate WHERE LicensesuborderID=@LicensesuborderID", 
                    DB.NewDBParameter("@LicensesuborderID", orderid),
                    DB.NewDBParameter("@Comments", comments),
                    DB.NewDBParameter("@Licensekey", licensekey),
                    DB.NewDBParameter("@Ordernumber", ordernumber),
                    DB.NewDBParameter("@Priceperlicense", priceperlicense),
                    DB.NewDBParameter("@Nrlicenses", nrlicenses),
                    DB.NewDBParameter("@Orderdate", General.GetSaveDate(dt))
                );

				r.AddedRows.Add(new string[]{context.Request["value"]});
			}
			catch (System.Data.SqlServerCe.SqlCeException sqlce)
			{
				if (sqlce.NativeError == 25005)
				{
					r.Emsg = "Invalid order date.";
					r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
				}
				r.Error = true;
			}
			catch(Exception  ex)
			{
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex); }

				r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				r.Error=true;
			}
			context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Delsoftwares this instance.
        /// </summary>
        private static void delsoftware()
        {
            // Deletes one sub-license row by LicenseSubID; no response is written.
            int softwareid = Int32.Parse(HttpContext.Current.Request["LicenseSubID"]);

            DB.ExecuteNonQuery("DELETE FROM tblSublicenses  WHERE LicensesubID=@LicensesubID", DB.NewDBParameter("@LicensesubID", softwareid));

        }

        /// <summary>
        /// Editsoftwares this instance.
        /// </summary>
        private static void editsoftware()
        {
            HttpContext context = HttpContext.Current;
			JsReturnObject r = new JsReturnObject ();
			try
			{
                // Name and version each fall back to value; both are HTML-decoded before saving,
                // while the echo returns value as it was sent.
                int softwareid =  Int32.Parse(context.Request["LicenseSubID"]);
                string version = context.Request["softwareVersion"] ?? context.Request["value"];
                string name = context.Request["softwareName"] ?? context.Request["value"];
				
                name = context.Server.HtmlDecode(name);
                version = context.Server.HtmlDecode(version);


                DB.ExecuteNonQuery("UPDATE tblSublicenses SET softwareName=@softwareName, softwareVersion=@softwareVersion  WHERE LicensesubID=@LicensesubID", 
				DB.NewDBParameter("@LicensesubID",softwareid),
				DB.NewDBParameter("@softwareName",name),
				DB.NewDBParameter("@softwareVersion",version));

				r.AddedRows.Add(new string[]{context.Request["value"]});
			}
			catch (System.Data.SqlClient.SqlException sqle)
			{
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				r.Error = true;
				// A duplicate key here means the same name and version pair already exists,
				// reported with a fixed message.
				if(sqle.Errors[0].Number == 2601 || sqle.Errors[0].Number == 2627){r.Emsg="This sublicense already exists! \n Please enter a unique sublicense.";}
				else { r.Emsg = sqle.ErrorCode + ": " + sqle.Message; }
			}
			catch (System.Data.SqlServerCe.SqlCeException sqlce)
			{
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				r.Error = true;
				if(sqlce.Errors[0].NativeError==25016){r.Emsg="This sublicense already exists! \n Please enter a unique sublicense.";}
				else { r.Emsg = sqlce.ErrorCode + ": " + sqlce.Message; }
			}
			catch(Exception  ex)
			{
				if(ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)){ErrorLogging.LogToFile(ex);}

				r.Error = true; r.Emsg = ex.Message;
				r.AddedRows.Add(new string[]{context.Request["originalvalue"]});
				}
			context.Response.Write(r.GetJson());
			}


        /// <summary>
        /// Saves the license info.
        /// </summary>
        private static void saveinfo()
        {
            HttpContext context = HttpContext.Current;
            
			JsReturnObject r = new JsReturnObject ();
			try
			{
                // Form postback that saves the software license detail form; id is the license
                // key.
                int licenseid =Int32.Parse(context.Request["id"]);
                string comments = context.Request["Comments"];
                string licensecontact = context.Request["LicenseContact"];
                // A checkbox posts on when ticked and nothing otherwise, so any other value is
                // stored as 0.
                int licensecontract = context.Request["LicenseContract"] == "on" ? 1 : 0;
                // An absent or empty expiration is saved as DBNull; otherwise General.GetSaveDate
                // converts the text.
                object licenseexpiration = context.Request["LicenseExpiration"] == null || context.Request["LicenseExpiration"] == "" ? DBNull.Value : General.GetSaveDate(context.Request["LicenseExpiration"]);
                string licenseowner = context.Request["LicenseOwner"];
                // LicenseType is required; a missing or non-numeric value ends in the catch and
                // nothing is saved.
                int licensetype = Int32.Parse(context.Request["LicenseType"]);
                string licensetypecomments = context.Request["LicenseTypeComments"];
                string pricePerLicenseString = context.Request["Priceperlicense"];
                decimal priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);


                DB.ExecuteNonQuery("UPDATE tblLicenses SET Comments=@Comments,LicenseContact=@LicenseContact," +
                    "LicenseContract=@LicenseContract,LicenseExpiration=@LicenseExpiration,LicenseOwner=@LicenseOwner," +
                    "LicenseType=@licensetype,LicenseTypeComments=@licensetypecomments, Priceperlicense=@Priceperlicense WHERE LicenseidID=@LicenseidID",
					DB.NewDBParameter("@LicenseidID",licenseid), 
					DB.NewDBParameter("@Comments",comments),
					DB.NewDBParameter("@LicenseContact",licensecontact),
					DB.NewDBParameter("@LicenseContract",licensecontract),
					DB.NewDBParameter("@LicenseExpiration",licenseexpiration),
					DB.NewDBParameter("@LicenseOwner",licenseowner),
					DB.NewDBParameter("@licensetype",licensetype),
					DB.NewDBParameter("@licensetypecomments",licensetypecomments),
                    DB.NewDBParameter("@Priceperlicense", priceperlicense)
                );


                
            }
			catch(Exception  ex)
			{
				
				// As in saveosinfo, errors are returned to the client but not logged.
				r.Error=true;
				r.Emsg=ex.Message;
				}
			context.Response.Write(JSONHelper.ToJSON(r));
		}

        #endregion

        #region SQL licsense methods
        /// <summary>
        /// Formats the date time.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public static string FormatDateTime(string date)
        {
            // Unparsable input gives an empty string. Otherwise the date is formatted with the
            // DateTimeFormat of the WebUser in session key Webuser and cut to its first ten
            // characters, so that format must produce at least ten; with a yyyy-MM-dd HH:mm format
            // only the yyyy-MM-dd part remains.
            HttpContext context = HttpContext.Current;
            DateTime dateTime;
            if (!(DateTime.TryParse(date, out dateTime)))
                return "";
            else
                return String.Format("{0:" + ((WebUser)context.Session["Webuser"]).DateTimeFormat + "}", dateTime).Substring(0, 10);
        }  

         /// <summary>
        /// Getliceses the specified dtresults.
        /// </summary>
        /// <param name="dtresults">The dtresults.</param>
        /// <param name="licensetypes">The licensetypes.</param>
        private static void getSqlInfo(ref DataTable dtresults, ref DataTable licensetypes)
        {
            HttpContext context = HttpContext.Current;
			try
			{
                // Errors in this method are written to the response with status 500 rather than
                // thrown, so the page still renders with whatever tables were set.
                if (context.Request["id"] == "")
					return;
                int licenseid = Int32.Parse(context.Request["id"]);

                // SQL licenses use their own type table, tsysSqlLicenseTypes, instead of
                // tsyslicensetype.
                dtresults = DB.ExecuteDataset("SELECT * FROM  tblSqlLicenses WHERE LicenseID=@p1", DB.NewDBParameter("@p1", licenseid));
                licensetypes = DB.ExecuteDataset("SELECT * FROM tsysSqlLicenseTypes ORDER BY LicenseType");
			}
			catch(Exception  ex)
			{
				context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
			}
        }  

        /// <summary>
        /// Getsqllicenseslists this instance.
        /// </summary>
        private static void getSQLLicenseslist()
        {
            HttpContext context = HttpContext.Current;
            StringBuilder strbl;
            string s;
           
            // Serves one page of SQL Server instances on assets with State 1 that no assigned
            // server entry covers yet, in the same JSON shape as getsoftwarelist.
            int sEcho = Int32.Parse(context.Request.Params["sEcho"]);
            int pageSize = Int32.Parse(context.Request.Params["iDisplayLength"]);
            int curPage = Int32.Parse(context.Request.Params["iDisplayStart"]);

            // Fetch search, sort and filter criteria, assuming you need to do it per column...
            string searchPhrase0 = "%" + context.Request["sSearch_1"] + "%";
            string searchPhrase1 = "%" + context.Request["sSearch_2"] + "%";
            string searchPhrase2 = "%" + context.Request["sSearch_3"] + "%";

            string sortOrder = context.Request["sSortDir_0"]; // asc or desc
            string sortColumn, str1;

            strbl = new StringBuilder();
            // Build the WHERE clause depending on the search terms
            strbl.Clear();
            str1 = "";
            // Column filters: @p1 matches the version, @p2 the SKU name and @p3 the asset name;
            // there is no global search term in this list.
            str1 += " tblSqlServers.displayVersion LIKE @p1 " +
                " AND tblSqlServers.skuName LIKE @p2 " +
                " AND tblAssets.AssetName LIKE @p3 ";
            // Stored sub-server Name and AssetName act as LIKE patterns, so an entry holding %
            // covers every instance it matches; version and SKU are joined with one space, the
            // same form AddSqlServer stores.
            str1 += " AND NOT EXISTS(SELECT Name, AssetName FROM tblSqlSubServers WHERE (tblSqlServers.displayVersion + ' ' + tblSqlServers.skuName) LIKE Name AND tblAssets.AssetName LIKE AssetName) ";


            // distinct collapses repeated version, SKU and asset combinations produced by the
            // comma join.
            str1 = "Select distinct tblSqlServers.displayVersion, tblSqlServers.skuName, tblAssets.AssetName " +
                                "From tblSqlServers, tblAssets, tblAssetCustom " +
                                 "WHERE tblSqlServers.AssetID = tblAssets.AssetID AND tblAssets.AssetID = tblAssetCustom.AssetID AND tblAssetCustom.State = 1 AND " + str1;


            // iSortCol_0 0 sorts by version, 1 by SKU, and any other value by asset name.
            sortColumn = context.Request["iSortCol_0"];
            switch (sortColumn)
            {
                case "0": str1 += "ORDER BY tblSqlServers.displayVersion";
                    break;
                case "1": str1 += "ORDER BY tblSqlServers.skuName";
                    break;
                default: str1 += "ORDER BY tblAssets.AssetName";
                    break;
            }

            str1 += sortOrder == "desc" ? " DESC" : " ASC";


            DataTable dtDownload = DB.ExecuteDataset(str1,
                       DB.NewDBParameter("@p1", searchPhrase0),
                        DB.NewDBParameter("@p2", searchPhrase1),
                        DB.NewDBParameter("@p3", searchPhrase2));

            int totalRecordCount = dtDownload.Rows.Count;
            strbl.Clear();
            s = string.Empty;



            // Paging is done in memory over the full result, as in getsoftwarelist.
            var resultSet = dtDownload.AsEnumerable().Skip(curPage).
                    Take(pageSize);

            int recHat = totalRecordCount;
            int recTot = totalRecordCount;


            foreach (DataRow row in resultSet)
            {
                strbl.Append("{");
                // DT_RowId is always 0 here; the rows are told apart by their cell values.
                strbl.Append(string.Format("\"DT_RowId\":{0},", 0));
                // Column 0 is a checkbox with class chksqlserv, columns 1 to 3 are HTML-encoded
                // and column 4 is empty.
                strbl.Append(string.Format("\"0\":{0},", JSONHelper.ToJSON("<input type=\"checkbox\" class=\"chksqlserv\"/>")));
                strbl.Append(string.Format("\"1\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["displayVersion"].ToString()))));
                strbl.Append(string.Format("\"2\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["skuName"].ToString()))));
                strbl.Append(string.Format("\"3\":{0},", JSONHelper.ToJSON(HttpUtility.HtmlEncode(row["AssetName"].ToString()))));
                strbl.Append("\"4\":\"\"");

                strbl.Append("},");

            }

            s = strbl.ToString();

            if (s.Length > 1)
                s = s.Remove(s.Length - 1);
            strbl.Clear();
            strbl.Append("{");
            strbl.Append("\"sEcho\": ");
            strbl.Append(sEcho);
            strbl.Append(",");
            strbl.Append("\"iTotalRecords\": ");
            strbl.Append(recTot);
            strbl.Append(",");
            strbl.Append("\"iTotalDisplayRecords\": ");
            strbl.Append(recHat);
            strbl.Append(",");
            strbl.Append("\"aaData\": [");
            strbl.Append(s);
            strbl.Append("]");
            strbl.Append("}");

            s = strbl.ToString();

            context.Response.Clear();
            context.Response.Write(s);

            context.Response.End();
        }

        /// <summary>
        /// Addsqllicenses this instance.
        /// </summary>
        static void AddSQLLicense()
        {
            // selected is the new license name as plain text, not JSON.
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();

            string selectedName = context.Request["selected"];
            // An empty name writes nothing at all, not even an empty JSON reply.
            if (selectedName != "")
            {
                try
                {

                    int newlicenseid;

                    // New SQL licenses start with type 1, price per server 500, no terms, term
                    // price 500, no shared CAL and the current time as expiration.
                    DB.ExecuteInsert("INSERT INTO tblSqlLicenses(LicenseType, PricePerServer, NrOfTerms, PricePerTerm, Name, SharedCAL, LicenseExpiration) VALUES(1, 500, 0, 500, @name, 0, @date)",
                        out newlicenseid, DB.NewDBParameter("@name", selectedName), DB.NewDBParameter("@date", DateTime.Now));

                    // The id is formatted with the invariant culture so it is sent as plain
                    // digits.
                    r.AddedRows.Add(new string[] { selectedName, newlicenseid.ToString(CultureInfo.InvariantCulture) });
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                    r.Error = true;
                    r.Emsg = ex.Message;
                    r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                }
                context.Response.Write(r.GetJson());
            }


        }

        /// <summary>
        /// Dels the SQL license.
        /// </summary>
        static void DelSqlLicense()
        {
            HttpContext context = HttpContext.Current;
            try
            {
                // Deletes only the license row; failures are reported as status 500 with the
                // message text.
                int licenseid = Int32.Parse(context.Request["LicenseID"]);

                DB.ExecuteNonQuery("DELETE tblSqlLicenses WHERE LicenseID=@LicenseID", DB.NewDBParameter("@LicenseID", licenseid));
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Savesqlinfos this instance.
        /// </summary>
        private static void savesqlinfo()
        {
            HttpContext context = HttpContext.Current;
            int id;
			JsReturnObject r = new JsReturnObject ();
			try
			{
				// Form postback: newlicenseid is the license being saved, and id, read from
				// LicenseTypeSQL, is its type, which decides which prices are read.
				int newlicenseid =Int32.Parse(context.Request["id"]);
                object date;
                id = Int32.Parse(context.Request["LicenseTypeSQL"]);
                string licensecomments = context.Request["LicenseTypeComments"];
                int sharedCALs = (context.Request["SharedCALs"] == "on" ? 1 : 0);
                // A missing NrOfTerms counts as 0; a non-numeric one ends in the catch.
                int nrofservers = Int32.Parse(context.Request["NrOfTerms"] ?? "0");
                string contact = context.Request["LicenseContact"];
                string owner = context.Request["LicenseOwner"];
                string comment = context.Request["Comments"];
                // date stays an empty string when no expiration was posted; a DBNull from
                // GetSaveDate also gives an empty string through ToString, so in both cases the
                // expiration is left out of the update.
                date = context.Request["LicenseExpirationSQL"] == null || context.Request["LicenseExpirationSQL"] == "" ? "" : General.GetSaveDate(context.Request["LicenseExpirationSQL"]);
                decimal priceperlicpack, priceperterm;
                // Types 1 and 4 read the per-server price; every other type stores 0.
                switch (id)
                {
                    case 1:
                    case 4:
                        string ppl = context.Request["PriceperlicenseSQL"];
                        priceperlicpack = new StringToDecimalConverter().ConvertPositivePrice(ppl);
                        break;
                    default:
                        priceperlicpack = 0;
                        break;
                }

                // Type 1 stores 0 as term price while every other type reads PricePerTerm, so type
                // 1 keeps only the server price, type 4 both prices and a type such as 2 only the
                // term price.
                if (id == 1)
                    priceperterm = 0;
                else
                {
                    string ppt = context.Request["PricePerTerm"];
                    priceperterm = new StringToDecimalConverter().ConvertPositivePrice(ppt);
                }



                // The LicenseExpiration assignment is appended only for a real date, so an empty
                // field keeps the stored expiration; the parameter is passed in either case.
                DB.ExecuteNonQuery("UPDATE tblSqlLicenses SET " +
                "PricePerServer=@PricePerServer, LicenseType=@licensetype, LicenseTypeComments=@licensetypecomments, SharedCAL=@sharedCAL, " +
                "NrOfTerms=@nrofterms, PricePerTerm=@priceperterm, Comments=@Comments, LicenseContact=@LicenseContact, LicenseOwner=@LicenseOwner" +
                    (date.ToString() == "" ? "" : ", LicenseExpiration=@licenseExpiration") + " WHERE LicenseID=@LicenseID",
                    DB.NewDBParameter("@LicenseID", newlicenseid),
                    DB.NewDBParameter("@PricePerServer", priceperlicpack),
                    DB.NewDBParameter("@licensetype", id),
                    DB.NewDBParameter("@licensetypecomments", licensecomments),
                    DB.NewDBParameter("@sharedCAL", sharedCALs),
                    DB.NewDBParameter("@nrofterms", nrofservers),
                    DB.NewDBParameter("@priceperterm", priceperterm),
                    DB.NewDBParameter("@Comments", comment),
                    DB.NewDBParameter("@LicenseContact", contact),
                    DB.NewDBParameter("@LicenseOwner", owner),
                    DB.NewDBParameter("@licenseExpiration", date));



            }
            catch (Exception ex)
            {
				// Unlike saveinfo and saveosinfo, every error here is logged.
				r.Error=true;
				r.Emsg=ex.Message;
                ErrorLogging.LogToFile(ex);

            }

            context.Response.Write(JSONHelper.ToJSON(r));
        }

        /// <summary>
        /// Getsqldocses this instance.
        /// </summary>
        private static void getsqldocs(ref DataTable dtresults)
        {
            HttpContext context = HttpContext.Current;

            try
            {
                // An empty id leaves dtresults unchanged; errors become status 500 with the
                // message.
                if (context.Request["id"] == "")
                    return;

                int licenseid = Int32.Parse(context.Request["id"]);


                dtresults = DB.ExecuteDataset("SELECT * FROM tblSqlLicenseDocs WHERE LicenseID=@p1", DB.NewDBParameter("@p1", licenseid));

            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Delsqldocs this instance.
        /// </summary>
        private static void delsqldoc()
        {
            HttpContext context = HttpContext.Current;
            try
            {
                // SQL documents send the Doclink GUID as LicensedocID; the rest follows deldoc.
                string id = context.Request["LicensedocID"];
 

                DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblSqlLicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", id));
                if (dtDownload.Rows.Count == 0)
                    return;

                string oldlink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

                DB.ExecuteNonQuery("DELETE FROM tblSqlLicenseDocs WHERE Doclink=@Doclink", DB.NewDBParameter("@Doclink", id));

                File.Delete(FolderMethods.GetPath(LSFolder.LicenseDocs) + oldlink);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }

        }

 
        /// <summary>
        /// Getsqldocfiles this instance.
        /// </summary>
        private static void getsqldocfile()
        {
            HttpContext context = HttpContext.Current;
            try
            {
                string filename = context.Request["id"];
  
                // Same download steps as getdocfile, for SQL documents stored in the shared
                // LicenseDocs folder.
                DataTable dtDownload = DB.ExecuteDataset("SELECT * FROM tblSqlLicenseDocs WHERE Doclink=@id", DB.NewDBParameter("@id", filename));
                string oldlink = dtDownload.Rows[0]["Doclink"].ToString() + "_" + dtDownload.Rows[0]["Docname"].ToString();

                if (context.Request.Browser.Type.ToUpper().Contains("INTERNETEXPLORER") || context.Request.Browser.Type.ToUpper().Contains("IE"))
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Uri.EscapeDataString(dtDownload.Rows[0]["Docname"].ToString()) + "\"");
                else
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + dtDownload.Rows[0]["Docname"] + "\"");

                context.Response.ContentType = "application/octet-stream";
                context.Response.TransmitFile(GARTATRO.Enums.FolderMethods.GetPath(GARTATRO.Enums.LSFolder.LicenseDocs) + oldlink);

            }
            catch
            {
                context.Response.StatusCode = 500;
                context.Response.Write("Error during getting file");
            }
        }
  
        /// <summary>
        /// Getsqlorderses the specified dtresults.
        /// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void getsqlorders(ref DataTable dtresults)
        {
            HttpContext context = HttpContext.Current;
            try
            {

                if (context.Request["id"] == "")
                    return;

                int licenseid = Int32.Parse(context.Request["id"]);

                // Orders from both SQL tables are returned together, each row flagged in
                // ServerOrder so later edits and deletes can go back to the right table.
                dtresults = DB.ExecuteDataset("SELECT * FROM tblSqlLicensesOrders WHERE LicenseID=@p1", DB.NewDBParameter("@p1", licenseid));

                // Assigning 0 or 1 to the bool column stores false or true.
                dtresults.Columns.Add("ServerOrder",typeof(bool));
                foreach (DataRow row in dtresults.Rows)
                {
                    row["ServerOrder"] = 0;
                }

                DataTable dt = DB.ExecuteDataset("SELECT * FROM tblSqlLicensesServerOrders WHERE LicenseID=@p1", DB.NewDBParameter("@p1", licenseid));
                dt.Columns.Add("ServerOrder", typeof(bool));
                foreach (DataRow row in dt.Rows)
                {
                    row["ServerOrder"] = 1;
                }

                // Merge adds the server orders to dtresults; columns found only in the server
                // order table are added to its schema.
                dtresults.Merge(dt);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }

        }

        /// <summary>
        /// Delsqlorders this instance.
        /// </summary>
        private static void delsqlorder()
        {
            HttpContext context = HttpContext.Current;
            try
            {
                // serverorder 1 deletes from the server order table and any other value from the
                // plain one; a missing serverorder throws and is reported as status 500.
                int orderid = Int32.Parse(context.Request["Licenseorderid"]);

				if (context.Request["serverorder"].ToString(CultureInfo.InvariantCulture) == "1") {
					DB.ExecuteNonQuery("DELETE tblSqlLicensesServerOrders WHERE Licenseorderid=@Licenseorderid", DB.NewDBParameter("@Licenseorderid", orderid));
				} else {
					DB.ExecuteNonQuery("DELETE tblSqlLicensesOrders WHERE Licenseorderid=@Licenseorderid", DB.NewDBParameter("@Licenseorderid", orderid));
				}
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Edittblsqllicenseses this instance.
        /// </summary>
        private static void edittblsqllicenses()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject r = new JsReturnObject();
           
            try
            {
                // Renames a SQL license; there is no special duplicate message here, so every
                // error shows its own text.
                string str = context.Request["value"];
                int licenseid = Int32.Parse(context.Request["LicenseID"]);


                DB.ExecuteNonQuery("UPDATE tblSqllicenses SET Name=@Name WHERE LicenseID=@LicenseID", DB.NewDBParameter("@LicenseID", licenseid),
				DB.NewDBParameter("@Name", str));
                r.AddedRows.Add(new string[] { str });
            }

            catch (Exception ex)
            {
                if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Error = true;
                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Edits the SQL order.
        /// </summary>
        private static void EditSqlOrder()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();
            try
            {
                // Same value fallback and date check as EditOrder; SQL orders have no license key
                // to update.
                int orderid = Int32.Parse(context.Request["Licenseorderid"]);
                string comments = context.Request["Comments"] ?? context.Request["value"];
                string ordernumber = context.Request["Ordernumber"] ?? context.Request["value"];
                string pricePerLicenseString = context.Request["Priceperlicense"] ?? context.Request["value"];
                decimal priceperlicense = new StringToDecimalConverter().ConvertPositivePrice(pricePerLicenseString);
                int nrlicenses = Int32.Parse(context.Request["Nrlicenses"] ?? context.Request["value"]);
                string dt = context.Request["Orderdate"] ?? context.Request["value"];

                if (string.IsNullOrWhiteSpace(dt) || General.GetSaveDate(dt) == DBNull.Value)
                    throw new CustomException("Invalid order date.");

				// The table is one of two literals chosen by serverorder, matching the ServerOrder
				// flag set by getsqlorders.
				string table = context.Request["serverorder"].ToString(CultureInfo.InvariantCulture) == "1" ? "tblSqlLicensesServerOrders" : "tblSqlLicensesOrders";

				DB.ExecuteNonQuery("UPDATE " + table + " SET Comments=@Comments,Ordernumber=@Ordernumber,Priceperlicense=@Priceperlicense,Nrlicenses=@Nrlicenses,Orderdate=@Orderdate WHERE Licenseorderid=@Licenseorderid", 
					DB.NewDBParameter("@Licenseorderid", orderid),
					DB.NewDBParameter("@Comments", comments),
					DB.NewDBParameter("@Ordernumber", ordernumber),
					DB.NewDBParameter("@Priceperlicense", priceperlicense),
					DB.NewDBParameter("@Nrlicenses", nrlicenses),
					DB.NewDBParameter("@Orderdate", General.GetSaveDate(dt))
				);

                r.AddedRows.Add(new string[] { context.Request["value"] });
            }
            catch (System.Data.SqlServerCe.SqlCeException sqlce)
            {
                if (sqlce.NativeError == 25005)
                {
                    r.Emsg = "Invalid order date.";
                    r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                }
                r.Error = true;
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                r.Error = true;
            }
            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Docstablesqls this instance.
        /// </summary>
        private static void docstablesql()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject r = new JsReturnObject();
            
            try
            {
                // SQL document comments: LicensedocID carries the Doclink GUID, as in delsqldoc.
                string id = context.Request["LicensedocID"];
 
                string str = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE tblSqlLicenseDocs SET Comments=@Comments WHERE Doclink=@Doclink", DB.NewDBParameter("@Comments", str), DB.NewDBParameter("@Doclink", id));

                r.AddedRows.Add(new string[] { str });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Error = true;
                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Getsqlserverses the specified dtresults.
        /// </summary>
        /// <param name="dtresults">The dtresults.</param>
        private static void GetSqlServers(ref DataTable dtresults)
        {
            HttpContext context = HttpContext.Current;
            try
            {
                if (context.Request["id"] == "")
                    return;

                // Returns the license's server entries, leaving out entries that a wildcard entry
                // of the same license already covers and placing the wildcard entries last.
                int licenseid = Int32.Parse(context.Request["id"]);

                // The first pass loads every entry so the ones whose Name contains % can be found.
                DataTable dt = DB.ExecuteDataset("SELECT * FROM tblSqlSubServers WHERE LicenseID=@p1 ORDER BY SubServerID ASC", DB.NewDBParameter("@p1", licenseid));

                string query = "SELECT * FROM tblSqlSubServers WHERE LicenseID=@p1 ";
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(DB.NewDBParameter("@p1", licenseid));
                foreach (DataRow row in dt.Rows)
                    if (row["Name"].ToString().IndexOf('%') > -1)
                    {
                        // Parameter names follow the list size, @n1, @n2 and so on, since @p1 is
                        // already in the list.
                        string parameterName = "@n" + parameters.Count;
                        // Each wildcard name excludes every Name it matches, itself included: with
                        // entries A Std, B Std and B%, the query adds Name NOT LIKE B% and returns
                        // only A Std.
                        query += "AND Name NOT LIKE " + parameterName + " ";
                        parameters.Add(DB.NewDBParameter(parameterName, row["Name"].ToString()));
                    }

                dtresults = DB.ExecuteDataset(query+"ORDER BY SubServerID ASC", parameters.ToArray());

                // The wildcard entries are appended afterwards, so the example gives A Std
                // followed by B%.
                foreach (DataRow row in dt.Rows)
                    if (row["Name"].ToString().IndexOf('%') > -1)
                        dtresults.ImportRow(row);

            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }

        }

        /// <summary>
        /// Addsqlservers this instance.
        /// </summary>
        static void AddSqlServer()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();

            try
            {
                // selected is a JSON array of three-element arrays; the first two are joined with
                // a space into Name and the third is the asset name.
                int licenseid = Int32.Parse(context.Request["id"]);

                JavaScriptSerializer jss = new JavaScriptSerializer();
                Array arr = (Array)jss.Deserialize(context.Request["selected"], typeof(string[][]));

                // There is no per-item catch: the first failure ends the loop, and rows inserted
                // before it stay saved.
                foreach (object o in arr)
                {
                    string p = ((Array)o).GetValue(0).ToString();
                    string v = ((Array)o).GetValue(1).ToString();
                    string n = ((Array)o).GetValue(2).ToString();

                    int newsqlserverid;
                    DB.ExecuteInsert("INSERT INTO tblSqlSubServers(LicenseID,Name,AssetName) VALUES(@id,@name,@assetname)", out newsqlserverid, DB.NewDBParameter("@id", licenseid),
                    DB.NewDBParameter("@name", p + " " + v),
                    DB.NewDBParameter("@assetname", n));
                    r.AddedRows.Add(new string[] { p + " " + v, newsqlserverid.ToString(CultureInfo.InvariantCulture), n });
                }


            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Error = true;
                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            context.Response.Write(r.GetJson());
        }

        /// <summary>
        /// Edits the servers.
        /// </summary>
        private static void EditServers()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();
            // Name and AssetName each fall back to value; the variable licenseid holds
            // SubServerID.
            string name = context.Request["Name"] ?? context.Request["value"];
            string asset = context.Request["AssetName"] ?? context.Request["value"];
            int licenseid = Int32.Parse(context.Request["SubServerID"]);

            try
            {
                // Check if server already added 
                DataTable dt = DB.ExecuteDataset(@"SELECT tblSqlServers.sqlServerId FROM tblSqlServers INNER JOIN tblAssets ON tblAssets.AssetID = tblSqlServers.AssetID 
                                    WHERE tblAssets.AssetName LIKE @p1 AND tblSqlServers.displayVersion + ' ' + tblSqlServers.skuName LIKE @p2 AND
                                    tblSqlServers.sqlServerId IN (SELECT tblSqlServers.sqlServerId FROM tblAssets INNER JOIN
                                      tblSqlServers ON tblAssets.AssetID = tblSqlServers.AssetID INNER JOIN tblSqlSubServers ON tblAssets.AssetName LIKE tblSqlSubServers.AssetName AND 
                                      tblSqlServers.displayVersion + ' ' + tblSqlServers.skuName LIKE tblSqlSubServers.Name WHERE tblSqlSubServers.SubServerID <> @p3)",
                                      DB.NewDBParameter("@p1", asset),
                                      DB.NewDBParameter("@p2", name),
                                      DB.NewDBParameter("@p3", licenseid));
                // The query finds SQL servers that match the new patterns and are already covered
                // by another entry, the current one excluded by SubServerID; any hit rejects the
                // edit with a CustomException, which is not logged.
                if (dt.Rows.Count > 0)
                    throw new CustomException("Some of these servers have already been added.");


                DB.ExecuteNonQuery("UPDATE tblSqlSubServers SET Name=@name, AssetName=@assetname WHERE SubServerID=@SubServerID",
                DB.NewDBParameter("@SubServerID", licenseid),
                                DB.NewDBParameter("@name", name),
                                DB.NewDBParameter("@assetname", asset));
                r.AddedRows.Add(new string[] { context.Request["value"] });
            }

            catch (Exception ex)
            {
                if (ex.GetType() != typeof(GARTATRO.Exceptions.CustomException)) { ErrorLogging.LogToFile(ex); }

                r.Error = true;
                r.Emsg = ex.Message;
                r.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            context.Response.Write(r.GetJson());
        }


        /// <summary>
        /// Deletes the SQL server.
        /// </summary>
        private static void DelSqlServer()
        {
            HttpContext context = HttpContext.Current;
            try
            {
                // Deletes one server entry by SubServerID; failures become status 500 with the
                // message.
                int licenseid = Int32.Parse(context.Request["SubServerID"]);

                DB.ExecuteNonQuery("DELETE tblSqlSubServers WHERE SubServerID=@SubServerID", DB.NewDBParameter("@SubServerID", licenseid));
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Adds the new OS.
        /// </summary>
        static void AddNewOS()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();

            // Writes nothing to the database; it only echoes addOS back in AddedRows, and answers
            // only when addOS is present.
            string os = context.Request["addOS"];
            if (os != null)
            {
                try
                {
                    r.AddedRows.Add(new string[] { os });
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(ex.Message);
                }
                context.Response.Write(r.GetJson());
            }

        }

        /// <summary>
        /// Adds the new software.
        /// </summary>
        static void AddNewSoftware()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject r = new JsReturnObject();

            // Also only echoes its input, in the order name, publisher, version; nothing is
            // stored, and nothing is written when name is absent.
            string name = context.Request["name"];
            string version = context.Request["version"];
            string publisher = context.Request["publisher"];
            if (name != null)
            {
                try
                {
                    r.AddedRows.Add(new string[] { name, publisher, version });
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(ex.Message);
                }
                context.Response.Write(r.GetJson());
            }

        }
        #endregion
    }
}
