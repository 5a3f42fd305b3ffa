using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using Ralvorix.Scanning;
using Ralvorix.Scanning.Linux;
using Ralvorix.Scanning.Mac;
using Ralvorix.Service.Domain.Enums;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.MacAddresses;

namespace Ralvorix.Echo.Client.BL.Scanning.Model.Linux
{
    /// <summary>
    /// Mutable state for one Linux/Unix device during a scan. It implements ILinux and IAsset,
    /// which is why it also carries Windows and AD members. None of the setters validate, and all
    /// state stays at type defaults until a caller assigns it.
    /// </summary>
    public class LinuxAsset : ILinux, IAsset, IHasLoggingDescription
    {
        #region Variables

        /// <summary>
        /// The string identity fields start as null because the empty constructor assigns nothing.
        /// </summary>
        private string _assetUnique;
        private string _assetID;
        private readonly int _assetIdNumeric;
        private AssetTypes _assetType;

        /// <summary>
        /// This is nullable, so it stays null until a caller assigns a host type. Readers must
        /// handle null separately from any enum value.
        /// </summary>
        private HostType? _hostType;

        private string _ipAddress;
        private ScannedBy _scannedBy;

        private string _scanMethodDescription;
        private bool _forceFullRescan;
        private bool _scanOnIP;

        private MacScanResult _macScanResult;
        private string _description;
        private string _assetName;
        private string _model;
        private string _serialNumber;
        /// <summary>
        /// Uptime is stored as a raw long and defaults to 0. The unit is not fixed here.
        /// </summary>
        private long _uptime;

        /// <summary>
        /// Gets the mac address collection of the device.
        /// </summary>
        private IMacAddressCollection _macAddresses;
        /// <summary>
        /// The list starts empty and non-null, so callers can add errors straight away. The setter
        /// accepts any reference, including null, and replaces the list rather than merging into
        /// it. Callers holding the old list stop seeing new errors.
        /// </summary>
        private List<AssetError> _assetErrors = new List<AssetError>();
        private LinuxScanResult _linuxScanResult;
        private bool _dmidecodeNotInstalled;
        private string _manufacturer;
        private readonly string _setMac;
        private string _systemSKU;
        private bool _isSolaris;
        private string _hostname;
        private string _dalteLorVersion;
        private string _ipAddressV6;

        /// <summary>
        /// ScanMethod is a separate value from GetScanMethod, which always returns the fixed
        /// display name "Linux/Unix" whatever this field holds.
        /// </summary>
        private ScanMethod _scanMethod;

        #region Windows
        
        /// <summary>
        /// The fields in this region hold Windows-style values on a Linux asset. Nothing here fills
        /// them, so they stay null, false or 0 unless a caller assigns them.
        /// </summary>
        private string _oscode;
        private string _osVersion;
        private string _osBuildNumber;
        private readonly bool _isVistaOrLater;
        private readonly bool _isWin2000;
        private string _scanDestination;
        private string _domain;
        private string _programfiles;
        private string _programfilesX86;
        private string _systemDrive;
        private string _systemRoot;
        private string _programData;
        private string _windir;
        private string _allUsersProfile;
       
        /// <summary>
        /// Plain bool with no locking or volatile. A stop request written from another thread has
        /// no visibility guarantee from this class.
        /// </summary>
        private bool _stopscanning;

        private string _login;
        /// <summary>
        /// The setter stores the caller's SecureString reference and takes no copy. Disposing or
        /// changing it elsewhere affects this asset, and the class never disposes it.
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// Gets/Sets the DomainAdsi.
        /// </summary>
        private string _domainAdsi;

        /// <summary> Current AD Site </summary>
        private string _adsite;

        private string _bias;
        private string _username;
        private string _userdomain;
        /// <summary>
        /// The dictionary starts empty and non-null, keyed by int. Assigning through the setter
        /// replaces the whole dictionary, and null is accepted.
        /// </summary>
        private Dictionary<int, LastScannedField> _sectionLastScannedTimes = new Dictionary<int, LastScannedField>();
       
        /// <summary>
        /// The dictionary starts empty and non-null, keyed by string with the default ordinal,
        /// case-sensitive comparer. Keys that differ only in case are separate entries.
        /// </summary>
        private Dictionary<string, WaitTimeField> _tblWaitTime = new Dictionary<string, WaitTimeField>();

