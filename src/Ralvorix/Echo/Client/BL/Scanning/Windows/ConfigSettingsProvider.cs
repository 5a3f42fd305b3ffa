/*
 * Reads agent configuration through ConfigManager and copies it into an IConfigSettings object.
 * LoadConfigFromFile gets a string from the manager and hands it to UpdateConfigSettings.
 * UpdateConfigSettings parses it into items, rejects sets without a General item, saves the
 * config, clears the five lists and sends each item to ProcessConfigItem by type. Any exception on
 * that path is logged and turned into a false result, which can leave a partly filled settings
 * object. If no trigger was loaded, a daily auto-update trigger is added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;
// ReSharper disable StringLiteralTypo

namespace Ralvorix.Echo.Client.BL.Scanning.Windows
{
    public class ConfigSettingsProvider : IConfigSettingsProvider
    {
        /// <summary>
        /// One manager per provider instance, used for parsing, saving and loading.
        /// </summary>
        private readonly ConfigManager _configManager;

        public ConfigSettingsProvider()
        {
            _configManager = new ConfigManager();
        }

        public bool UpdateConfigSettings(IConfigSettings configSettings, string configfile)
        {
            var result = true;
            try
            {
                List<DalteLorConfigItem> items = _configManager.FromXml(configfile);
                // The exception is caught below, so an input with no General item returns false
                // before anything is saved or cleared.
                if (!IsValidConfig(items))
                    throw new ApplicationException("Cannot load file. Unsupported format.");
                
                // Runs only after validation passes, and before any item is processed, so a later
                // item failure still leaves the config saved.
                _configManager.SaveConfigToFile(configfile); //save config, even if there are errors

                // Clearing first keeps repeated calls from piling up entries; the scalar fields
                // such as AgentKey are not reset and keep old values when their key is absent.
                ClearList(configSettings);

                //Load list entries
                foreach (DalteLorConfigItem item in items)
                {
                    // If one item throws, the rest are skipped and the lists hold only the items
                    // processed before it.
                    ProcessConfigItem(configSettings, item);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace.
                Log.Warning("Error while updating agent settings: " + ex.Message);
                result = false;
            }
            return result;
        }

        private bool IsValidConfig(List<DalteLorConfigItem> configItems)
        {
            // An empty list yields false.
            return configItems.Any(i => i.Type == ConfigItemType.General);
        }


        public IConfigSettings LoadConfigFromFile()
        {
            var settingsProvider = new ConfigSettings();

            //copy all existing config settings to our local ConfigSettings object.
            var cfgFile = _configManager.LoadConfigFromFile();
            // A null or empty string skips the update, leaving a default-constructed settings
            // object.
            if (!string.IsNullOrEmpty(cfgFile))
            {
                UpdateConfigSettings(settingsProvider, cfgFile);
            }

            // Also reached when the update failed before any trigger was added.
            if (settingsProvider.TriggersList.Count == 0)
            {
                // 24*60*60*1000*10000 = 864,000,000,000, which equals TimeSpan.TicksPerDay, so the
                // interval is one day in ticks; the start is today's local midnight.
                settingsProvider.TriggersList.Add(new Trigger()
                {
                    ScheduleName = Constants.AUTOUPDATE_TRIGGER,
                    ExecutionMode = ExecutionMode.Daily,
                    Interval = 24L*60*60*1000*10000,
                    WeekDays = 0,
                    MonthDays = 0,
                    StartDateTime = DateTime.Now.Date,
                });
            }

            return settingsProvider;
        }

        //Clears all of our lists
        private static void ClearList(IConfigSettings configSettings)
        {
            configSettings.FileList.Clear();
            configSettings.SerialsList.Clear();
            configSettings.RegistryList.Clear();
            configSettings.TriggersList.Clear();
            configSettings.UrlList.Clear();
        }

        public void ProcessConfigItem(IConfigSettings configSettings, DalteLorConfigItem configItem)
        {
            // Null items and items with no settings are ignored; the cases below that index
            // Settings[0] rely on this check.
            if (configItem == null || configItem.Settings.Count == 0)
                return;

            switch (configItem.Type)
            {
                case ConfigItemType.General:
                    // A missing key gives null and leaves the field unchanged; a malformed value
                    // makes Guid.Parse throw and aborts the whole update.
                    var keyValue = configItem.Settings.FirstOrDefault(actualItem => actualItem.Key == "AgentKey")?.Value;
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                      
                        configSettings.AgentKey = Guid.Parse(keyValue);
                    }

                    var retrySendAttempts = configItem.Settings.FirstOrDefault(actualItem => actualItem.Key == "RetrySendAttempts")?.Value;
                    if (!string.IsNullOrEmpty(retrySendAttempts))
                    {
                        configSettings.RetrySendAttempts = int.Parse(retrySendAttempts);
                    }
                    var retrySendTime = configItem.Settings.FirstOrDefault(actualItem => actualItem.Key == "RetrySendTime")?.Value;
                    if (!string.IsNullOrEmpty(retrySendTime))
                    {
                        configSettings.RetrySendTime = int.Parse(retrySendTime);
                    }
                    // Unlike the other fields, this one is set even when the key is absent,
                    // becoming null.
                    configSettings.DalteLorVersion = configItem.Settings.FirstOrDefault(actualItem => actualItem.Key == "DalteLorVersion")?.Value;
                    var settingValue = configItem.Settings.FirstOrDefault(actualItem => actualItem.Key == "LastChanged")?.Value;
                    if (!string.IsNullOrEmpty(settingValue))
                    {
                        // Parsed with the invariant culture, so the result does not depend on the
                        // machine's locale.
                        configSettings.LastChanged = DateTime.Parse(settingValue, CultureInfo.InvariantCulture);
                    }
                    
                    break;
                case ConfigItemType.Url:
                    // Url and FileInfo items use only the first setting's value, whatever its key.
                    configSettings.UrlList.Add(configItem.Settings[0].Value);
                    break;
                case ConfigItemType.FileInfo:
                    configSettings.FileList.Add(new ScanFile {FileName = configItem.Settings[0].Value});
                    break;
                case ConfigItemType.RegistryKey:
                    // First throws when any of the three keys is missing, which aborts the update
                    // through the catch in UpdateConfigSettings.
                    configSettings.RegistryList.Add(new ScanRegistry
                    {
                        Rootkey = configItem.Settings.First(actualItem => actualItem.Key == "Root").Value,
                        KeyName = configItem.Settings.First(actualItem => actualItem.Key == "Key").Value,
                        ValueName = configItem.Settings.First(actualItem => actualItem.Key == "Value").Value
                    });
                    break;
                case ConfigItemType.SerialKey:
                    // Variations is true only when the text is exactly "1"; any other text, such
                    // as "true", gives false.
                    configSettings.SerialsList.Add(new ScanSerials
                    {
                        Product = configItem.Settings.First(actualItem => actualItem.Key == "Product").Value,
                        Regkey = configItem.Settings.First(actualItem => actualItem.Key == "RegKey").Value,
                        SerialID = configItem.Settings.First(actualItem => actualItem.Key == "SerialID").Value,
                        Value = configItem.Settings.First(actualItem => actualItem.Key == "Value").Value,
                        Variations = configItem.Settings.First(actualItem => actualItem.Key == "Variations").Value == "1"
                    });
                    break;
                case ConfigItemType.Trigger:
                    TriggerType triggerType;
                    // The parse result is ignored; on failure triggerType keeps the enum's default
                    // value and is handled as that value.
                    Enum.TryParse(configItem.Settings.First(actualItem => actualItem.Key == "Type").Value, out triggerType);
                    // Only Timed and TimedEvent create triggers; values other than these and Event
                    // are skipped without error.
                    if (triggerType == TriggerType.Timed || triggerType == TriggerType.TimedEvent)
                    {
                        ExecutionMode executionMode;
                        // An unparsable ExecMode leaves the enum's default value.
                        Enum.TryParse(configItem.Settings.First(actualItem => actualItem.Key == "ExecMode").Value, out executionMode);
                        configSettings.TriggersList.Add(new Trigger
                        {
                            Type = triggerType,
                            ScheduleName = configItem.Settings.First(actualItem => actualItem.Key == "Name").Value,
                            StartDateTime = DateTime.Parse(configItem.Settings.First(actualItem => actualItem.Key == "Start").Value, CultureInfo.InvariantCulture),
                            Interval = Int64.Parse(configItem.Settings.First(actualItem => actualItem.Key == "Interval").Value),
                            WeekDays = Int32.Parse(configItem.Settings.First(actualItem => actualItem.Key == "WeekDays").Value),
                            MonthDays = Int32.Parse(configItem.Settings.First(actualItem => actualItem.Key == "MonthDays").Value),
                            ExecutionMode = executionMode
                        });
                    }
                    else if (triggerType == TriggerType.Event)
                    {
                        // Caught by UpdateConfigSettings, so an Event trigger makes the update
                        // return false and drops all later items.
                        throw new Exception("Unsupported trigger type: ");    
                    }
                    break;
                default:
                    //no default behaviour
                    break;
            }
        }
    }
}
