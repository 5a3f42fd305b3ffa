/*
 * Manages the main license and the separate agent license keys held in htblagentlicenses, and
 * answers questions about license and trial state. The add, edit and delete handlers read from the
 * current HttpContext, check a key's status, write to the database, reload the cached License from
 * the database and write a JsReturnObject as JSON to the response. All agent-key lookups go
 * through GetAllAgentLicenses, which also deletes rows whose key repeats an earlier one, so
 * reading keys can change the table. Other helpers store and compare the license Hash in a 32-bit
 * registry value and call a remote licensing API.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using GARTATRO.CF;
using GARTATRO.Enums;
using HtmlAgilityPack;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.Service;
using GARTATRO.WS.Exclude;
using Microsoft.Win32;
using Newtonsoft.Json;


namespace GARTATRO.Controllers
{
    public class LicenseController
    {
	    /// <summary>
	    /// Only the second constructor sets this; CreateLicenseWithDbData and IsLicenseFilledIn use
	    /// it, so they need an instance built with a ConfigRepository.
	    /// </summary>
	    private readonly GARTATRO.DAL.ConfigRepository _configRepository;
	    /// <summary>
	    /// Location and value name of the 32-bit registry entry that holds a license Hash, shared
	    /// by IsAutoGenRegFilledIn, SetAutoGenRegistry and IsAutoGenRegMatching.
	    /// </summary>
	    private const string AutoGenHashRegPath = @"SOFTWARE\ralvorix";
	    private const string AutoGenHashRegKey = "versionv60";
	
        /// <summary>
        /// Leaves _configRepository null, which the agent-key and HTTP handlers do not need because
        /// they use DB directly.
        /// </summary>
        public LicenseController()
        {
        }
	
	    public LicenseController(GARTATRO.DAL.ConfigRepository configRepository)
	    {
		    _configRepository = configRepository;
	    }
	
	
	    /// <summary>
	    /// The id lookup ignores case and works on trimmed ids. When no row has that id,
	    /// TryGetValue overwrites key with null, so the result is null rather than an empty string.
	    /// </summary>
	    public string GetAgentLicenseKeyById(string licenseId)
        {
            string key = string.Empty;
            GetAllAgentLicenses().TryGetValue(licenseId, out key);

            return key;
        }

        /// <summary>
        /// Returns every license whose key equals the trimmed key, ignoring case; callers treat a
        /// non-empty result as the key being in use. A null key throws at Trim.
        /// </summary>
        internal Dictionary<string, string> GetAgentLicenseByKey(string key)
        {
            Dictionary<string, string> resultdict = new Dictionary<string, string>();

            foreach (var item in GetAllAgentLicenses())
            {
                if (string.Equals(item.Value, key.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    resultdict.Add(item.Key, item.Value);
                }
            }
            return resultdict;
        }

        /// <summary>
        /// Same match as GetAgentLicenseByKey, but it skips the row whose id is the one being
        /// edited. Example: changing row 5 from "K" to "k" skips row 5 and finds nothing, so a
        /// license can be saved with its own key.
        /// </summary>
        internal Dictionary<string, string> GetDuplicateAgentKey(string key, int id)
        {
            Dictionary<string, string> resultdict = new Dictionary<string, string>();

            foreach (var item in GetAllAgentLicenses())
            {
                if (item.Key != id.ToString() && string.Equals(item.Value, key.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    resultdict.Add(item.Key, item.Value);
                }
            }
            return resultdict;
        }

        internal Dictionary<string, string> GetAllAgentLicenses()
        {
            // Builds a map of licenseId to key, both trimmed, with ids compared without case. Rows
            // are handled in the order the query returns them: the first id seen for a key keeps
            // it, and any later id with the same key is queued for deletion. Example: rows
            // (1,"A"), (2,"B"), (3,"A") give {1:A, 2:B} and delete licenseid 3. A repeated id with
            // a new key is skipped without deletion.
            Dictionary<string, string> licenseDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            //We keep a list of licensids in the current table with non-unique keys. This was a known bug which caused some licenses to be deleted.
            List<string> licenseIdsWithDuplicateKeys = new List<string>();

            DataTable agentLicensesDatatable = DB.ExecuteDataset("SELECT [key], [licenseId] FROM htblagentlicenses");
            foreach (DataRow row in agentLicensesDatatable.Rows)
            {
                string licenseId = row["licenseid"].ToString().Trim();
                string licenseKey = row["key"].ToString().Trim();

                // ContainsValue uses the default string comparison, so keys that differ only in
                // case count as different here; it scans all stored values for each row.
                if (licenseDictionary.ContainsValue(licenseKey))
                {
                    licenseIdsWithDuplicateKeys.Add(licenseId);
                }
                else
                {
                    if (!licenseDictionary.ContainsKey(licenseId))
                        licenseDictionary.Add(licenseId, licenseKey);
                }
            }
		
            //Every license present in 'licenseIdsWithDuplicateKeys' will be removed from the table.
            foreach (var licenseIdDuplicate in licenseIdsWithDuplicateKeys)
            {
                DB.ExecuteNonQuery("DELETE FROM htblagentlicenses WHERE [licenseid]=@p1",DB.NewDBParameter("@p1", licenseIdDuplicate));
            }

            return licenseDictionary;
        }

        /// <summary>
        /// Rejects invalid, banned and expired keys with a CustomException before anything is
        /// stored. Otherwise the key is saved, activation is attempted, relay verification is
        /// switched on again when relay is enabled, and the action is logged. The JSON result is
        /// written to the response in every case.
        /// </summary>
        public void AddLicense(License license)
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                if (license.Status == LicenseStatus.InvalidKey)
                {
                    throw new CustomException("This is an invalid Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.");
                }
                if (license.Status == LicenseStatus.Banned)
                {
                    throw new CustomException("This is a blocked Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.");
                }
                if (license.Status == LicenseStatus.ExpiredKey)
                {
                    throw new CustomException("This is an expired Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.");
                }
			
				LicenseSaveKey.AddKey(license);

                // ActivateLicense catches and logs its own failures, so an unreachable licensing
                // API does not stop the rest of the add.
                ActivateLicense(license);

                var agentController = new DalteLorController(new GARTATRO.DAL.DalteLorRepository());
                // SetRelayVerification(true) also raises a DalteLorConfiguration update, so the
                // stored relay change is passed on.
                if (agentController.GetDalteLorRelayConfig().Enabled)
                {
                    agentController.SetRelayVerification(true);
                }

                LoggingController.InsertLogItem(2, @"Added new license key. (Your Ralvorix license).", User.Current());
            }
            catch (Exception ex)
            {
                // A CustomException is only reported through Emsg; other exception types are also
                // written to the error log file. The check uses the exact type, so subclasses of
                // CustomException are logged too.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
            // Written after the try/catch so the client always gets a JSON result, with Error set
            // on failure.
            context.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Tests the key against the cached License, rejects bad statuses and keys that are already
        /// present, inserts the row and sends the new licenseid back to the client.
        /// </summary>
        public void AddAgentLicense(string licenseKey)
        {
            System.Web.UI.Page p = (System.Web.UI.Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            // Read from the cache before the try block; after the insert the License is reloaded
            // and cached again.
            License license = (License) CacheController.GetFromCache(CacheItem.License);

            try
            {
                var licenseValue = license.TestAgentLicense(licenseKey);
                if (licenseValue.Key == LicenseStatus.InvalidKey)
                {
                    throw new CustomException("Invalid key.");
                }
                if (licenseValue.Key == LicenseStatus.Banned)
                {
                    throw new CustomException("Blocked key.");
                }
                if (licenseValue.Key == LicenseStatus.ExpiredKey)
                {
                    throw new CustomException("Expired key.");
                }
                // Through GetAgentLicenseByKey this reload can also delete duplicate rows before
                // the check.
                if (GetAgentLicenseByKey(licenseKey).Count > 0)
                {
                    throw new CustomException("This key is already in use.");
                }

                int id;
                // ExecuteInsert returns the generated licenseid through id, which is sent back as
                // the added row.
                DB.ExecuteInsert("INSERT INTO htblagentlicenses ([key]) VALUES(@p1)", out id, DB.NewDBParameter("@p1", licenseKey));
                string[] result = new string[] { id.ToString() };
                // The value paired with the key's status is kept in the session entry "gogo";
                // EditAgentLicense writes the same entry.
                context.Session["gogo"] = licenseValue.Value;

                //Setup logging
                LoggingController.InsertLogItem(2, "Added new license key. (Agent license).", User.Current());

                // Reloading from the database and caching again makes the cached License include
                // the new agent key.
                license.FillLicenseWithDbData();
                CacheController.SetCacheItem(CacheItem.License, license);

                returnObject.AddedRows.Add(result);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
            p.Response.Write(returnObject.GetJson());
        }

        internal void DeleteAgentKey()
        {
            System.Web.UI.Page p = (System.Web.UI.Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            License license = (License)CacheController.GetFromCache(CacheItem.License);

            try
            {
                // A missing or non-numeric "id" makes int.Parse throw; the error is reported in
                // the JSON result and logged to file.
                int id = int.Parse(context.Request["id"]);
                DB.ExecuteNonQuery("DELETE FROM htblagentlicenses WHERE licenseid=@p1", DB.NewDBParameter("@p1", id));

                // Reloaded and cached again so the cached License no longer counts the deleted
                // key.
                license.FillLicenseWithDbData();
                CacheController.SetCacheItem(CacheItem.License, license);

                returnObject.AddedRows.Add(new string[] { "ok" });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
            p.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Checks for a duplicate key first, leaving out the row being edited, then tests the key's
        /// status, updates the row, reloads the cache, logs the edit and stores the status value in
        /// the session.
        /// </summary>
        internal void EditAgentLicense()
        {
            System.Web.UI.Page t = (System.Web.UI.Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var returnObject = new JsReturnObject();
            var license = (License) CacheController.GetFromCache(CacheItem.License);

            try
            {
                int id = int.Parse(context.Request["id"]);
                var licenseKey = context.Request["licensekey"];
                if (GetDuplicateAgentKey(licenseKey, id).Count > 0)
                {
                    throw new CustomException("This key is already in use.");
                }

                var licenseValue = license.TestAgentLicense(licenseKey);
                // These status failures are thrown as plain Exception, so they are also written to
                // the error log file, unlike the CustomException ones in AddAgentLicense.
                if (licenseValue.Key == LicenseStatus.InvalidKey)
                {
                    throw new Exception("Invalid key.");
                }
                if (licenseValue.Key == LicenseStatus.Banned)
                {
                    throw new Exception("Blocked key.");
                }
                if (licenseValue.Key == LicenseStatus.ExpiredKey)
                {
                    throw new Exception("Expired key.");
                }

                DB.ExecuteNonQuery("UPDATE htblagentlicenses SET [key]=@p1 WHERE licenseid=@p2", DB.NewDBParameter("@p1", licenseKey), DB.NewDBParameter("@p2", id));
                string[] result = new string[] { id.ToString() };

                //Retrieve lic from db and cache it
                license.FillLicenseWithDbData();
                CacheController.SetCacheItem(CacheItem.License, license);

                //Setup logging
                LoggingController.InsertLogItem(2, "Edited agent license key.", User.Current());
                context.Session["gogo"] = licenseValue.Value;

                returnObject.AddedRows.Add(result);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }
            t.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Trusts a cached license that is not AuditScript. Otherwise it rebuilds the license from
        /// the database; if that one is not AuditScript, the cache was empty or held an AuditScript
        /// license, and a debug line records what was cached. The result follows the database
        /// license, and the cache is not updated here.
        /// </summary>
        public bool IsLicenseFilledIn()
        {
            var licenseObject = CacheController.GetFromCache(CacheItem.License);
            if (licenseObject != null && ((License)licenseObject).Edition != LicenseEdition.AuditScript)
            {
                return true;
            }

            License licenseWithDbData = CreateLicenseWithDbData();
            if (licenseWithDbData.Edition != LicenseEdition.AuditScript)
            {
                ErrorLogging.Debug(string.Format("License incorrectly loaded in cache. License info - {0}", licenseObject == null ? "No license cached" : String.Format("License Type: {0} Autogen: {1}", ((License)licenseObject).Edition, ((License)licenseObject).AutoGenerated)));
            }

            return licenseWithDbData.Edition != LicenseEdition.AuditScript;
        }

        public bool IsAutoGenRegFilledIn()
        {
            // True when the registry value exists and holds text other than whitespace.
            return
                !string.IsNullOrWhiteSpace(RegistryController.Read32BitStringFromRegistry(RegistryHive.LocalMachine, AutoGenHashRegPath, AutoGenHashRegKey));
        }

        public void SetAutoGenRegistry(License license)
        {
            // Stores license.Hash in the same registry value that IsAutoGenRegFilledIn and
            // IsAutoGenRegMatching read.
            RegistryController.Write32BitStringToRegistry(RegistryHive.LocalMachine, AutoGenHashRegPath, AutoGenHashRegKey, license.Hash);
        }

        /// <summary>
        /// Each status check stands alone, but a license has one Status, so at most one message is
        /// set; any other status leaves Error false.
        /// </summary>
        public JsReturnObject IsValidLicense(License license)
        {
            var jsReturnObject = new JsReturnObject { Error = false };
            //Check if key is valid
            if (license.Status == LicenseStatus.InvalidKey)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "This is an invalid Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.";
            }
            if (license.Status == LicenseStatus.ExpiredKey)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "This is an expired Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.";
            }
            if (license.Status == LicenseStatus.Banned)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = "This is a blocked Key.\nTo continue, contact <a href='mailto:sales@vendor.example'>sales@vendor.example</a>.";
            }
            return jsReturnObject;
        }

        /// <summary>
        /// Fetches a base URL from the licensing API and appends the orderer's email, the numeric
        /// edition and the expiry date as query values. Returns null when the response has no base
        /// URL or when the call or JSON parsing throws; such failures are logged, not raised.
        /// </summary>
        public string GetActivationUrl(License license)
        {
            var url = "https://api.vendor.example/ls-instances/activationurl?Subscription-Key=YOUR_SUBSCRIPTION_KEY";

            try
            {
                var activationResult = Utils.HttpGet(url);
                var activationResponseBody = JsonConvert.DeserializeObject<GetActivationUrlResponseDto>(activationResult);
                var baseUrl = activationResponseBody.baseURL;
                if (!string.IsNullOrWhiteSpace(baseUrl))
                {
                    // In the "dd/MM/yyyy" format the '/' is the current culture's date separator,
                    // and UrlEncode then escapes it.
                    return $"{baseUrl}?email={HttpUtility.UrlEncode(license.Orderedby)}&type={(int)license.Edition}&expiration={HttpUtility.UrlEncode(license.Validto.ToString("dd/MM/yyyy"))}";
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "Ralvorix API call unsuccessful : activationurl");
            }
            return null;
        }

        /// <summary>
        /// Sends the license key and the installer id from the uninstall registry entry as JSON to
        /// the activation endpoint. The response is not read, and any exception is logged and
        /// swallowed, so callers go on whether or not activation worked.
        /// </summary>
        public void ActivateLicense(License license)
        {
            var url = "https://api.vendor.example/ls-instances/activate?Subscription-Key=YOUR_SUBSCRIPTION_KEY";
            var installId = RegistryController.Read32BitStringFromRegistry(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Ralvorix_is1", "Inno Setup CodeFile: AssetState");
            var payload = new SubmitLicenseRequestDto() { key = license.Key, installid = installId };
            var content = JsonConvert.SerializeObject(payload);

            try
            {
                Utils.HttpPost(url, content);
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "Ralvorix API call unsuccessful : activate");
            }
        }

        public bool IsAutoGenRegMatching(string licenseHash)
        {
            // string.Equals here is ordinal and case-sensitive.
            return RegistryController.Read32BitStringFromRegistry(RegistryHive.LocalMachine, AutoGenHashRegPath, AutoGenHashRegKey).Equals(licenseHash);
        }

        public bool IsTrialPeriod()
        {
            // ExecuteScalar's result is unboxed to int, so AgentsTrialMode must come back as an
            // int; only the value 1 means trial.
            return (int)DB.ExecuteScalar("SELECT AgentsTrialMode FROM tsysconfig") == 1;
        }

        public License CreateLicenseWithKey(string key)
        {
            return new License(key);
        }

        public License CreateLicenseWithDbData()
        {
            // Trims the key from the config repository, builds a License from it and fills the
            // rest from the database.
            var license = new License(Strings.Trim(_configRepository.GetLicenseKey()));
            license.FillLicenseWithDbData();
            return license;
        }
    }
}