        #endregion

        #region AD

        private bool _is64Bit;

        /// <summary>
        /// Defaults to DateTime.MinValue until a value is assigned. The Kind of the DateTime is
        /// whatever the caller supplies.
        /// </summary>
        private DateTime _loggedon;
       
        /// <summary>
        /// This bool and PartOfDomain are stored separately and are never kept consistent with each
        /// other here.
        /// </summary>
        private bool _isNotCurrentDomain;

        private string _ou;
        private string _otherTypeDescription;
       
        private bool _partOfDomain;

        /// <summary>
        /// Gets/Sets the LoggedOnUserSID.
        /// </summary>
        private string _loggedOnUserSid;

        private bool _isRpcUnavailable;
       
        /// <summary>
        /// Stores name(s) of alternate hosts to fall back to.
        /// </summary>
        private List<string> _fallBackTargets = new List<string>();

        /// <summary>
        /// Stored as a raw int with no range check, and 0 until set.
        /// </summary>
        private int _windowsProducttype;
       
        private string _windowsServicepack;
        private string _fqdn;
        private WindowsVersion _windowsVersion;

        private readonly string _loggingDescription;

        #endregion

        #endregion

        #region init

        ///<summary>
        /// Initializes a new instance of the LinuxAsset class.
        /// </summary>
        public LinuxAsset()
        {
        }

        #endregion

        #region Public

        ///<summary>
        /// Return the display name for scanmethod
        ///</summary>
        ///<returns></returns>
        public string GetScanMethod() => "Linux/Unix";

        /// <summary>
        /// Gets/Sets the assetUnique.
        /// </summary>
        public string AssetUnique { get => _assetUnique; set => _assetUnique = value; }

        /// <summary> Gets/Sets the assetID. </summary>
        public string AssetID { get => _assetID; set => _assetID = value; }

        /// <summary>
        /// Gets the assetIdNumeric.
        /// </summary>
        public int AssetIdNumeric => _assetIdNumeric;

        /// <summary>
        /// Gets/Sets the assetType.
        /// </summary>
        public AssetTypes AssetType { get => _assetType; set => _assetType = value; }

        /// <summary> Gets/Sets the hostType. </summary>
        public HostType? HostType { get => _hostType; set => _hostType = value; }

        /// <summary> Gets/Sets the scannedBy. </summary>
        public ScannedBy ScannedBy { get => _scannedBy; set => _scannedBy = value; }

        /// <summary> Gets/Sets the ipAddress. </summary>
        public string IpAddress { get => _ipAddress; set => _ipAddress = value; }

        /// <summary>
        /// Gets the scan method description.
        /// </summary>
        public string ScanMethodDescription { get => _scanMethodDescription; set => _scanMethodDescription = value; }

        /// <summary>
        /// Indicates if a full rescan is required even if the asset has not been changed.
        /// </summary>
        public bool ForceFullRescan { get => _forceFullRescan; set => _forceFullRescan = value; }

        /// <summary>
        /// This flag is set when starting scan on IP instead of assetname.
        /// </summary>
        public bool ScanOnIP { get => _scanOnIP; set => _scanOnIP = value; }

        /// <summary>
        /// Gets/Sets the MacScanResult object
        /// </summary>
        public MacScanResult MacScanResult { get => _macScanResult; set => _macScanResult = value; }

        /// <summary>
        /// Gets/Sets the description of the asset.
        /// </summary>
        public string Description { get => _description; set => _description = value; }

        /// <summary> Gets/Sets the name of the asset. </summary>
        public string AssetName { get => _assetName; set => _assetName = value; }

        /// <summary> Gets/Sets the model of the asset. </summary>
        public string Model { get => _model; set => _model = value; }

        /// <summary> Gets/Sets the serialnumber of the asset. </summary>
        public string SerialNumber { get => _serialNumber; set => _serialNumber = value; }

        /// <summary> Gets/Sets the uptime. </summary>
        public long Uptime { get => _uptime; set => _uptime = value; }
        /// <summary>
        /// Gets/Sets the mac address collection of the device.
        /// </summary>
        public IMacAddressCollection MacAddresses { get => _macAddresses; set => _macAddresses = value; }
        
        /// <summary>
        /// Gets/Sets the errors of the asset.
        /// </summary>
        public List<AssetError> AssetErrors { get => _assetErrors; set => _assetErrors = value; }

