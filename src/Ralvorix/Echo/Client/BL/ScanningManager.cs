/*
 * Runs one agent cycle in a fixed order. It stamps the ini settings with version, machine name and
 * asset id, then builds a sender over the server list. It stops unless the server reports the
 * asset enabled, applies the server's config, and fetches an installer when one is needed. It
 * scans only when forced, when a full rescan is asked for, or when a trigger is due, then
 * serializes the result to XML, zips it and sends it. iniSettings is changed in place, and every
 * early return gives null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Ralvorix.Echo.Client.BL.OsDetection;
using Ralvorix.Echo.Client.BL.Scanning;
using Ralvorix.Echo.Client.BL.Scanning.Windows;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;
using Ralvorix.Echo.Shared.Tools;
using Ralvorix.Scanning.DataSource;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Echo.Client.BL
{
    /// <summary>
    /// One pass of the agent: asks the server for the asset's status and its group config, checks
    /// for an update, scans this computer when a trigger is due and sends the packed scan.
    /// </summary>
    public class ScanningManager : IScanningManager
    {
        private static readonly IFileSystem FileSys = new FileSystem();
        private readonly IConfigSettingsProvider _configSettingsProvider = new ConfigSettingsProvider();
        private readonly ICommunicationFactory _communicationFactory = new CommunicationFactory();
        private readonly IUpdateHelper _updateHelper = new UpdateHelper();

        public IComputerScanResult ExecuteScan(IAppSettingsClient appSettings, EchoIniInfo iniSettings,
            IIniFileManager iniFileManager)
        {
            if (!iniSettings.Enabled)
            {
                Log.Info("Agent is disabled in its ini file.");
                return null;
            }
            var os = new OperatingSystemDetector().GetOperatingSystem().Os;
            var version = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion;
            iniSettings.Version = version;
            iniSettings.ComputerName = Environment.MachineName;
            iniSettings.Status = UpdateStatus.Running;
            // A new asset id is made only when none is set yet. It is stored on iniSettings before
            // the sender is created, so the sender receives the same id.
            if (iniSettings.AssetId == Guid.Empty)
            {
                iniSettings.AssetId = Guid.NewGuid();
            }

            var configSettings = _configSettingsProvider.LoadConfigFromFile();
            // The server of the ini file comes first, then the servers of the group config.
            if (!string.IsNullOrEmpty(iniSettings.Url) && !configSettings.UrlList.Contains(iniSettings.Url))
            {
                configSettings.UrlList.Insert(0, iniSettings.Url);
            }
            var comm = _communicationFactory.CreateCommunication(configSettings, iniSettings.AgentKey, iniSettings.AssetId,
                GetRelayUrl(appSettings, iniSettings), os, appSettings.RelayOnly);
            comm.AssetId = iniSettings.AssetId;

            // Any status other than Enabled ends the cycle with no config, update or scan.
            var status = comm.GetAssetStatus();
            if (status != AssetStatus.Enabled)
            {
                Log.Info($"Asset {iniSettings.AssetId} is {status}: no scan is sent.");
                return null;
            }

            var configFile = comm.GetConfigFile();
            // The agent key is replaced only when a config came back, UpdateConfigSettings applied
            // it, and it carries a non-empty key.
            if (!string.IsNullOrEmpty(configFile) && _configSettingsProvider.UpdateConfigSettings(configSettings, configFile)
                && configSettings.AgentKey != Guid.Empty)
            {
                iniSettings.AgentKey = configSettings.AgentKey;
            }

            // The installer is requested only when ClientNeedsUpdate says so for the configured
            // and running versions. An empty one is not saved, and the scan goes on either way.
            if (_updateHelper.ClientNeedsUpdate(configSettings.DalteLorVersion, version))
            {
                var installer = comm.UpdateClient(version);
                if (installer.Length > 0 && _updateHelper.SaveInstaller(installer, FileSys))
                {
                    Log.Info("Agent update saved.");
                }
            }

            // Any one of the three reasons is enough. For example, ForceScan false, no rescan
            // asked for and no trigger due gives null before any scanning.
            if (!iniSettings.ForceScan && !configSettings.NeedsFullRescan && !IsScanDue(configSettings, iniSettings.LastScan))
            {
                Log.Verbose("No scan due.");
                return null;
            }

            IInventoryComputer computer = new InventoryFactory().GetInventoryComputer(configSettings, iniSettings.DebugLogging);
            if (computer == null)
            {
                return null;
            }
            Log.Info("Scanning this computer...");
            var result = computer.ScanComputer(new LocalDataSource(iniSettings.SudoPass), iniSettings.DebugLogging);
            result.DalteLorVersion = version;
            // LastScan is set before sending, so a failed send still counts as a scan for
            // IsScanDue. ForceScan is cleared here too.
            iniSettings.LastScan = DateTime.Now;
            iniSettings.ForceScan = false;

            if (comm.CreateAndSendScan(FileSys.Zip(ToXml(result))))
            {
                iniSettings.LastSent = DateTime.Now;
                Log.Info("Scan sent.");
            }
            return result;
        }

        /// <summary>
        /// A first scan is always due; after it, a scan is due once any trigger's next run after
        /// the last scan has come.
        /// </summary>
        private static bool IsScanDue(IConfigSettings configSettings, DateTime? lastScan)
        {
            // Each trigger's next run is computed from the last scan. With an empty trigger list,
            // only the first scan is ever due, unless a scan is forced or a rescan is asked for.
            return !lastScan.HasValue ||
                   configSettings.TriggersList.Any(x => new TriggerSchedule(x).GetNextSchedule(lastScan.Value) <= DateTime.Now);
        }

        /// <summary>
        /// Precedence: a non-blank OverrideRelayUrl first, then RelayAccUrl when UseRelayAccUrl is
        /// set, then RelayPrd2Url when UseRelayPrd2Url is set, and otherwise RelayUrl.
        /// </summary>
        private static string GetRelayUrl(IAppSettingsClient appSettings, EchoIniInfo iniSettings)
        {
            if (!string.IsNullOrWhiteSpace(iniSettings.OverrideRelayUrl)) return iniSettings.OverrideRelayUrl;
            if (iniSettings.UseRelayAccUrl) return appSettings.RelayAccUrl;
            return iniSettings.UseRelayPrd2Url ? appSettings.RelayPrd2Url : appSettings.RelayUrl;
        }

        private static string ToXml(IComputerScanResult result)
        {
            // The data contract serializer, as the results keep lists (LinkedList) that the
            // XmlSerializer cannot write.
            using (var writer = new StringWriter())
            using (var xml = XmlWriter.Create(writer))
            {
                // The serializer is built for the runtime type, so the members of the concrete
                // result class are written, not only those of the interface.
                new DataContractSerializer(result.GetType()).WriteObject(xml, result);
                xml.Flush();
                return writer.ToString();
            }
        }
    }
}
