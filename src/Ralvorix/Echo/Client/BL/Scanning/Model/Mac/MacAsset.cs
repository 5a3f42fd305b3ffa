using System;
using System.Collections.Generic;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Scanning;
using Ralvorix.Scanning.Linux;
using Ralvorix.Scanning.Mac;
using Ralvorix.Service.Domain.Enums;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.MacAddresses;

namespace Ralvorix.Echo.Client.BL.Scanning.Model.Mac
{
    /// <summary>
    /// Data holder for one scanned asset. Only the constructor does any work: it sets MacAddresses
    /// and AssetErrors to empty collections, so both are non-null until a caller assigns null to
    /// them.
    /// </summary>
    public class MacAsset : IMac, IAsset, IHasLoggingDescription
    {
        string _assetUnique;
        private string _assetID;
        /// <summary>
        /// Readonly and never assigned here, so AssetIdNumeric always returns 0.
        /// </summary>
        private readonly int _assetIdNumeric;
        private AssetTypes _assetType;
        private HostType? _hostType;
        private IMacAddressCollection _macAddresses;
        private ScannedBy _scannedBy;
        /// <summary>
        /// Starts empty rather than null, so callers can add entries without a null check. The
        /// property setter can still replace it with null.
        /// </summary>
        private Dictionary<int, LastScannedField> _sectionLastScannedTimes = new Dictionary<int, LastScannedField>();
        /// <summary>
        /// Starts empty for the same reason as _sectionLastScannedTimes, and its setter can
        /// likewise replace it with null.
        /// </summary>
        private Dictionary<string, WaitTimeField> _tblWaitTime = new Dictionary<string, WaitTimeField>();
        /// <summary>
        /// Never assigned here, so LoggingDescription always returns null.
        /// </summary>
        private readonly string _loggingDescription;

        public MacAsset()
        {
            MacAddresses = new MacAddressCollection();
            AssetErrors = new List<AssetError>();
        }

        /// <summary>
        /// Always returns the fixed text "SNMP", whatever value ScanMethod holds.
        /// </summary>
        public string GetScanMethod()
        {
            return "SNMP";
        }

        /// <summary>
        ///  The global asset_unique identification
        /// </summary>
        public string AssetUnique
        {
            get { return _assetUnique; }
            set { _assetUnique = value; }
        }

        /// <summary>
        /// The local asset ID, you get this asset ID back for this asset when asking for its AssetUnique
        /// </summary>
        /// <remarks>
        /// When your login does not have sufficient rights to create an AssetID you get the [zN][no asset id]
        /// </remarks>
        public string AssetID
        {
            get { return _assetID; }
            set { _assetID = value; }
        }

        /// <summary>
        /// The numeric asset id
        /// </summary>
        public int AssetIdNumeric
        {
            get { return _assetIdNumeric; }
        }

        /// <summary>
        /// The type of this asset
        /// </summary>
        /// <value>The type of the asset.</value>
        public AssetTypes AssetType
        {
            get { return _assetType; }
            set { _assetType = value; }
        }

        /// <summary>
        /// Host type of the asset
        /// </summary>
        public HostType? HostType
        {
            get { return _hostType; }
            set { _hostType = value; }
        }

        /// <summary>
        /// Way this asset ended up in Ralvorix. Current options are either Other (used by most), IPScanner or Hardware.
        /// </summary>
        public ScannedBy ScannedBy
        {
            get { return _scannedBy; }
            set { _scannedBy = value; }
        }

        private string _ipAddress;

        /// <summary>
        /// The IP address of this asset
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        /// <summary>
        /// This describes the method that was used to force a scan. 
        /// Prepend a prefix with # for which type of device and then followed by the SNMP description or system description.
        /// </summary>
        public string ScanMethodDescription { get; set; }

        /// <summary>
        /// When true the asset has to be scanned again, no matter when the counter is assigned to the assets
        /// </summary>
        public bool ForceFullRescan { get; set; }

        private bool _scanOnIP;

        /// <summary>
        /// When true the scanning will be done on an IP address, regardless if the device is in the database with the name
        /// </summary>
        public bool ScanOnIP
        {
            get { return _scanOnIP; }
            set { _scanOnIP = value; }
        }

        private MacScanResult _macScanResult;
        /// <summary>
        /// The result object only filled
        /// </summary>
        public MacScanResult MacScanResult
        {
            get { return _macScanResult; }
            set { _macScanResult = value; }
        }

        /// <summary>
        /// The description of this Mac.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// THis is the host name of the device, in some cases this is an IP address
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// The model of this device
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The serial number of this device
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The number of days the mac has been up
        /// </summary>
        public long Uptime { get; set; }

        /// <summary>
        /// Collections with the mac addresses of this MAC.
        /// </summary>
        public IMacAddressCollection MacAddresses
        {
            get { return _macAddresses; }
            set { _macAddresses = value; }
        }

        /// <summary>
        /// The collection of errors and warnings that have occoured during the scan
        /// </summary>
        public List<AssetError> AssetErrors { get; set; }

        private LinuxScanResult _linuxScanResult;
        
        /// <summary>
        /// The result object only filled
        /// </summary>
        public LinuxScanResult LinuxScanResult
        {
            get { return _linuxScanResult; }
            set { _linuxScanResult = value; }
        }

        private bool _dmidecodeNotInstalled;
        
        /// <summary>
        /// Warn that DMIdecode is not installed. Provide useful information. Only when not using SNMP.
        /// </summary>
        public bool DmidecodeNotInstalled
        {
            get { return _dmidecodeNotInstalled; }
            set { _dmidecodeNotInstalled = value; }
        }

        private string _manufacturer;