        /// <summary>
        /// Gets/Sets the LinuxScanResult object
        /// </summary>
        public LinuxScanResult LinuxScanResult { get => _linuxScanResult; set => _linuxScanResult = value; }

        /// <summary>
        /// Gets/Sets if Dmidecode is not installed on the Linux box.
        /// </summary>
        public bool DmidecodeNotInstalled { get => _dmidecodeNotInstalled; set => _dmidecodeNotInstalled = value; }

        /// <summary>
        /// Gets/Sets name of the manufacturer
        /// </summary>
        public string Manufacturer { get => _manufacturer; set => _manufacturer = value; }
        
        /// <summary>
        /// Gets _setMac.
        /// </summary>
        public string Mac => _setMac;

        /// <summary>
        /// Gets/Sets _systemSKU.
        /// </summary>
        public string SystemSKU { get => _systemSKU; set => _systemSKU = value; }

        /// <summary>
        /// Gets/Sets isSolaris.
        /// </summary>
        public bool isSolaris { get => _isSolaris; set => _isSolaris = value; }

        /// <summary>
        /// Gets/Sets _hostname.
        /// </summary>
        public string Hostname { get => _hostname; set => _hostname = value; }

        /// <summary>
        /// Gets/Sets _dalteLorVersion.
        /// </summary>
        public string DalteLorVersion { get => _dalteLorVersion; set => _dalteLorVersion = value; }

        /// <summary>
        /// Gets/Sets _ipAddressV6.
        /// </summary>
        public string IpAddressV6 { get => _ipAddressV6; set => _ipAddressV6 = value; }
        
        /// <summary>
        /// Gets/Sets the scan method.
        /// </summary>
        public ScanMethod ScanMethod { get => _scanMethod; set => _scanMethod = value; }

        /// <summary> Gets/Sets the oScode. </summary>
        public string OScode
        {
            get
            {
                return _oscode;
            }
            set
            {
                _oscode = value;
            }
        }

        /// <summary> Gets/Sets the osVersion. </summary>
        public string OSVersion
        {
            get
            {
                return _osVersion;
            }
            set
            {
                _osVersion = value;
            }
        }

        /// <summary> Gets/Sets the osBuildNumber. </summary>
        public string OSBuildNumber
        {
            get
            {
                return _osBuildNumber;
            }
            set
            {
                _osBuildNumber = value;
            }
        }

        /// <summary> Gets the isVistaOrLater. </summary>
        public bool IsVistaOrLater => _isVistaOrLater;

        /// <summary> Gets the isWin2000. </summary>
        public bool IsWin2000 => _isWin2000;

        /// <summary> Gets/Sets the scanDestination. </summary>
        public string ScanDestination
        {
            get
            {
                return _scanDestination;
            }
            set
            {
                _scanDestination = value;
            }
        }

