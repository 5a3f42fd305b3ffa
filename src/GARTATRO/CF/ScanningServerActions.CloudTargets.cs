/*
 * Handles the browser requests that add, edit and delete cloud scanning targets: AWS scanning
 * regions, Office 365, Azure subscriptions and Intune. Each Add/Edit action reads form fields from
 * HttpContext.Current, validates them, builds the target model with a schedule from
 * GetscanScheduleFromRequest and saves it through the matching config controller. It then
 * refreshes the cached target list through UpdateController and reloads the credential-mapping
 * cache for that target id. Add/Edit actions catch every exception and report it through a
 * JsReturnObject. The Del* actions take the context as a parameter and let exceptions propagate.
 * Office 365 and Intune targets also create and delete one linked credential.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using GARTATRO.Exceptions;
using System.Data;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.Controllers.Intune;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Office365;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Office365;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
    public static partial class ScanningServerActions
    {
        #region AWS SETTINGS PROPERTIES

        #region AWS scan target settings

        /// <summary>
        /// Saves the edited settings of an existing AWS scanning region and returns the grid row to
        /// display. In this method, regionId holds the scanning-region row id from UniqueInfo, and
        /// service holds the AWS region id chosen in the awsregions field. The credential mapping
        /// is keyed by the former; the region name and icon are looked up with the latter.
        /// </summary>
        public static JsReturnObject EditAwsRegion()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);

                // int.Parse throws on a missing or non-numeric value. The catch block below turns
                // that into an error result, and because the exception is not a CustomException it
                // is also written to the error log.
                int regionId = int.Parse(context.Request["UniqueInfo"]);
                string description = context.Request["description"];
                // Null or whitespace-only descriptions skip the check. Any other description
                // longer than 1000 characters aborts with a CustomException, whose message is sent
                // back to the client without being logged.
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                // A checked HTML checkbox posts "on" and an unchecked one posts nothing, so a
                // missing field reads as disabled. Edit actions read the "enabled" field, while
                // Add actions read "enabledcheck".
                bool enabled = context.Request["enabled"] == "on";
                int service = int.Parse(context.Request["awsregions"]);

                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);

                AwsConfigController.UpdateScanningRegion(new AwsScanningRegion()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    RegionId = service,
                    ScanningRegionId = regionId,
                    Schedule = scanSchedule
                });
                var region = AwsConfigController.GetAwsRegionForRegionId(service);

                // Row columns, in the order the client expects: display name, description, icon,
                // an empty column, and "1" or "0" for the enabled state. Text values are
                // HTML-encoded because they come from user input or the database.
                ret.AddedRows.Add(new string[] {
                    HttpUtility.HtmlEncode(region.Name),
                    HttpUtility.HtmlEncode(description),
                    HttpUtility.HtmlEncode(region.Icon),
                    "",
                    enabled ? "1" : "0"
                }
                    );

                // Reloads the credential-mapping cache entry for this scanning region so it
                // reflects the saved changes.
                CredentialMappingsController.UpdateMapping(
                    CredentialMappingType.Aws, regionId.ToString());

                UpdateController.Update(UpdateItem.AwsScanningRegions);

            }
            catch (Exception e)
            {
                // The check compares the exact type, so an exception of a subclass of
                // CustomException is logged the same way as an unexpected error.
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                // The client's "originalvalue" is returned, HTML-encoded, so the page can restore
                // what was shown before the failed edit.
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;

        }

        /// <summary>
        /// Deletes an AWS scanning region with no local error handling; exceptions go to the
        /// caller. The region is deleted first, then the cached list is refreshed, and finally its
        /// credential mapping is dropped.
        /// </summary>
        private static void DelAwsScanningRegion(HttpContext c)
        {
            int scanningRegionId = int.Parse(c.Request["UniqueInfo"]);
            AwsConfigController.DeleteScanningRegion(scanningRegionId);
            UpdateController.Update(UpdateItem.AwsScanningRegions);
            CredentialMappingsController.RemoveMapping(scanningRegionId.ToString(), CredentialMappingType.Aws);
        }

        #endregion

        #region Office 365 scanning target

        /// <summary>
        /// Creates an Office 365 credential and a scanning target, links the two, and refreshes
        /// both caches. The steps run in this order because the link needs both ids. If a step
        /// fails after the credential insert, the credential row that was already written remains.
        /// </summary>
        private static JsReturnObject AddOffice365Target()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();

            try
            {
                // The encryption algorithm and key hash are read from application state. This cast
                // throws if that entry is missing or holds another type.
                var passwordEncryption = ((CredentialEncryption)context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                var hash = ((CredentialEncryption)context.Application["CredentialEncryption"]).credentialEncryptionHash;

                // Product
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                bool enabled = context.Request["enabledcheck"] == "on";

                // Credential
                string credName = context.Request["credname"].Trim();
                if (!string.IsNullOrWhiteSpace(credName) && credName.Length > 100)
                    throw new CustomException("The allowed max. charachters of the name field is 100.", "");

                string username = context.Request["username"].Trim();
                string password = context.Request["password"].Trim();
                // The password is trimmed first and then encoded with the configured algorithm.
                // Only the encoded value is stored.
                password = passwordEncryption.EncodePassword(password);

                int credId = 0;

                // Check for existing credential                
                DataTable dt = DB.ExecuteDataset("SELECT CredID FROM tsyscredentials WHERE Credname = @name", DB.NewDBParameter("@name", credName));
                if (dt.Rows.Count > 0) 
                    throw new CustomException("This credential name is already in use.", "");

                // Add credential
                DB.ExecuteInsert(
                    @"INSERT INTO tsyscredentials(Username, Credname, Blank, Password, CredType, KeyHash) 
                    VALUES(@login,@name,@blank, @password,@type, @hash)"
                    ,
                    out credId, DB.NewDBParameter("@login", username), DB.NewDBParameter("@name", credName),
                    DB.NewDBParameter("@password", password), DB.NewDBParameter("@blank", 0), DB.NewDBParameter("@type", (int)CredentialType.Office365),
                    DB.NewDBParameter("@hash", !hash.HasValue ? DBNull.Value : (object)hash)
                    );
                LoggingController.InsertLogItem(LogStatus.Success, "Added credential: '" + credName + "'(Credentials)", User.Current());

                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);
                int scanningTargetId = Office365ScanningTargetController.AddScanningTarget(new Office365ScanningTarget()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    Schedule = scanSchedule,
                    ScanNow = true
                });
                // The controller is expected to return the new row id. Any value below 1 is
                // treated as a failed insert.
                if (scanningTargetId < 1) throw new CustomException("A database error occurred.", "");
                // Link credential to server
                Office365ScanningTargetController.AddCredential(scanningTargetId, credId, 1);

                UpdateController.Update(UpdateItem.Office365ScanningTargets);
                // CredentialGroups is refreshed as well as the target list, because a new
                // credential was written directly to the database.
                UpdateController.Update(UpdateItem.CredentialGroups);

                LoggingController.InsertLogItem(LogStatus.Success,
                    "Added Office 365 scanning target. (Scanning targets)", User.Current());

                // this could be improved if the credentialMapping object would be dynamically sorting the items by key, so it doesn't need a complete reload
                CredentialMappingsController.UpdateMapping(CredentialMappingType.Office365, scanningTargetId.ToString());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;
        }

        /// <summary>
        /// Saves the edited settings of an existing Office 365 target. The credential is not
        /// touched. The returned row has an empty name column and a fixed Office 365 icon.
        /// </summary>
        private static JsReturnObject EditOffice365ScanningTarget()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);
                int scanningTargetId = int.Parse(context.Request["UniqueInfo"]);

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                bool enabled = context.Request["enabled"] == "on";

                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);

                Office365ScanningTargetController.UpdateScanningTarget(new Office365ScanningTarget()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    ScanningTargetId = scanningTargetId,
                    Schedule = scanSchedule
                });

                ret.AddedRows.Add(new string[] {
                    "",
                    HttpUtility.HtmlEncode(description),
                    "office365_16.png",
                    "",
                    enabled ? "1" : "0"
                }
                    );

                CredentialMappingsController.UpdateMapping(
                    CredentialMappingType.Office365, scanningTargetId.ToString());

                UpdateController.Update(UpdateItem.Office365ScanningTargets);
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;
        }

        /// <summary>
        /// Deletes an Office 365 target together with its linked credential, found through the
        /// credential-mapping cache. No local error handling is done.
        /// </summary>
        private static void DelOffice365ScanningTarget(HttpContext c)
        {
            int scanningTargetId = int.Parse(c.Request["UniqueInfo"]);

            // Remove credential
            var mapping = CredentialMappingsController.GetCachedCredentialMappings().Where(x => x.Key == ((int)CredentialMappingType.Office365) + "_" + scanningTargetId);
            if (mapping.Any())
            {
                // First remove existing credential
                DB.ExecuteNonQuery("DELETE FROM tsyscredentials WHERE CredID=@CredID", DB.NewDBParameter("@CredID", mapping.First().Value.Credentials.First().Value.CredID));
                LoggingController.InsertLogItem(LogStatus.Delete, "Deleted credential: '" + mapping.First().Value.Credentials.First().Value.Name + "'(Credentials)", User.Current());
                CredentialMappingsController.DeleteCredential(mapping.First().Value.Credentials.First().Value.CredID);
            }

            // Delete scanning target
            Office365ScanningTargetController.DeleteScanningTarget(scanningTargetId);

            UpdateController.Update(UpdateItem.Office365ScanningTargets);

            // The target's mapping entry is dropped last, after the target and the cached list are
            // gone.
            CredentialMappingsController.RemoveMapping(scanningTargetId.ToString(), CredentialMappingType.Office365);
        }

        #endregion

        #region Azure scanning target

        /// <summary>
        /// Creates an Azure scanning target for one subscription. No credential is created here.
        /// The subscription id is stored as the target's Name and is also sent as a filter.
        /// </summary>
        private static JsReturnObject AddAzureTarget()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                // Product
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                var enabled = context.Request["enabledcheck"] == "on";

                
                // The subscription id comes from the "Target" field and must parse as a GUID. A
                // null or empty value fails TryParse and returns the same message.
                var subscriptionId = context.Request["Target"];
                Guid uid;
                if (!Guid.TryParse(subscriptionId, out uid))
                    throw new CustomException("Subscription ID must be a GUID (format xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).", "");

                var scanSchedule = GetscanScheduleFromRequest(context);

                var azureFilters = GetFiltersFromRequest(context, subscriptionId);

                var scanningTarget = new AzureScanningTarget()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    Schedule = scanSchedule,
                    Name = subscriptionId,
                    Filters = azureFilters
                };

                // A returned id below 1 is treated as a failed insert.
                var scanningTargetId = AzureConfigController.AddScanningTarget(scanningTarget);
                if (scanningTargetId < 1)
                    throw new CustomException("A database error occurred.");

                UpdateController.Update(UpdateItem.AzureScanningTargets);
                LoggingController.InsertLogItem(LogStatus.Success, "Added Azure scanning target. (Scanning targets)", User.Current());

                // this could be improved if the credentialMapping object would be dynamically sorting the items by key, so it doesn't need a complete reload
                CredentialMappingsController.UpdateMapping(CredentialMappingType.Azure, scanningTargetId.ToString());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });
            }

            return ret;
        }

        /// <summary>
        /// Builds the Azure filter list: an optional resource-group filter from a comma-separated
        /// field, followed in every case by a filter holding only the subscription id.
        /// </summary>
        private static List<AzureFilter> GetFiltersFromRequest(HttpContext c, string subscriptionId)
        {
            var filters = new List<AzureFilter>();
            // The null-conditional operator yields null when the field is absent, so no
            // resource-group filter is added. An empty string still splits into one empty entry,
            // which gives a resource-group filter with an empty list.
            var resourceGroupNames = c.Request["ResourceGroupFilter"]?.Split(',').ToList();

            if (resourceGroupNames != null && resourceGroupNames.Count > 0)
            {
                // Validate
                if (resourceGroupNames.Any(x => x.Length > 255))
                    throw new CustomException("One of your resource group names exceeds the maximum of 255 characters.");

                var filter = new AzureFilter
                {
                    Filters = resourceGroupNames.Where(x => x.Trim().Length > 0).ToList(),
                    FilterType = AzureFilterType.ResourceGroupName
                };

                filters.Add(filter);
            }

            var filterSubscriptionId = new AzureFilter
            {
                Filters = new List<string> {subscriptionId},
                FilterType = AzureFilterType.Subscription
            };
            filters.Add(filterSubscriptionId);

            return filters;
        }

        /// <summary>
        /// Saves the edited settings, schedule, subscription id and filters of an existing Azure
        /// target. It validates them the same way as AddAzureTarget.
        /// </summary>
        private static JsReturnObject EditAzureScanningTarget()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();

            try
            {
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);
                int targetId = int.Parse(context.Request["UniqueInfo"]);

                string description = context.Request["description"];

                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.");

                bool enabled = context.Request["enabled"] == "on";

                var scanSchedule = GetscanScheduleFromRequest(context);

                var subscriptionId = context.Request["Target"];
                Guid uid;
                if (!Guid.TryParse(subscriptionId, out uid))
                    throw new CustomException("Subscription ID must be a GUID (format xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).");

                var azureFilters = GetFiltersFromRequest(context, subscriptionId);

                var scanningTarget = new AzureScanningTarget()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    ScanningTargetId = targetId,
                    Schedule = scanSchedule,
                    Filters = azureFilters,
                    Name = subscriptionId
                };

                // The display row is built before the update runs. If the update throws, the catch
                // block appends the original value after this row.
                ret.AddedRows.Add(new string[] {
                    subscriptionId,
                    HttpUtility.HtmlEncode(description),
                    "azure16.png",
                    "",
                    enabled ? "1" : "0"
                }
                );

                AzureConfigController.UpdateScanningTarget(scanningTarget);

                UpdateController.Update(UpdateItem.AzureScanningTargets);
                LoggingController.InsertLogItem(LogStatus.Success,
                    string.Format("Edited Azure scanning target (Scanning targets). Information: targetId = {0}, servername = {1}.", targetId, servername),
                    User.Current());

                // this could be improved if the credentialMapping object would be dynamically sorting the items by key, so it doesn't need a complete reload
                CredentialMappingsController.UpdateMapping(CredentialMappingType.Azure, targetId.ToString());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;
        }

        /// <summary>
        /// Deletes an Azure target, refreshes the cached list and drops its mapping. No credential
        /// is deleted, because Azure targets are added without one.
        /// </summary>
        private static void DelAzureScanningTarget(HttpContext c)
        {
            int scanningTargetId = int.Parse(c.Request["UniqueInfo"]);

            AzureConfigController.DeleteScanningTarget(scanningTargetId);

            UpdateController.Update(UpdateItem.AzureScanningTargets);

            CredentialMappingsController.RemoveMapping(scanningTargetId.ToString(), CredentialMappingType.Azure);
        }

        #endregion

        #region Intune scanning target

        /// <summary>
        /// Creates an Intune credential and then a scanning target linked to it. The credential is
        /// added first because the link needs its id.
        /// </summary>
        private static JsReturnObject AddIntuneTarget()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                // Product
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                bool enabled = context.Request["enabledcheck"] == "on";

                // Credential
                string username = context.Request["username"].Trim();
                // The username must pass General.IsValidEmail, and the application id below must
                // pass General.IsValidGuid. Failing either check returns a user-facing message.
                if (!General.IsValidEmail(username))
                    throw new CustomException("Username must be an email address.", "");
                
                string credName = context.Request["credname"].Trim();
                if (!string.IsNullOrWhiteSpace(credName) && credName.Length > 100)
                    throw new CustomException("The allowed max. charachters of the name field is 100.", "");
                
                string password = context.Request["password"].Trim();

                string applicationId = context.Request["applicationId"].Trim();
                if (!General.IsValidGuid(applicationId))
                    throw new CustomException("Application ID must be a GUID (format xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).", "");

                var passwordEncryption =
                    ((CredentialEncryption) context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                var hash =
                    ((CredentialEncryption) context.Application["CredentialEncryption"]).credentialEncryptionHash;
                
                password = passwordEncryption.EncodePassword(password);

                // The application id is stored with the credential, along with the encoded
                // password and the key hash from application state.
                int credId = CredentialController.AddCredential(credName, username, password, false, CredentialType.Intune,
                    false, hash, applicationId);
                LoggingController.InsertLogItem(LogStatus.Success, "Added credential: '" + credName + $"' with id {credId} (Credentials)", User.Current());

                // Add target
                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);

                var intuneScanningTarget = new IntuneScanningTarget()
                {
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    Schedule = scanSchedule
                };
                int scanningTargetId = IntuneConfigController.AddScanningTarget(intuneScanningTarget);

                // A returned id below 1 is treated as a failed insert. The credential added above
                // is already stored at that point.
                if (scanningTargetId < 1)
                    throw new CustomException("A database error occurred.", "");
                IntuneConfigController.AddCredentialToScanningTarget(scanningTargetId, credId, 1);

                UpdateController.Update(UpdateItem.IntuneScanningTargets);

                LoggingController.InsertLogItem(LogStatus.Success,
                    "Added Intune scanning target. (Scanning targets)", User.Current());
                // this could be improved if the credentialMapping object would be dynamically sorting the items by key, so it doesn't need a complete reload
                CredentialMappingsController.UpdateMapping(CredentialMappingType.Intune, scanningTargetId.ToString());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;
        }

        /// <summary>
        /// Saves the edited settings of an existing Intune target. The first display column is the
        /// name of the credential linked to the target, which is looked up before the update.
        /// </summary>
        private static JsReturnObject EditIntuneScanningTarget()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();

            try
            {
                string servername = HttpUtility.UrlDecode(context.Request["servername"]);
                int scanningTargetId = int.Parse(context.Request["UniqueInfo"]);

                string description = context.Request["description"];
                if (!string.IsNullOrWhiteSpace(description) && description.Length > 1000)
                    throw new CustomException("The allowed max. charachters of the description field is 1000.", "");
                bool enabled = context.Request["enabled"] == "on";

                ScanSchedule scanSchedule = GetscanScheduleFromRequest(context);

                var intuneScanningTarget = new IntuneScanningTarget()
                {
                    Id = scanningTargetId,
                    Servername = servername,
                    Description = description,
                    Enabled = enabled,
                    Schedule = scanSchedule
                };

                // Read separately because the request does not carry the credential name and this
                // edit does not change it.
                var credName = IntuneConfigController.GetCredentialNameFromLinkedCredential(scanningTargetId);

                ret.AddedRows.Add(new string[] {
                    HttpUtility.HtmlEncode(credName),
                    HttpUtility.HtmlEncode(description),
                    "intune16.png",
                    "",
                    enabled ? "1" : "0"
                }
                );

                IntuneConfigController.UpdateScanningTarget(intuneScanningTarget);

                UpdateController.Update(UpdateItem.IntuneScanningTargets);
                LoggingController.InsertLogItem(LogStatus.Success,
                    string.Format("Edited Intune scanning target (Scanning targets). Information: targetId = {0}, servername = {1}.", scanningTargetId, servername),
                    User.Current());

                // this could be improved if the credentialMapping object would be dynamically sorting the items by key, so it doesn't need a complete reload
                CredentialMappingsController.UpdateMapping(CredentialMappingType.Intune, scanningTargetId.ToString());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException)) ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(context.Request["originalvalue"]) });

            }

            return ret;
        }

        /// <summary>
        /// Deletes an Intune target and its linked credential. This follows the same order as the
        /// Office 365 delete, but it removes the credential through CredentialController and not
        /// with direct SQL.
        /// </summary>
        private static void DeleteIntuneScanningTarget(HttpContext c)
        {
            int scanningTargetId = int.Parse(c.Request["UniqueInfo"]);

            // Remove credential
            var mappings = CredentialMappingsController.GetCachedCredentialMappings().Where(x => x.Key == ((int)CredentialMappingType.Intune) + "_" + scanningTargetId).ToList();

            if (mappings.Any())
            {
                int credentialId = mappings.First().Value.Credentials.First().Value.CredID;
                CredentialController.DeleteCredential(credentialId);
                LoggingController.InsertLogItem(LogStatus.Delete, "Deleted credential: '" + mappings.First().Value.Credentials.First().Value.Name + $" with id {credentialId} '(Credentials)", User.Current());
                CredentialMappingsController.DeleteCredential(credentialId);
            }

            // Delete scanning target
            IntuneConfigController.DeleteScanningTarget(scanningTargetId);

            UpdateController.Update(UpdateItem.IntuneScanningTargets);

            CredentialMappingsController.RemoveMapping(scanningTargetId.ToString(), CredentialMappingType.Intune);
        }

        #endregion

        #endregion

        /// <summary>
        /// Builds a ScanSchedule from the schedule form fields. Day1 through Day7 map to the
        /// Monday-through-Sunday checkboxes (chMon..chSun), and each day's start time comes from
        /// txtMon..txtSun.
        /// </summary>
        private static ScanSchedule GetscanScheduleFromRequest(HttpContext c)
        {
            bool Day1, Day2, Day3, Day4, Day5, Day6, Day7;
            Day1 = c.Request["chMon"] == "on";
            Day2 = c.Request["chTue"] == "on";
            Day3 = c.Request["chWed"] == "on";
            Day4 = c.Request["chThu"] == "on";
            Day5 = c.Request["chFri"] == "on";
            Day6 = c.Request["chSat"] == "on";
            Day7 = c.Request["chSun"] == "on";

            // Every time field is parsed even when its day is unchecked. A missing field throws a
            // NullReferenceException, and text without a colon throws when index 1 is read.
            var day1B = c.Request["txtMon"].Split(':');
            var day2B = c.Request["txtTue"].Split(':');
            var day3B = c.Request["txtWed"].Split(':');
            var day4B = c.Request["txtThu"].Split(':');
            var day5B = c.Request["txtFri"].Split(':');
            var day6B = c.Request["txtSat"].Split(':');
            var day7B = c.Request["txtSun"].Split(':');

            // An empty or missing recurrence value counts as 0. A non-numeric value throws a
            // FormatException.
            int waittime = int.Parse(string.IsNullOrEmpty(c.Request["txtRecurr"]) ? "0" : c.Request["txtRecurr"]);
            // minutes
            bool minhourip = (c.Request["minhourip"] ?? "") == "Minutes";

            bool recurring = (c.Request["chRecurring"] ?? "") == "on";

            ScanSchedule scheduleItem = new ScanSchedule()
            {
                Day1 = Day1,
                Day2 = Day2,
                Day3 = Day3,
                Day4 = Day4,
                Day5 = Day5,
                Day6 = Day6,
                Day7 = Day7,
                Day1Time = new DateTime(1900, 1, 1, int.Parse(day1B[0]), int.Parse(day1B[1]), 0),
                Day2Time = new DateTime(1900, 1, 1, int.Parse(day2B[0]), int.Parse(day2B[1]), 0),
                Day3Time = new DateTime(1900, 1, 1, int.Parse(day3B[0]), int.Parse(day3B[1]), 0),
                Day4Time = new DateTime(1900, 1, 1, int.Parse(day4B[0]), int.Parse(day4B[1]), 0),
                Day5Time = new DateTime(1900, 1, 1, int.Parse(day5B[0]), int.Parse(day5B[1]), 0),
                Day6Time = new DateTime(1900, 1, 1, int.Parse(day6B[0]), int.Parse(day6B[1]), 0),
                Day7Time = new DateTime(1900, 1, 1, int.Parse(day7B[0]), int.Parse(day7B[1]), 0),
                Waittime = waittime,
                Minutes = minhourip,
                Recurring = recurring
            };
            // All callers invoke this method inside their try block, so any parse error here ends
            // up as an error result.
            return scheduleItem;
        }
        
    }
}