        /// <summary>
        /// The manufacturer of this device.
        /// </summary>
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// Readonly and never assigned, so Mac always returns null.
        /// </summary>
        private readonly string _mac;
        public string Mac
        {
            get { return _mac; }
        }

        /// <summary>
        /// The systemsku of this device.
        /// </summary>
        public string SystemSKU { get; set; }

        /// <summary>
        /// Boolean placed here only for telling us to skip EOL processing
        /// because this might be an old machine and any companies processing OSversions will not know 
        /// about this OS. This prevents Enterprise getting watered down pseudo operating system names like
        /// Solaris Solaris (Generic_103640-16).
        /// </summary>
        public bool isSolaris { get; set; }

        /// <summary>
        /// The hostname of this device
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// The agent version that is running on the agent
        /// </summary>
        public string DalteLorVersion { get; set; }

        /// <summary>
        /// The IPv6 address of this asset
        /// </summary>
        public string IpAddressV6 { get; set; }

        /// <summary>
        /// If this MAc was scanned using PS or SSH
        /// </summary>
        public ScanMethod ScanMethod { get; set; }

        /// <summary>
        /// code on the OS
        /// </summary>
        public string OScode { get; set; }

        /// <summary>
        /// OS Version
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// This device build number, when its a windows box
        /// </summary>
        public string OSBuildNumber { get; set; }

        /// <summary>
        /// Backed by a readonly field that is never assigned, so this is always false.
        /// </summary>
        public bool IsVistaOrLater
        {
            get { return _isVistaOrLater; }
        }

        /// <summary>
        /// Backed by a readonly field that is never assigned, so this is always false.
        /// </summary>
        public bool IsWin2000
        {
            get { return _isWin2000; }
        }

        private readonly bool _isVistaOrLater;
        private readonly bool _isWin2000;

        /// <summary>
        /// The full login path to this machine.
        /// </summary>
        public string ScanDestination { get; set; }
        /// <summary>
        /// The current domain this asset is in
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Programfiles
        /// </summary>
        public string Programfiles { get; set; }

        /// <summary>
        /// ProgramfilesX86
        /// </summary>
        public string ProgramfilesX86 { get; set; }

        /// <summary>
        /// SystemDrive
        /// </summary>
        public string SystemDrive { get; set; }
        /// <summary>
        /// SystemRoot
        /// </summary>
        public string SystemRoot { get; set; }
        /// <summary>
        /// ProgramData
        /// </summary>
        public string ProgramData { get; set; }
        /// <summary>
        /// Windir
        /// </summary>
        public string Windir { get; set; }
        /// <summary>
        /// AllUsersProfile
        /// </summary>
        public string AllUsersProfile { get; set; }
        /// <summary>
        /// Stop scanning this assets
        /// </summary>
        public bool Stopscanning { get; set; }
        /// <summary>
        /// Login for this asset
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// Password for this asset
        /// </summary>
        public System.Security.SecureString Password { get; set; }
        /// <summary>
        /// Domainadsi for Powershell checks for this asset
        /// </summary>
        public string DomainAdsi { get; set; }
        /// <summary>
        /// ADsite of this asset
        /// </summary>
        public string ADsite { get; set; }
        public string Bias { get; set; }
        /// <summary>
        /// Username loggedon to this asset
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Userdomain loggedon to this asset
        /// </summary>
        public string Userdomain { get; set; }
        /// <summary>
        /// Keyed by int. The setter swaps the whole dictionary instead of merging into the existing
        /// one.
        /// </summary>
        public Dictionary<int, LastScannedField> SectionLastScannedTimes
        {
            get { return _sectionLastScannedTimes; }
            set { _sectionLastScannedTimes = value; }
        }
        /// <summary>
        /// Datetimes that this asset has been scanned
        /// </summary>
        public Dictionary<string, WaitTimeField> TblWaitTime
        {
            get { return _tblWaitTime; }
            set { _tblWaitTime = value; }
        }
        /// <summary>
        /// Is the asset is 64 bit
        /// </summary>
        public bool Is64Bit { get; set; }
        /// <summary>
        /// Date the asset was last loggedon
        /// </summary>
        public DateTime Loggedon { get; set; }
        /// <summary>
        /// Defaults to false, like every bool here, until the scan sets it.
        /// </summary>
        public bool IsNotCurrentDomain { get; set; }
        /// <summary>
        /// Organisation unit for this asset
        /// </summary>
        public string OU { get; set; }
        public string OtherTypeDescription { get; set; }
        public bool PartOfDomain { get; set; }
        
        /// <summary>
        /// Loggedon userSID on the asset
        /// </summary>
        public string LoggedOnUserSID { get; set; }

        /// <summary>
        /// When the assets is down or a RPC is unavailable
        /// </summary>
        public bool IsRPCUnavailable { get; set; }
        /// <summary>
        /// List of servers for alternativ wmi scanning
        /// </summary>
        public List<string> FallBackTargets { get; set; }
        /// <summary>
        /// Windowsproduct type (workstartion, server, etc)
        /// </summary>
        public int WindowsProducttype { get; set; }
        /// <summary>
        /// windows servicepack of the asset
        /// </summary>
        public string WindowsServicepack { get; set; }
        /// <summary>
        /// Fully qualified domain name 
        /// </summary>
        public string FQDN { get; set; }
        public WindowsVersion WindowsVersion { get; set; }
        /// <summary>
        /// SSH scan port
        /// </summary>
        public int SshPort { get; set; }

        /// <summary>
        /// Required by IHasLoggingDescription. The value is only whatever the readonly field holds.
        /// </summary>
        public string LoggingDescription
        {
            get
            {
                return _loggingDescription;
            }
        }
    }
}
