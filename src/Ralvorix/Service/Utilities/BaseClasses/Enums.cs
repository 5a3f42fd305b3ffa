/*
 * Shared enums and one constants class for scanning: asset error kinds, asset types, execution
 * modes, HTTP protocols, scan methods, scan result kinds, schedule types and Windows versions. A
 * few members carry a Description attribute with display text that differs from the member name;
 * the System.ComponentModel import supplies that attribute.
 */
using System.ComponentModel;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    /// <summary>
    /// Error codes run from 0 to 29 without gaps; DefaultError, at 0, is the default value.
    /// </summary>
    public enum AssetErrorType
    {
        DefaultError = 0,
        AccessDenied = 1,
        RpcUnavailable = 2,
        IPUnresolvable = 3,
        PingFailed = 4,
        WMIServiceDisabled = 5,
        SSHError = 6,
        VmwareError = 7,
        LinuxSoftwareError = 8,
        LinuxTtyRequired = 9,
        LinuxNoSudoRights = 10,
        LinuxNotInstalled = 11,
        LinuxWrongSudoPassword = 12,
        LinuxMacError = 13,
        SSHUndefinedCredentials = 14,
        SSHGlobalCredentials = 15,
        MacSshUnavailable = 16,
        LinuxSshUnavailable = 17,
        IncompleteScan = 18,
        VmwareUndefinedCredentials = 19,
        EnableSnmp = 20,
        NoValidCredentials = 21,
        UnixSshUnavailable = 22,
        UnableToConnect = 23,
        NoValidPowershellCredentials = 24,
        PowershellConnectionFailed = 25,
        PowerShellStreamError = 26,
        ExchangeErrors = 27,
        WindowsClusterLogErrors = 28,
        HyperVLogErrors = 29
    }

    /// <summary>
    /// Asset type codes are sparse. Windows is -1 and Unknown is 0, and there are gaps such as 7 to
    /// 9, 14, 21 and 23. Casting an unlisted code still yields a value, but one with no member
    /// name.
    /// </summary>
    public enum AssetTypes
    {
        Windows = -1,
        Unknown = 0,
        Networkdevice = 1,
        Firewall = 2,
        NAS = 3,
        Router = 4,
        SAN = 5,
        Switch = 6,
        VoipPhone = 10,
        Linux = 11,
        Unix = 12,
        Macintosh = 13,
        Webserver = 15,
        Printer = 16,
        WirelessAccessPoint = 17,
        Vmwareserver = 18,
        Fibreswitch = 19,
        UPS = 20,
        WindowsCE = 22,
        Camera = 24,
        VoipGateway = 30,
        RemoteAccessController = 38,
        Hub = 40,
        Bridge = 41,
        Xenserver = 52,
        Mailserver = 53,
        FtpServer = 57,
        MusicSystem = 65,
        IOS = 68,
        VCenter = 69,
        /// <summary>
        /// The Description supplies display text with a space, which a member name cannot contain.
        /// </summary>
        [Description("Vmware Guest")]
        VmwareGuest = 70,
        CitrixPool = 71,
        CitrixGuest = 72,
        AzureResourceGroup = 73,
        AzureVM = 74,
        AwsEc2Vpc = 76,
        AwsEc2Classic = 77,
        AwsEc2Instance = 78,
        ChromeOs = 84,
        Chromecast = 85,
        GameDevice = 86,
        SmartTv = 87,
        DvdBluray = 88,
        HomeAutomation = 89,
        MediaSystem = 90,
        WindowsPhone = 91,
        /// <summary>
        /// The Description keeps the hyphen and space that the member name cannot hold.
        /// </summary>
        [Description("Hyper-V Guest")]
        HyperVGuest = 92,
        BlackBerry = 93,
        Android = 200,
        CellPhone = 201,
        iPad = 204,
        iPod = 205,
        iPhone = 206,
        Monitor = 208
    };

    /// <summary>
    /// Modes start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum ExecutionMode
    {
        System = 1,
        Credential = 2,
        LoggedOnUser = 3
    }

    /// <summary>
    /// Protocols start at 1; each Description text equals its member name.
    /// </summary>
    public enum HTTPProtocol
    {
        [Description("HTTP")] HTTP = 1,
        [Description("HTTPS")] HTTPS = 2
    }

    /// <summary>
    /// Scan method codes run from 0 to 18 without gaps; Unknown, at 0, is the default.
    /// </summary>
    public enum ScanMethod
    {
        Unknown = 0,
        NotAScan = 1,
        Rescan = 2,
        ActiveScanning = 3,
        Workgroup = 4,
        Scheduled = 5,
        EventLog = 6,
        IpRange = 7,
        BatchScanning = 8,
        Group = 9,
        LsClient = 10,
        LsPush = 11,
        LsTrigger = 12,
        RescanAfterDeployment = 13,
        LsFallBack = 14,
        DalteLor = 15,
        PerformanceCounters = 16,
        ChromeOs = 17,
        AirWatch = 18
    }

    /// <summary>
    /// Linux is 0, so an unset value reads as Linux.
    /// </summary>
    public enum ScanResultType
    {
        Linux = 0,
        Mac = 1
    }

    /// <summary>
    /// Plain int constants rather than an enum, so they compare directly with int values: Computer
    /// 1, Adsi 2.
    /// </summary>
    public static class ScheduleScanType
    {
        public const int Computer = 1;
        public const int Adsi = 2;
    }

    /// <summary>
    /// Schedule kinds are numbered 1 to 3; the default 0 matches none of them.
    /// </summary>
    public enum ScheduleType
    {
        RunNow = 1,
        AfterScan = 2,
        OnSchedule = 3,
    }

    /// <summary>
    /// Values rise in release order, so numeric comparisons such as &gt;= Win7 hold. Other is -1,
    /// below Unknown at 0. Win10 jumps to 100, and OtherFuture is int.MaxValue, above every other
    /// value.
    /// </summary>
    public enum WindowsVersion
    {
        Other = -1,
        Unknown = 0,
        WinNT = 40,
        Win2000 = 50,
        WinXP = 51,
        Win2003 = 52,
        WinVista = 60,
        Win7 = 61,
        Win8 = 62,
        Win8_1 = 63,
        Win10 = 100,
        OtherFuture = int.MaxValue
    }
}
