/*
 * Collects a Windows machine's hardware, software, security and log inventory, mostly through WMI
 * queries, into a WindowsScanResult. ScanComputer first runs the Hyper-V probe and the
 * failover-cluster scan one after the other, because their outcome decides whether the PowerShell
 * log scans run. It then runs the per-section query methods in parallel, with at most four at a
 * time, and each one adds its list to a shared dictionary keyed by Section. Most query methods
 * pick their WQL columns or filters from the OS-version flags on the WindowsScan passed to the
 * constructor. SectionNeedsUpdate is a separate static helper that compares a section's XML with a
 * compressed copy cached on disk.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using System.Threading.Tasks;
using Ralvorix.Echo.Server.Wrappers.HyperV;
using Ralvorix.Scanning.Wmi;
using Ralvorix.Service.Domain.HyperV;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Shared.Tools;
using Ralvorix.Scanning.PowerShell;
using Ralvorix.Service.Utilities;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.DataSource;
using Ralvorix.Service.Domain.WindowsCluster;
using Microsoft.Win32;
using static WmiHelper;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public partial class WindowsInventoryComputer : IInventoryComputer
    {
        #region members
        /// <summary>
        /// Basic scan of the target machine. It supplies the OS-version flags, Computername and
        /// bias read by the query methods, it is passed to every GetWmi call, and ScanComputer
        /// stores it as the result's BasicScan.
        /// </summary>
        private readonly WindowsScan _c;
        private readonly IConfigSettings _assetconfig;

        #endregion

        #region constructors
        /// <summary>
        /// Only stores both arguments, so no WMI or file access happens until a scan method is
        /// called.
        /// </summary>
        public WindowsInventoryComputer(WindowsScan computerScan, IConfigSettings assetconfig)
        {
            _c = computerScan;
            _assetconfig = assetconfig;
        }
        #endregion

        #region properties
        /// <summary>
        /// Shared by every instance and used only by SectionNeedsUpdate to write the compressed
        /// cache file.
        /// </summary>
        private static readonly IFileSystem FileSys = new FileSystem();
        #endregion

        #region public methods
        /// <summary>
        /// Returns true when the given section's XML differs from the copy cached on disk, and
        /// refreshes that copy as a side effect. A second call with the same XML returns false,
        /// because the first call already wrote it. Any I/O or decode error is treated as changed,
        /// so a failure never suppresses an update.
        /// </summary>
        public static bool SectionNeedsUpdate(string currentXml, string section)
        {
            try
            {
                // The cache lives beside the executable, so each install keeps its own copy. A
                // section named "OS" maps to BaseDirectory\XmlSection\OS.cy.
                var sectionDir = AppDomain.CurrentDomain.BaseDirectory + "XmlSection\\";
                var sectionPath = sectionDir + section + ".cy";

                if (File.Exists(sectionPath))
                {
                    // The stored bytes are decompressed back to text and compared as exact
                    // strings, so any difference, even whitespace, counts as a change.
                    if (MyStrings.DecodeCompressedStream(new MemoryStream(File.ReadAllBytes(sectionPath))) != currentXml)
                    {
                        // Writing before returning true means the next call with the same XML
                        // finds a match and returns false.
                        File.WriteAllBytes(sectionPath, FileSys.Zip(currentXml));
                        return true;
                    }

                    return false;
                }

                // The first call for a section lands here. CreateDirectory does nothing if the
                // folder already exists, so it is harmless when only the file is missing.
                Directory.CreateDirectory(sectionDir);
                File.WriteAllBytes(sectionPath, FileSys.Zip(currentXml));
                return true;
            }
            catch (System.Exception)
            {
                // An unreadable, corrupt or unwritable cache reports an update every time rather
                // than hiding changes.
                return true;
            }
        }


        #region cluster
        /// <summary>
        /// Reads cluster-related event log entries for the local machine through PowerShell,
        /// starting from the current local time. It copies each entry's nested NtlogMessage.Message
        /// into MessageContent so callers can read the text flat.
        /// </summary>
        public List<WindowsClusterLog> ScanWindowsClusterLogs(ref List<string> scanningErrors)
        {
            List<WindowsClusterLog> logs = null;
            try
            {
                PowerShellManager scanner = new PowerShellManager();
                // scanningErrors is handed to the PowerShell scanner, so errors it records appear
                // in the caller's list.
                logs = scanner.ScanWindowsClusterHyperVLog(System.Environment.MachineName, null, System.DateTime.Now, null, scanningErrors).ToList();
                if (logs != null)
                {
                    foreach (WindowsClusterLog log in logs)
                    {
                        // An entry whose NtlogMessage is null throws here. The catch below then
                        // returns the already assigned list, with MessageContent filled only for
                        // the entries before it.
                        log.MessageContent = log.NtlogMessage.Message;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and not rethrown, so ScanComputer continues with null
                // cluster logs.
                Log.Error("Failed to scan Windows cluster logs! Error: " + ex.Message);
            }

            // Null when the PowerShell call itself failed. ScanComputer checks for this before
            // storing the value.
            return logs;
        }
        #endregion cluster

        #region hyperv
        /// <summary>
        /// Same pattern as ScanWindowsClusterLogs, applied to Hyper-V event log entries.
        /// ScanComputer calls it only when the Hyper-V WMI probe found a working namespace.
        /// </summary>
        public List<HyperVLog> ScanHyperVLogs(ref List<string> scanningErrors)
        {
            List<HyperVLog> logs = null;
            try
            {
                PowerShellManager scheduledTasksScanner = new PowerShellManager();
                // Errors reported by the scanner go into the caller's scanningErrors list through
                // the shared reference.
                logs = scheduledTasksScanner.ScanHyperVLogs(System.Environment.MachineName, null, System.DateTime.Now, null, scanningErrors).ToList();
                if (logs != null)
                {
                    foreach (HyperVLog log in logs)
                    {
                        // A null NtlogMessage throws and is caught below, leaving later entries
                        // without MessageContent.
                        log.MessageContent = log.NtlogMessage.Message;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logged and swallowed, so a Hyper-V log failure does not stop the rest of the
                // inventory.
                Log.Error("Failed to scan Hyper-V Log! Error: " + ex.Message);
            }

            return logs;
        }
        #endregion hyperv



        /// <summary>
        /// Builds the full inventory result for the local machine. The steps run in order: Hyper-V
        /// probe, Hyper-V logs, cluster info and logs, then the parallel WMI sections. An exception
        /// at any step is logged, and the result returns with whatever was gathered before it. The
        /// dataSource and debugLogging parameters are not read in this method.
        /// </summary>
        public IComputerScanResult ScanComputer(DataSource dataSource = null, bool debugLogging = false)
        {
            var scanResult = new WindowsScanResult
            {
                BasicScan = _c
            };

            // Shared by all the parallel actions below, and handed to the result even when the
            // scan fails part-way.
            var wmiResults = new Dictionary<Section, List<ScanCollection>>();

            try
            {
                // PacketPrivacy asks WMI to sign and encrypt traffic. This scope and these options
                // are used only for the cluster scan; the section queries go through GetWmi with
                // their own namespace strings.
                var opts = new ConnectionOptions
                {
                    Authentication = AuthenticationLevel.PacketPrivacy
                };
                var scope = new ManagementScope("\\root\\cimv2", opts);
                WmiSqlServerManager sqlManager = new WmiSqlServerManager();

                var scanningErrors = new List<string>();

                // Runs before Parallel.Invoke because three of the parallel actions read this
                // dictionary. It is empty when Hyper-V WMI is unavailable, in which case no
                // Hyper-V sections are added.
                var hyperVManager = GetHyperVManager();
                var hyperVLogs = new List<HyperVLog>();
                // A non-empty dictionary means the virtualization namespace answered, so only then
                // is the PowerShell Hyper-V log scan attempted.
                if (hyperVManager.Keys.Count > 0)
                {
                    hyperVLogs = ScanHyperVLogs(ref scanningErrors);
                }
                // Keeps the empty list set above when the log scan returned null, instead of
                // overwriting it with null.
                if (hyperVLogs != null) scanResult.HyperVLogs = hyperVLogs;

                WmiWindowsClusterNodeManager clusterScanner = new WmiWindowsClusterNodeManager();
                WindowsCluster clusterInfo = null;
                List<WindowsClusterLog> clusterLogs = null;
                // A null result means the machine is not treated as a cluster node, and the
                // cluster log scan is skipped.
                clusterInfo = clusterScanner.ScanWindowsCluster(scope, opts);
                if (clusterInfo != null)
                {
                    scanResult.WindowsClusters.Add(clusterInfo);
                    // The same scanningErrors list collects errors from both the Hyper-V and the
                    // cluster PowerShell scans.
                    clusterLogs = ScanWindowsClusterLogs(ref scanningErrors);
                    if (clusterLogs != null) scanResult.WindowsClusterLogs = clusterLogs;
                }

                // Each action adds one distinct Section key, so no key is added twice. Some
                // methods return null on older OS versions, and that null is stored as the
                // section's value. If any action throws, Parallel.Invoke finishes the others and
                // then raises an AggregateException, which the catch below logs. Sections that
                // were already added stay in the dictionary.
                Parallel.Invoke(
                        new ParallelOptions { MaxDegreeOfParallelism = 4 },
                        () => wmiResults.Add(Section.ANTIVIRUS, GetAvData()),
                        () => wmiResults.Add(Section.MSSYSTEMINFORMATION, GetMsSystemInformationData()),
                        () => wmiResults.Add(Section.DISKPARTITION, GetDiskPartitionData()),
                        () => wmiResults.Add(Section.DISPLAYCONF, GetDisplayConfData()),
                        () => wmiResults.Add(Section.DISPLAYCONTRCONF, GetDisplayContrConfData()),
                        () => wmiResults.Add(Section.ENCRYPTABLEVOLUME, GetEncryptableVolumeData()),
                        () => wmiResults.Add(Section.EVENTLOG, GetEventlogData()),
                        () => wmiResults.Add(Section.FEATURES, GetWindowsFeatureData()),
                        () => { if (hyperVManager.ContainsKey(Section.HYPERV)) wmiResults.Add(Section.HYPERV, hyperVManager[Section.HYPERV]); },
                        () => { if (hyperVManager.ContainsKey(Section.HYPERVETHERNET)) wmiResults.Add(Section.HYPERVETHERNET, hyperVManager[Section.HYPERVETHERNET]); },
                        () => { if (hyperVManager.ContainsKey(Section.HYPERVMEMORY)) wmiResults.Add(Section.HYPERVMEMORY, hyperVManager[Section.HYPERVMEMORY]); },
                        () => wmiResults.Add(Section.IDECONTROLLER, GetIdeControllerData()),
                        () => wmiResults.Add(Section.INFRARED, GetInfraredData()),
                        () => wmiResults.Add(Section.KEYBOARD, GetKeyboardData()),
                        () => wmiResults.Add(Section.NETWORKCLIENT, GetNetworkClientData()),
                        () => wmiResults.Add(Section.ONBOARDDEVICE, GetOnBoardDeviceData()),
                        () => wmiResults.Add(Section.OSRECOVERY, GetOsRecoveryData()),
                        () => wmiResults.Add(Section.PAGEFILE, GetPageFileData()),
                        () => wmiResults.Add(Section.PARALLELPORT, GetParallelPortData()),
                        () => wmiResults.Add(Section.PCMCIA, GetPcmciaData()),
                        () => wmiResults.Add(Section.POINTING, GetPointingDeviceData()),
                        () => wmiResults.Add(Section.PORTABLEBATTERY, GetPortableBatteryData()),
                        () => wmiResults.Add(Section.PORTCONNECTOR, GetPortConnectorData()),
                        () => wmiResults.Add(Section.POTSMODEM, GetPotsModemData()),
                        () => wmiResults.Add(Section.PROCESSOR, GetProcessorData()),
                        () => wmiResults.Add(Section.QUICKFIX, GetQuickFixData()),
                        () => wmiResults.Add(Section.SCSI, GetScsiData()),
                        () => wmiResults.Add(Section.SERIALPORT, GetSerialPortData()),
                        () => wmiResults.Add(Section.SOUND, GetSoundData()),
                        () => wmiResults.Add(Section.TAPE, GetTapeData()),
                        () => wmiResults.Add(Section.UPTIME, GetUptimeData()),
                        () => wmiResults.Add(Section.USBCONTROLLER, GetUsbControllerData()),
                        () => wmiResults.Add(Section.VIDEOCONTROLLER, GetVideoControllerData()),
                        () => wmiResults.Add(Section.PRINTERS, GetPrinters()),
                        () => wmiResults.Add(Section.HARDDISK, GetHarddisk()),
                        () => wmiResults.Add(Section.AUTORUN, GetAutorun()),
                        () => wmiResults.Add(Section.SHARES, GetShares()),
                        () => wmiResults.Add(Section.FLOPPY, GetFloppy()),
                        () => wmiResults.Add(Section.VOLUME, GetVolume()),
                        () => wmiResults.Add(Section.USERS, GetUsers()),
                        () => wmiResults.Add(Section.OS, GetOs()),
                        () => wmiResults.Add(Section.GROUPS, GetGroups()),
                        () => wmiResults.Add(Section.COMPSYSTEM, GetComputerSystem()),
                        () => wmiResults.Add(Section.NETWORKADAPTER, GetAdapters()),
                        () => wmiResults.Add(Section.NETWORK, GetNetwork()),
                        () => wmiResults.Add(Section.BUS, GetBusData()),
                        () => wmiResults.Add(Section.BOOTCONFIG, GetBootConfigData()),
                        () => wmiResults.Add(Section.BIOS, GetBiosData()),
                        () => wmiResults.Add(Section.COMPSYSPROD, GetComputerSystemProductData()),
                        () => wmiResults.Add(Section.CDROM, GetCdRomData()),
                        () => wmiResults.Add(Section.BATTERY, GetBatteryData()),
                        () => wmiResults.Add(Section.BASEBOARD, GetBasebordData()),
                        () => wmiResults.Add(Section.DESKTOP, GetDesktopData()),
                        () => wmiResults.Add(Section.DESKTOPMON, GetDesktopMonitorsData()),
                        () => wmiResults.Add(Section.SERVICES, GetServices()),
                        () => wmiResults.Add(Section.SYSTEMENCLOSURE, GetSystemEnclosure()),
                        () => wmiResults.Add(Section.MEMORYARRAY, GetMemoryArray()),
                        () => wmiResults.Add(Section.MEMORY, GetMemory()),
                        () => wmiResults.Add(Section.PROCESS, GetProcesses())
                ); // Parallel.Invoke end
            }
            catch (System.Exception ex) // Try end
            {
                // Because the catch is wrapped around everything, a failure in the Hyper-V or
                // cluster step skips all WMI sections, and WmiData ends up as an empty dictionary.
                Log.Error($"Something went wrong when scanning WMI! More info: {ex}");
            }

            // Assigned after the try/catch so the result always carries the dictionary, complete
            // or partial.
            scanResult.WmiData = wmiResults;

            return scanResult;
        }

        /// <summary>
        /// Collects NT event log entries from the last three days. Windows 2000 returns null, so
        /// the EVENTLOG key is stored with a null list.
        /// </summary>
        private List<ScanCollection> GetEventlogData()
        {
            if (!_c.IsWin2000)
            {
                var now = DateTime.Now;
                var last3days = now.AddDays(-3);
                // The cut-off is inserted as a quoted WMI DATETIME string. Its offset suffix comes
                // from _c.bias and is formatted by DateToWmiDateEventlog.
                return GetWmi(_c, Section.EVENTLOG, "root\\CIMv2", "SELECT TimeGenerated, Type, SourceName, Category, EventCode, Message, RecordNumber, EventIdentifier FROM Win32_NTLogEvent WHERE TimeGenerated > '" + DateToWmiDateEventlog(last3days, _c.bias) + "'", true);
            }

            return null;
        }

        /// <summary>
        /// Optional Windows features are queried only on Windows 7 or later. Older systems get null
        /// for FEATURES.
        /// </summary>
        private List<ScanCollection> GetWindowsFeatureData()
        {
            if (_c.IsWin7OrHigher)
            {
                return GetWmi(_c, Section.FEATURES, "root\\CIMv2", "SELECT * FROM WIN32_OPTIONALFEATURE", true);
            }

            return null;
        }

        /// <summary>
        /// The three-day filter compares the 100-nanosecond timestamp against a file time value.
        /// </summary>
        private List<ScanCollection> GetUptimeData()
        {
            var now = DateTime.Now;
            var last3days = now.AddDays(-3);
            // The file-time value is a plain number, so it is concatenated without quotes, unlike
            // the quoted DATETIME string used for event logs.
            return GetWmi(_c, Section.UPTIME, "root\\CIMv2", "SELECT * FROM Win32_PerfFormattedData_PerfOS_System WHERE Timestamp_Sys100NS >= " + last3days.ToFileTimeUtc(), true);
        }

        /// <summary>
        /// Probes Hyper-V WMI and, if it answers, runs the VM, memory and virtual switch port
        /// queries. All three go into one dictionary keyed by their Section values.
        /// </summary>
        private Dictionary<Section, List<ScanCollection>> GetHyperVManager()
        {
            Dictionary<Section, List<ScanCollection>> resultDict = new Dictionary<Section, List<ScanCollection>>();
            string nameSpace = @"root\virtualization";
            // Windows 8.1 and later use the v2 namespace, giving root\virtualization\v2; older
            // systems stay on root\virtualization.
            if (_c.IsWin8_1OrHigher)
            {
                nameSpace += @"\v2";
            }

            // The VM query doubles as the availability probe. If it is unavailable, the method
            // returns an empty dictionary without running any queries, and ScanComputer reads that
            // as "no Hyper-V".
            if (WmiQueryAvailable(HyperV.VMHypervQuery, nameSpace, true))
            {
                // The same local variable is reused for each query, and each list is added to the
                // dictionary before the variable is reassigned.
                List<ScanCollection> vmList = GetWmi(_c, Section.HYPERV, nameSpace, HyperV.VMHypervQuery, true);
                resultDict.Add(Section.HYPERV, vmList);
                vmList = GetWmi(_c, Section.HYPERVMEMORY, nameSpace, HyperV.VMHypervMemoryQuery, true);
                resultDict.Add(Section.HYPERVMEMORY, vmList);
                vmList = GetWmi(_c, Section.HYPERVETHERNET, nameSpace, HyperV.VSwitchPortHypervQuery, true);
                resultDict.Add(Section.HYPERVETHERNET, vmList);
            }
            return resultDict;
        }

        /// <summary>
        /// WinSAT scores are available only on Vista and later. Earlier systems get null.
        /// </summary>
        private List<ScanCollection> GetWinSat()
        {
            if (_c.IsVistaOrHigher)
            {
                return GetWmi(_c, Section.WINSAT, "root\\CIMv2", "SELECT * FROM Win32_WinSAT", true);
            }

            return null;
        }

        /// <summary>
        /// BitLocker volume data lives in its own security namespace, which is queried only on
        /// Vista and later.
        /// </summary>
        private List<ScanCollection> GetEncryptableVolumeData()
        {
            if (_c.IsVistaOrHigher)
            {
                return GetWmi(_c, Section.ENCRYPTABLEVOLUME, "root\\CIMv2\\security\\MicrosoftVolumeEncryption", "SELECT * FROM Win32_EncryptableVolume", true);
            }

            return null;
        }

        /// <summary>
        /// TPM data uses the separate MicrosoftTpm security namespace. Before Vista the method
        /// returns null without querying.
        /// </summary>
        private List<ScanCollection> GetTpm()
        {
            if (_c.IsVistaOrHigher)
            {
                return GetWmi(_c, Section.TPM, "root\\CIMv2\\security\\MicrosoftTpm", "SELECT * FROM Win32_TPM", true);
            }

            return null;
        }

        /// <summary>
        /// Vista and later expose antivirus products in SecurityCenter2. Older systems use the
        /// SecurityCenter namespace, where the class name is spelled AntiVirusProduct.
        /// </summary>
        private List<ScanCollection> GetAntivirusProducts()
        {
            List<ScanCollection> avData;
            if (_c.IsVistaOrHigher)
            {
                avData = GetWmi(_c, Section.ANTIVIRUS, "root\\SecurityCenter2", "SELECT * FROM AntivirusProduct", true);
            }
            else
            {
                avData = GetWmi(_c, Section.ANTIVIRUS, "root\\SecurityCenter", "SELECT * FROM AntiVirusProduct", true);
            }

            return avData;
        }

        /// <summary>
        /// Formats a local time as a WMI DATETIME string, and appends a sign plus an offset in
        /// minutes padded to three digits. Example: offset "60" is positive, so "+" is added; the
        /// value has no sign to strip; with length 2, the loop adds one "0", giving "+060". Offset
        /// "-120" gives "-" and then "120" with no padding, so the result is "-120".
        /// </summary>
        public static string DateToWmiDateEventlog(DateTime localTime, string offset)
        {
            //WMI format for timestamps:              YYYYMMDDHHmmSS.mmmmmmsUUU 
            //VBSCRIPT format for timestamps: 20151228221156.000000+000

            var eventTimeStamp = localTime.ToString("yyyyMMddHHmmss") + ".000000";
            string offset2;

            // A null offset is not caught here, because only the empty string is compared.
            // int.Parse(null) below then throws ArgumentNullException.
            if (offset == string.Empty)
            {
                offset2 = "+60"; //If there is a connection error, the eventlog collection will fail, so we act as the eventlogs will been collected 
            }
            else
            {
                offset2 = offset;
            }


            // A positive value gets an explicit "+", and zero gets "-", which WMI accepts as the
            // same offset. A negative value gets "-" as well. A non-numeric
            // offset makes int.Parse throw.
            if (int.Parse(offset2) > 0)
            {
                eventTimeStamp += "+";
            }
            else
            {
                eventTimeStamp += "-";
            }

            // The leading sign is removed because the sign character was already appended above
            // from the parsed value.
            if (offset2.Substring(0, 1) == "+" || offset2.Substring(0, 1) == "-")
            {
                offset2 = offset2.Substring(1);
            }
            // Pads to three digits: length 1 adds two zeros and length 2 adds one. Example: "0"
            // becomes "-000". A value of three or more digits is appended unchanged.
            for (var i = offset2.Length; i <= 2; i++)
            {
                eventTimeStamp += "0";
            }
            eventTimeStamp += offset2;

            offset2 = null;

            return eventTimeStamp;
        }

        /// <summary>
        /// Reads the MS_SystemInformation class from root\CIMv2, with every column.
        /// </summary>
        private List<ScanCollection> GetMsSystemInformationData()
        {
            return GetWmi(_c, Section.MSSYSTEMINFORMATION, "root\\CIMv2", "Select * from MS_SystemInformation", true);
        }

        private List<ScanCollection> GetDiskPartitionData()
        {
            return GetWmi(_c, Section.DISKPARTITION, "root\\CIMv2", "SELECT * FROM Win32_DiskPartition", true);
        }

        /// <summary>
        /// Only SettingID is selected, so the section holds one value per display configuration.
        /// </summary>
        private List<ScanCollection> GetDisplayConfData()
        {
            return GetWmi(_c, Section.DISPLAYCONF, "root\\CIMv2", "SELECT SettingID FROM Win32_DisplayConfiguration", true);
        }

        private List<ScanCollection> GetDisplayContrConfData()
        {
            return GetWmi(_c, Section.DISPLAYCONTRCONF, "root\\CIMv2", "SELECT Name, DeviceName, SettingID FROM Win32_DisplayControllerConfiguration", true);
        }

        /// <summary>
        /// Like the other single-column device queries, this one records only device names, not
        /// their properties.
        /// </summary>
        private List<ScanCollection> GetIdeControllerData()
        {
            return GetWmi(_c, Section.IDECONTROLLER, "root\\CIMv2", "SELECT Name FROM Win32_IDEController", true);
        }

        private List<ScanCollection> GetInfraredData()
        {
            return GetWmi(_c, Section.INFRARED, "root\\CIMv2", "SELECT Name FROM Win32_InfraredDevice", true);
        }

        private List<ScanCollection> GetKeyboardData()
        {
            return GetWmi(_c, Section.KEYBOARD, "root\\CIMv2", "SELECT Name FROM Win32_Keyboard", true);
        }

        private List<ScanCollection> GetNetworkClientData()
        {
            return GetWmi(_c, Section.NETWORKCLIENT, "root\\CIMv2", "SELECT Name FROM Win32_NetworkClient", true);
        }

        private List<ScanCollection> GetOnBoardDeviceData()
        {
            return GetWmi(_c, Section.ONBOARDDEVICE, "root\\CIMv2", "SELECT * FROM Win32_OnBoardDevice", true);
        }

        /// <summary>
        /// The Windows 2000 branch and the other branch run the same query, so OSRECOVERY contents
        /// do not depend on the OS flag.
        /// </summary>
        private List<ScanCollection> GetOsRecoveryData()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                resultList = GetWmi(_c, Section.OSRECOVERY, "root\\CIMv2", "SELECT * FROM Win32_OSRecoveryConfiguration", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.OSRECOVERY, "root\\CIMv2", "SELECT * FROM Win32_OSRecoveryConfiguration", true);
            }

            return resultList;
        }

        /// <summary>
        /// Page file usage is reduced to each file's name and size.
        /// </summary>
        private List<ScanCollection> GetPageFileData()
        {
            return GetWmi(_c, Section.PAGEFILE, "root\\CIMv2", "SELECT Name, FileSize FROM Win32_PageFileUsage", true);
        }

        private List<ScanCollection> GetParallelPortData()
        {
            return GetWmi(_c, Section.PARALLELPORT, "root\\CIMv2", "SELECT * FROM Win32_ParallelPort", true);
        }

        private List<ScanCollection> GetPcmciaData()
        {
            return GetWmi(_c, Section.PCMCIA, "root\\CIMv2", "SELECT * FROM Win32_PCMCIAController", true);
        }

        private List<ScanCollection> GetPointingDeviceData()
        {
            return GetWmi(_c, Section.POINTING, "root\\CIMv2", "SELECT Name FROM Win32_PointingDevice", true);
        }

        private List<ScanCollection> GetPortableBatteryData()
        {
            return GetWmi(_c, Section.PORTABLEBATTERY, "root\\CIMv2", "SELECT * FROM Win32_PortableBattery", true);
        }

        private List<ScanCollection> GetPortConnectorData()
        {
            return GetWmi(_c, Section.PORTCONNECTOR, "root\\CIMv2", "SELECT * FROM Win32_PortConnector", true);
        }

        /// <summary>
        /// Checks Win32_Processor availability first, but both outcomes run the same full query, so
        /// the result does not depend on the check.
        /// </summary>
        private List<ScanCollection> GetProcessorData()
        {
            if (WmiQueryAvailable("Win32_Processor", "root\\CIMv2", false))
            {
                return GetWmi(_c, Section.PROCESSOR, "root\\CIMv2", "SELECT * FROM Win32_Processor", true);
            }

            return GetWmi(_c, Section.PROCESSOR, "root\\CIMv2", "SELECT * FROM Win32_Processor", true);
        }

        private List<ScanCollection> GetPotsModemData()
        {
            return GetWmi(_c, Section.POTSMODEM, "root\\CIMv2", "SELECT * FROM Win32_POTSModem", true);
        }

        private List<ScanCollection> GetQuickFixData()
        {
            return GetWmi(_c, Section.QUICKFIX, "root\\CIMv2", "SELECT * FROM Win32_QuickFixEngineering", true);
        }

        private List<ScanCollection> GetScsiData()
        {
            return GetWmi(_c, Section.SCSI, "root\\CIMv2", "SELECT * FROM Win32_SCSIController", true);
        }

        private List<ScanCollection> GetSerialPortData()
        {
            return GetWmi(_c, Section.SERIALPORT, "root\\CIMv2", "SELECT * FROM Win32_SerialPort", true);
        }

        private List<ScanCollection> GetSoundData()
        {
            return GetWmi(_c, Section.SOUND, "root\\CIMv2", "SELECT Name FROM Win32_SoundDevice", true);
        }

        private List<ScanCollection> GetTapeData()
        {
            return GetWmi(_c, Section.TAPE, "root\\CIMv2", "SELECT Caption FROM Win32_TapeDrive", true);
        }

        private List<ScanCollection> GetUsbControllerData()
        {
            return GetWmi(_c, Section.USBCONTROLLER, "root\\CIMv2", "SELECT Name FROM Win32_USBController", true);
        }

        private List<ScanCollection> GetVideoControllerData()
        {
            return GetWmi(_c, Section.VIDEOCONTROLLER, "root\\CIMv2", "SELECT * FROM Win32_VideoController", true);
        }

        /// <summary>
        /// Windows 2000 filters out raw-only printers. Later systems keep only printers reporting a
        /// horizontal resolution above 1.
        /// </summary>
        private List<ScanCollection> GetPrinters()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                resultList = GetWmi(_c, Section.PRINTERS, "root\\CIMv2", "SELECT * FROM Win32_Printer WHERE RawOnly=0", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.PRINTERS, "root\\CIMv2", "SELECT * FROM Win32_Printer WHERE HorizontalResolution>1", true);
            }

            return resultList;
        }

        /// <summary>
        /// Selects both Size and DiskSize from Win32_DiskDrive, along with the index, model,
        /// firmware and serial number.
        /// </summary>
        private List<ScanCollection> GetHarddisk()
        {
            return GetWmi(_c, Section.HARDDISK, "root\\CIMv2", "SELECT Index, Model, Name, FirmwareRevision, SerialNumber, Size, DiskSize FROM Win32_DiskDrive", true);
        }

        private List<ScanCollection> GetAutorun()
        {
            return GetWmi(_c, Section.AUTORUN, "root\\CIMv2", "SELECT * FROM Win32_StartupCommand", true);
        }

        private List<ScanCollection> GetShares()
        {
            return GetWmi(_c, Section.SHARES, "root\\CIMv2", "SELECT * FROM Win32_Share", true);
        }

        /// <summary>
        /// Vista and later read every floppy column. Earlier systems read only MediaType.
        /// </summary>
        private List<ScanCollection> GetFloppy()
        {
            List<ScanCollection> resultList;
            if (_c.IsVistaOrHigher)
            {
                resultList = GetWmi(_c, Section.FLOPPY, "root\\CIMv2", "SELECT * FROM Win32_FloppyDrive", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.FLOPPY, "root\\CIMv2", "SELECT MediaType FROM Win32_FloppyDrive", true);
            }

            return resultList;
        }

        /// <summary>
        /// Returns an empty list rather than null before Vista. Callers therefore see VOLUME as
        /// present but empty, unlike sections that store null.
        /// </summary>
        private List<ScanCollection> GetVolume()
        {
            if (_c.IsVistaOrHigher)
            {
                return GetWmi(_c, Section.VOLUME, "root\\CIMv2", "SELECT Capacity, Label FROM Win32_Volume", true);
            }

            return new List<ScanCollection>();
        }

        /// <summary>
        /// Limits accounts to those whose domain equals the machine name, which means local
        /// accounts. Windows 2000 gets names only. Later systems also read status and type fields,
        /// and drop disabled and locked-out accounts.
        /// </summary>
        private List<ScanCollection> GetUsers()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                // The machine name is escaped before it is embedded in the quoted WQL literal. A
                // null name yields domain='', because C# concatenation treats null as empty.
                resultList = GetWmi(_c, Section.USERS, "root\\CIMv2", "SELECT Name FROM Win32_UserAccount WHERE domain='" + EscapeWqlString(_c.Computername) + "'", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.USERS, "root\\CIMv2", "SELECT Name,Status,SIDType,LocalAccount,AccountType FROM Win32_UserAccount WHERE domain='" + EscapeWqlString(_c.Computername) + "' and Disabled='False' and Lockout='False'", true);
            }

            return resultList;
        }

        /// <summary>
        /// Picks one of three Win32_OperatingSystem queries. Windows 2000 gets only memory and name
        /// fields; the version, product type and service pack test below chooses between the other
        /// two.
        /// </summary>
        private List<ScanCollection> GetOs()
        {
            if (_c.IsWin2000)
            {
                return GetWmi(_c, Section.OS, "root\\CIMv2", "SELECT TotalVisibleMemorySize, CSName, Name, FreePhysicalMemory FROM Win32_OperatingSystem", true);
            }

            // Example: Windowsversion "WinNT" with product type 1 and service pack 1 matches the
            // first clause; product type 3 with service pack 0 matches the second; product type 3
            // with service pack 1 matches nothing and falls through to the last query.
            if ((_c.Windowsversion == "WinNT" && _c.WindowsProducttype < 2 && _c.WindowsServicepack < 2) || (_c.Windowsversion == "WinNT" && _c.WindowsProducttype > 1 && _c.WindowsServicepack < 1) || (_c.Windowsversion == "Win2000" && _c.WindowsProducttype < 2 && _c.WindowsServicepack < 2))
            {
                return GetWmi(_c, Section.OS, "root\\CIMv2", "SELECT In" + "stall" + "Date, Servic" + "ePackMajo" + "rVersion, TotalV" + "isibleMemo" + "rySize, CSName, Caption, OSLanguage, Version, Locale, BootDevice, Debug, FreePhysicalMemory, OSType, SerialNumber, WindowsDirectory, Manufacturer, OSProductSuite, SystemDirectory, RegisteredUser, ProductType, CountryCode, SuiteMask FROM Win32_OperatingSystem", true);
            }

            return GetWmi(_c, Section.OS, "root\\CIMv2", "SELECT Ins" + "tallDat" + "e, Servic" + "ePackMajo" + "rVersion, Total" + "Visib" + "leMemo" + "rySize, CSName, Capt" + "ion, OSLang" + "uage, Vers" + "ion, Locale, BootDevice, De" + "bug, FreePhysi" + "calMemory, OSTy" + "pe, Seri" + "alNumber, Windo" + "wsDirectory, Manufacturer, OSProduct" + "Suite, System" + "Directory, Regi" + "steredUser, ProductType, CountryCode, SuiteMask FROM Win32_OperatingSystem", true);
        }

        /// <summary>
        /// Windows 2000 filters groups by domain only. Later systems also require
        /// LocalAccount='True', and both escape the machine name the same way.
        /// </summary>
        private List<ScanCollection> GetGroups()
        {
            if (_c.IsWin2000)
            {
                return GetWmi(_c, Section.GROUPS, "root\\CIMv2", "SELECT Name FROM Win32_Group WHERE Domain='" + EscapeWqlString(_c.Computername) + "'", true);
            }

            return GetWmi(_c, Section.GROUPS, "root\\CIMv2", "SELECT Name FROM Win32_Group WHERE LocalAccount='True' AND Domain='" + EscapeWqlString(_c.Computername) + "'", true);
        }

        /// <summary>
        /// Windows 2000 reads the Domain name. Later systems read PartOfDomain, ThermalState and
        /// PCSystemType instead, with an alternate column set when the availability check fails.
        /// </summary>
        private List<ScanCollection> GetComputerSystem()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                resultList = GetWmi(_c, Section.COMPSYSTEM, "root\\CIMv2", "SELECT Name, Manufacturer, TotalPhysicalMemory, DNSHostName, Domain FROM Win32_ComputerSystem", true);
            }
            else
            {
                if (WmiQueryAvailable("Win32_ComputerSystem", "root\\CIMv2", false))
                {
                    resultList = GetWmi(_c, Section.COMPSYSTEM, "root\\CIMv2", "SELECT Name, Manufacturer, ThermalState, TotalPhysicalMemory, DNSHostName, PartOfDomain, PCSystemType FROM Win32_ComputerSystem", true);
                }
                else
                {
                    // Used when WmiQueryAvailable returns false. This query adds CARRIERGUID and
                    // NETLOGONSERVERNAME, and names the columns in upper case.
                    resultList = GetWmi(_c, Section.COMPSYSTEM, "root\\CIMv2", "SELECT NAME, MANUFACTURER, CARRIERGUID, THERMALSTATE, TOTALPHYSICALMEMORY, DNSHostName, PARTOFDOMAIN, PCSYSTEMTYPE, NETLOGONSERVERNAME FROM Win32_COMPUTERSYSTEM", true);
                }
            }

            return resultList;
        }

        /// <summary>
        /// The three OS tiers differ in columns. Vista and later add NetEnabled, ServiceName and
        /// NetConnectionID, the middle tier omits them, and Windows 2000 gets null.
        /// </summary>
        private List<ScanCollection> GetAdapters()
        {
            if (_c.IsVistaOrHigher)
            {
                return GetWmi(_c, Section.NETWORKADAPTER, "root\\CIMv2", "SELECT DHCPEnabled, Index, DNSDomain, DNSDomainSuffixSearchOrder, DNSEnabledForWINSResolution, DNSHostName, DNSServerSearchOrder, IPAddress, IPEnabled, IPSubnet, MACAddress, PhysicalInterfaceType, AdapterType, WINSEnableLMHostsLookup, WINSHostLookupFile, WINSPrimaryServer, WINSSecondaryServer, NetEnabled, ServiceName, NetConnectionID, Description FROM Win32_NetworkAdapterConfiguration", true);
            }

            if (!_c.IsWin2000)
            {
                return GetWmi(_c, Section.NETWORKADAPTER, "root\\CIMv2", "SELECT DHCPEnabled, Index, DNSDomain, DNSDomainSuffixSearchOrder, DNSEnabledForWINSResolution, DNSHostName, DNSServerSearchOrder, IPAddress, IPEnabled, IPSubnet, MACAddress, PhysicalInterfaceType, AdapterType, WINSEnableLMHostsLookup, WINSHostLookupFile, WINSPrimaryServer, WINSSecondaryServer, Description FROM Win32_NetworkAdapterConfiguration", true);
            }

            return null;
        }

        /// <summary>
        /// Pings localhost through Win32_PingStatus. Windows 2000 keeps every column; later systems
        /// keep only StatusCode.
        /// </summary>
        private List<ScanCollection> GetNetwork()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                resultList = GetWmi(_c, Section.NETWORK, "root\\CIMv2", "SELECT * FROM Win32_PingStatus WHERE Address='localhost'", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.NETWORK, "root\\CIMv2", "SELECT StatusCode FROM Win32_PingStatus WHERE Address='localhost'", true);
            }

            return resultList;
        }

        private List<ScanCollection> GetBusData()
        {
            return GetWmi(_c, Section.BUS, "root\\CIMv2", "SELECT Name,CreationClassName FROM Win32_Bus", true);
        }

        private List<ScanCollection> GetBootConfigData()
        {
            return GetWmi(_c, Section.BOOTCONFIG, "root\\CIMv2", "SELECT Caption FROM Win32_BootConfiguration", true);
        }

        /// <summary>
        /// Later systems also read Status and the SMBIOS major and minor version numbers, which the
        /// Windows 2000 query does not select.
        /// </summary>
        private List<ScanCollection> GetBiosData()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin2000)
            {
                resultList = GetWmi(_c, Section.BIOS, "root\\CIMv2", "Select SMBIOSBIOSVersion, SerialNumber, Version, Manufacturer, Name, ReleaseDate From Win32_BIOS", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.BIOS, "root\\CIMv2", "Select Status, SMBIOSBIOSVersion, SerialNumber, Version, Manufacturer, Name, SMBIOSMajorVersion, SMBIOSMinorVersion, ReleaseDate From Win32_BIOS", true);
            }

            return resultList;
        }

        private List<ScanCollection> GetComputerSystemProductData()
        {
            return GetWmi(_c, Section.COMPSYSPROD, "root\\CIMv2", "SELECT IdentifyingNumber, Vendor, Version, Name, UUID FROM Win32_ComputerSystemProduct", true);
        }

        private List<ScanCollection> GetCdRomData()
        {
            return GetWmi(_c, Section.CDROM, "root\\CIMv2", "SELECT Caption,Drive FROM Win32_CDROMDrive", true);
        }

        private List<ScanCollection> GetBatteryData()
        {
            return GetWmi(_c, Section.BATTERY, "root\\CIMv2", "SELECT Caption FROM Win32_Battery", true);
        }

        private List<ScanCollection> GetBasebordData()
        {
            return GetWmi(_c, Section.BASEBOARD, "root\\CIMv2", "SELECT Product, SerialNumber FROM Win32_BaseBoard", true);
        }

        /// <summary>
        /// DESKTOP and DESKTOPMON both read Win32_DesktopMonitor: this one takes every column, the
        /// next takes only caption and monitor type.
        /// </summary>
        private List<ScanCollection> GetDesktopData()
        {
            return GetWmi(_c, Section.DESKTOP, "root\\CIMv2", "SELECT * FROM Win32_DesktopMonitor", true);
        }

        private List<ScanCollection> GetDesktopMonitorsData()
        {
            return GetWmi(_c, Section.DESKTOPMON, "root\\CIMv2", "SELECT Caption, MonitorType FROM Win32_DesktopMonitor", true);
        }

        private List<ScanCollection> GetServices()
        {
            return GetWmi(_c, Section.SERVICES, "root\\CIMv2", "Select Name, State, Status, Startname, Pathname from Win32_Service", true);
        }

        private List<ScanCollection> GetSystemEnclosure()
        {
            return GetWmi(_c, Section.SYSTEMENCLOSURE, "root\\CIMv2", "SELECT SerialNumber, SMBIOSAssetTag FROM Win32_SystemEnclosure", true);
        }

        private List<ScanCollection> GetMemoryArray()
        {
            return GetWmi(_c, Section.MEMORYARRAY, "root\\CIMv2", "SELECT Use, Location, MaxCapacity, CreationClassName, MemoryDevices FROM Win32_PhysicalMemoryArray", true);
        }

        /// <summary>
        /// Windows 10 and later select a smaller column set. TotalWidth, Speed and Status are read
        /// only on older systems.
        /// </summary>
        private List<ScanCollection> GetMemory()
        {
            List<ScanCollection> resultList;
            if (_c.IsWin10OrHigher)
            {
                resultList = GetWmi(_c, Section.MEMORY, "root\\CIMv2", "SELECT DeviceLocator, Capacity, MemoryType, Manufacturer, FormFactor, PartNumber, SerialNumber FROM Win32_PhysicalMemory", true);
            }
            else
            {
                resultList = GetWmi(_c, Section.MEMORY, "root\\CIMv2", "SELECT DeviceLocator, Manufacturer, FormFactor, Capacity , MemoryType, TotalWidth, Speed, Status, PartNumber, SerialNumber FROM Win32_PhysicalMemory", true);
            }


            return resultList;
        }

        /// <summary>
        /// Both branches list ExecutablePath twice. Systems after Windows 2000 also read the name,
        /// command line, creation date and working set size.
        /// </summary>
        private List<ScanCollection> GetProcesses()
        {
            if (_c.IsWin2000)
            {
                return GetWmi(_c, Section.PROCESS, "root\\CIMv2", "SELECT ExecutablePath, Description, ExecutablePath FROM Win32_Process", true);
            }

            return GetWmi(_c, Section.PROCESS, "root\\CIMv2", "SELECT Name, ExecutablePath, Description, ExecutablePath, CommandLine, CreationDate, WorkingSetSize FROM Win32_Process", true);
        }

        /// <summary>
        /// Escapes a value for a single-quoted WQL string literal. Backslashes are doubled first,
        /// so the backslash added before a quote is not doubled again. Example: A'B becomes A\'B,
        /// and C:\x becomes C:\\x. A null input returns null.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        #endregion
    }
}
