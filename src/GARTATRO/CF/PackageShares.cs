using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GARTATRO.Controllers;
using System.Data.SqlClient;
using HtmlAgilityPack;

namespace GARTATRO.CF
{
    public static class PackageShares
    {
        /// <summary>
        /// Handles the logic for loading the page. The parameters are self-explanatory.
        /// </summary>
        /// <param name="iprangeLocations">A dataset based on tsysIPlocations</param>
        /// <param name="packageShare">A dataset based on tsysConfig. DefaultPackageShare, DefaultShareUsername, DefaultSharePassword, DefaultShareKeyHash</param>
        /// <param name="settings">A dataset based on tsysConfig. DeploymentRunMode</param>
        /// <param name="hasherror">Will be true if some passwords are encrypted with a hash other than the application's</param>
        public static void Load(ref DataTable iprangeLocations, ref DataRow packageShare, ref DataRow settings, ref bool hasherror)
        {
            LoadPage(ref iprangeLocations, ref packageShare, ref settings, ref hasherror);
        }

        /// <summary>
        /// Handles the logic for the iframe. The parameters are self-explanatory.
        /// </summary>
        /// <param name="packageShare">A dataset based on tsysConfig. DefaultPackageShare, DefaultShareUsername, DefaultSharePassword, DefaultShareKeyHash</param>
        /// <param name="passwordEmpty">Bool indicating whether or not the password is set</param>
        /// <param name="currentIPLocation">A dataset based on tsysIPlocations</param>
        public static void Load(ref DataRow packageShare, ref bool passwordEmpty, ref DataRow currentIPLocation)
        {
            HttpContext currentContext = HttpContext.Current;

            if (((Page)HttpContext.Current.Handler).IsPostBack)
            {
                switch (currentContext.Request["action"].ToLower())
                {
                    case "editshare":
                        EditShare();
                        break;
                    case "editsharelocation":
                        EditShareIpLocation();
                        break;
                }
            }
            else
            {
                switch (currentContext.Request["action"].ToLower())
                {
                    case "editshare":
                        LoadEditDefaultShare(ref packageShare, ref passwordEmpty);
                        break;
                    case "editsharelocation":
                        LoadIPLocation(ref currentIPLocation);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the editting of the default package share
        /// </summary>
        private static void EditShare()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext currentContext = HttpContext.Current;

            var JSReturn = new WS.Exclude.JsReturnObject();

            try
            {
                string newShare = currentContext.Request["share"];
                string newShareUser = currentContext.Request["name"];
                string newSharePassword = currentContext.Request["password"];
                string encodedPassword = ((CredentialEncryption)currentContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm.EncodePassword(newSharePassword);
                int? hash = ((CredentialEncryption)currentContext.Application["CredentialEncryption"]).credentialEncryptionHash;

                string updatePassword = "0";

                if (newSharePassword != "*****")
                {
                    updatePassword = "1";
                    if (newShareUser == string.Empty) throw new ArgumentException("Username can not be empty.");
                    if (newSharePassword == string.Empty) throw new ArgumentException("Password can not be empty.");

                    DB.ExecuteNonQuery("UPDATE tsysConfig SET DefaultPackageShare = @DefaultPackageShare, DefaultShareUsername = @DefaultShareUsername , DefaultSharePassword = @DefaultSharePassword, DefaultShareKeyHash = @DefaultShareKeyHash",
                                            DB.NewDBParameter("@DefaultPackageShare", newShare),
                                            DB.NewDBParameter("@DefaultShareUsername", newShareUser),
                                            DB.NewDBParameter("@DefaultSharePassword", encodedPassword),
                                            DB.NewDBParameter("@DefaultShareKeyHash", hash == null ? DBNull.Value : (object)hash));
                }
                else
                {
                    DB.ExecuteNonQuery("UPDATE tsysConfig SET DefaultPackageShare = @DefaultPackageShare, DefaultShareUsername = @DefaultShareUsername",
                                        DB.NewDBParameter("@DefaultPackageShare", newShare),
                                        DB.NewDBParameter("@DefaultShareUsername", newShareUser));
                }

                LoggingController.InsertLogItem(1, "Default package share settings altered (Deployment).", User.Current());

                // update the config item for software setup page refresh.
                UpdateController.Update(Enums.UpdateItem.TsysConfig);

                JSReturn.AddedRows.Add(new string[] { newShare, newShareUser, updatePassword });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                    ErrorLogging.LogToFile(ex, "");
                JSReturn.Error = true;
                JSReturn.Emsg = ex.Message;
            }

            page.Response.Write(JSReturn.GetJson());
        }

        /// <summary>
        /// Gets the datasets for the page
        /// </summary>
        /// <param name="iprangeLocations">A dataset based on tsysIPlocations</param>
        /// <param name="packageShare">A dataset based on tsysConfig. DefaultPackageShare, DefaultShareUsername, DefaultSharePassword, DefaultShareKeyHash</param>
        /// <param name="settings">A dataset based on tsysConfig. DeploymentRunMode</param>
        /// <param name="hasherror">bool wiping the password and setting this one to true if the hash is different from the app's</param>
        public static void LoadPage(ref DataTable iprangeLocations, ref DataRow packageShare, ref DataRow settings, ref bool hasherror)
        {
            iprangeLocations = DB.ExecuteDataset("Select * from tsysIPLocations WHERE LocationID <> -1");
            packageShare = DB.ExecuteDataset("SELECT DefaultPackageShare, DefaultShareUsername, DefaultSharePassword, DefaultShareKeyHash FROM tsysConfig")
                .Rows[0];
            settings = DB.ExecuteDataset("SELECT DeploymentRunMode FROM tsysConfig").Rows[0];

            foreach (DataRow iprow in iprangeLocations.Rows)
            {
                if (iprow["SharePassword"].ToString() == "" || iprow["ShareKeyHash"].ToString() == ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash.ToString())
                {
                    iprow["SharePassword"] = "";
                }
                else hasherror = true;
            }
        }

        /// <summary>
        /// Get the values of the default package share so it can be displayed in the iframe
        /// </summary>
        /// <param name="packageShare"></param>
        /// <param name="passwordEmpty"></param>
        public static void LoadEditDefaultShare(ref DataRow packageShare, ref bool passwordEmpty)
        {
            packageShare = DB.ExecuteDataset("SELECT DefaultPackageShare, DefaultShareUsername FROM tsysConfig")
                .Rows[0];
            passwordEmpty = string.IsNullOrEmpty(DB.ExecuteScalar("SELECT DefaultSharePassword FROM tsysConfig").ToString());
        }

        /// <summary>
        /// Get the data of the IP location being displayed in the iframe
        /// </summary>
        /// <param name="currentIPLocation">A dataset based on tsysIPlocations</param>
        private static void LoadIPLocation(ref DataRow currentIPLocation)
        {
            object _locationID = HttpContext.Current.Request["LocationID"];
            if (_locationID != null)
            {
                currentIPLocation = DB.ExecuteDataset("SELECT * FROM tsysIPLocations WHERE LocationID=@locationId", DB.NewDBParameter("@locationId", _locationID)).Rows[0];
            }
        }

        /// <summary>
        /// Handles the editing of the IP location credentials
        /// </summary>
        private static void EditShareIpLocation()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext currentContext = HttpContext.Current;

            var JSReturn = new WS.Exclude.JsReturnObject();

            try
            {
                string SharePackage = currentContext.Request["SharePackage"];
                string ShareUsername = currentContext.Request["ShareUsername"];
                string SharePassword = currentContext.Request["SharePassword"];
                string locationId = currentContext.Request["LocationID"];

                string updatePassword = "0";

                if (SharePassword != "*****")
                {
                    PasswordEncryption PE = ((CredentialEncryption)currentContext.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                    int? hash = ((CredentialEncryption)currentContext.Application["CredentialEncryption"]).credentialEncryptionHash;
                    if (currentContext.Request["SharePackage"] != string.Empty)
                    {
                        if (currentContext.Request["SharePassword"] == string.Empty) throw new ArgumentException("Password can not be empty.");
                        if (currentContext.Request["ShareUsername"] == string.Empty) throw new ArgumentException("Username can not be empty.");
                    }

                    string encodedPassword = PE.EncodePassword(SharePassword);
                    DB.ExecuteDataset("UPDATE tsysIPLocations SET PackageShare=@PackageShare, ShareUsername=@ShareUsername, SharePassword=@SharePassword, ShareKeyHash = @hash WHERE LocationID=@locationId",
                                            DB.NewDBParameter("@locationId", locationId),
                                            DB.NewDBParameter("@PackageShare", SharePackage),
                                            DB.NewDBParameter("@ShareUsername", ShareUsername),
                                            DB.NewDBParameter("@SharePassword", encodedPassword),
                                            DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash));
                    updatePassword = "1";
                }
                else
                {
                    DB.ExecuteDataset("UPDATE tsysIPLocations SET PackageShare=@PackageShare, ShareUsername=@ShareUsername WHERE LocationID=@locationId",
                                            DB.NewDBParameter("@locationID", locationId),
                                            DB.NewDBParameter("@PackageShare", SharePackage),
                                            DB.NewDBParameter("@ShareUsername", ShareUsername));
                }

                // update the config item for software setup page refresh.
                UpdateController.Update(Enums.UpdateItem.IPLocations);

                JSReturn.AddedRows.Add(new string[] { SharePackage, ShareUsername, updatePassword, locationId });

                LoggingController.InsertLogItem(1, "Altered package share credentials for location ID: '" + locationId + "'", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                    ErrorLogging.LogToFile(ex, "");
                JSReturn.Error = true;
                JSReturn.Emsg = ex.Message;
            }
            page.Response.Write(JSReturn.GetJson());
        }
    }
}