        /// <summary> Gets/Sets the domain. </summary>
        public string Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                _domain = value;
            }
        }

        /// <summary> Gets/Sets the programfiles. </summary>
        public string Programfiles
        {
            get
            {
                return _programfiles;
            }
            set
            {
                _programfiles = value;
            }
        }

        /// <summary> Gets/Sets the programfilesX86. </summary>
        public string ProgramfilesX86
        {
            get
            {
                return _programfilesX86;
            }
            set
            {
                _programfilesX86 = value;
            }
        }

        /// <summary> Gets/Sets the systemDrive. </summary>
        public string SystemDrive
        {
            get
            {
                return _systemDrive;
            }
            set
            {
                _systemDrive = value;
            }
        }

        /// <summary> Gets/Sets the systemRoot. </summary>
        public string SystemRoot
        {
            get
            {
                return _systemRoot;
            }
            set
            {
                _systemRoot = value;
            }
        }

        /// <summary> Gets/Sets the programData. </summary>
        public string ProgramData
        {
            get
            {
                return _programData;
            }
            set
            {
                _programData = value;
            }
        }

        /// <summary> Gets/Sets the windir. </summary>
        public string Windir
        {
            get
            {
                return _windir;
            }
            set
            {
                _windir = value;
            }
        }

        /// <summary> Gets/Sets the allUsersProfile. </summary>
        public string AllUsersProfile
        {
            get
            {
                return _allUsersProfile;
            }
            set
            {
                _allUsersProfile = value;
            }
        }

        /// <summary> Gets/Sets the stopscanning. </summary>
        public bool Stopscanning
        {
            get
            {
                return _stopscanning;
            }
            set
            {
                _stopscanning = value;
            }
        }

        /// <summary> Gets/Sets the login. </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                _login = value;
            }
        }

        /// <summary> Gets/Sets the password. </summary>
        public SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        /// <summary> Gets/Sets the domain ADSI. </summary>
        public string DomainAdsi
        {
            get
            {
                return _domainAdsi;
            }
            set
            {
                _domainAdsi = value;
            }
        }

        /// <summary> Gets/Sets the ad Site. </summary>
        public string ADsite
        {
            get
            {
                return _adsite;
            }
            set
            {
                _adsite = value;
            }
        }

        /// <summary> Gets/Sets the bias. </summary>
        public string Bias
        {
            get
            {
                return _bias;
            }
            set
            {
                _bias = value;
            }
        }

        /// <summary> Gets/Sets the username. </summary>
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        /// <summary> Gets/Sets the userdomain. </summary>
        public string Userdomain
        {
            get
            {
                return _userdomain;
            }
            set
            {
                _userdomain = value;
            }
        }

        /// <summary>
        /// Gets/Sets the section last scanned times.
        /// </summary>
        public Dictionary<int, LastScannedField> SectionLastScannedTimes { get => _sectionLastScannedTimes; set => _sectionLastScannedTimes = value; }

        /// <summary>
        /// Gets/Sets the wait times.
        /// </summary>
        public Dictionary<string, WaitTimeField> TblWaitTime
        {
            get
            {
                return _tblWaitTime;
            }
            set
            {
                _tblWaitTime = value;
            }
        }

        /// <summary> Is this a 64bit asset. </summary>
        public bool Is64Bit { get => _is64Bit; set => _is64Bit = value; }

        /// <summary>
        /// Gets/Sets the loggedon.
        /// </summary>
        public DateTime Loggedon { get => _loggedon; set => _loggedon = value; }

        /// <summary>
        /// Gets/Sets the isNotCurrentDomain.
        /// </summary>
        public bool IsNotCurrentDomain { get => _isNotCurrentDomain; set => _isNotCurrentDomain = value; }

        /// <summary> Gets/Sets the ou. </summary>
        public string OU { get => _ou; set => _ou = value; }
        
        /// <summary> Gets/Sets the otherTypeDescription. </summary>
        public string OtherTypeDescription { get => _otherTypeDescription; set => _otherTypeDescription = value; }
        
        /// <summary>
        /// PartOfDomain is independent of Domain. A domain name can be set while this stays false,
        /// and the reverse.
        /// </summary>
        public bool PartOfDomain { get => _partOfDomain; set => _partOfDomain = value; }

        /// <summary>
        /// Gets/Sets the LoggedOnUserSID.
        /// </summary>
        public string LoggedOnUserSID { get => _loggedOnUserSid; set => _loggedOnUserSid = value; }

        /// <summary>
        /// Gets/Sets the isRpcUnavailable.
        /// </summary>
        public bool IsRPCUnavailable { get => _isRpcUnavailable; set => _isRpcUnavailable = value; }

        /// <summary>
        /// The list starts empty and keeps the order callers add in. Duplicates are not removed,
        /// and the setter replaces the reference, null included.
        /// </summary>
        public List<string> FallBackTargets { get => _fallBackTargets; set => _fallBackTargets = value; }

        /// <summary> Gets/Sets the windowsProducttype. </summary>
        public int WindowsProducttype { get => _windowsProducttype; set => _windowsProducttype = value; }

        /// <summary> Gets/Sets the windowsServicepack. </summary>
        public string WindowsServicepack { get => _windowsServicepack; set => _windowsServicepack = value; }

        /// <summary> Gets/Sets the FQDN. </summary>
        public string FQDN { get => _fqdn; set => _fqdn = value; }

        /// <summary>
        /// Gets/Sets the windowsVersion.
        /// </summary>
        public WindowsVersion WindowsVersion { get => _windowsVersion; set => _windowsVersion = value; }

        /// <summary>
        /// Returns the "Logging description" of this AssetClass. 
        /// </summary>
        public string LoggingDescription => _loggingDescription;
        
        #endregion
     
    }
}
