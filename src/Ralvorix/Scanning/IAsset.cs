/*
 * Declares data only, many properties plus GetScanMethod, so an asset carries scan state between
 * steps but no scanning logic. The platform results ride on it as LinuxScanResult and
 * MacScanResult. Every member can be set through the interface except IsVistaOrLater, IsWin2000,
 * AssetIdNumeric and Mac, which callers can only read, so their values come from the implementing
 * class.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Ralvorix.Scanning.Linux;
using Ralvorix.Scanning.Mac;
using Ralvorix.Service.Domain.Enums;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.MacAddresses;

namespace Ralvorix.Scanning
{
    /// <summary>
    /// One asset during a scan, as the scanners, mappers and loggers use it (the agent's LinuxAsset and
    /// MacAsset implement it).
    /// </summary>
    public interface IAsset : IHasLoggingDescription
    {
        AssetTypes AssetType { get; set; }
        DateTime Loggedon { get; set; }
        Dictionary<int, LastScannedField> SectionLastScannedTimes { get; set; }
        Dictionary<string, WaitTimeField> TblWaitTime { get; set; }
        /// <summary>
        /// Nullable, so null means no host type has been set, which is distinct from every HostType
        /// value.
        /// </summary>
        HostType? HostType { get; set; }
        IMacAddressCollection MacAddresses { get; set; }
        LinuxScanResult LinuxScanResult { get; set; }
        List<AssetError> AssetErrors { get; set; }
        List<string> FallBackTargets { get; set; }
        MacScanResult MacScanResult { get; set; }
        ScanMethod ScanMethod { get; set; }
        ScannedBy ScannedBy { get; set; }
        /// <summary>
        /// Held as a SecureString rather than a string. Its characters are reached through
        /// marshalling or NetworkCredential, and disposing it clears them.
        /// </summary>
        SecureString Password { get; set; }
        WindowsVersion WindowsVersion { get; set; }
        bool DmidecodeNotInstalled { get; set; }
        bool ForceFullRescan { get; set; }
        bool Is64Bit { get; set; }
        bool IsNotCurrentDomain { get; set; }
        bool IsRPCUnavailable { get; set; }
        /// <summary>
        /// These two flags have no setters, while WindowsVersion and OSVersion are settable, so
        /// callers can't assign the flags directly.
        /// </summary>
        bool IsVistaOrLater { get; }
        bool IsWin2000 { get; }
        bool PartOfDomain { get; set; }
        bool ScanOnIP { get; set; }
        bool Stopscanning { get; set; }
        bool isSolaris { get; set; }
        /// <summary>
        /// AssetIdNumeric is read-only beside the settable string AssetID, so the two can't be
        /// assigned separately through the interface.
        /// </summary>
        int AssetIdNumeric { get; }
        int WindowsProducttype { get; set; }
        long Uptime { get; set; }
        string ADsite { get; set; }
        string AllUsersProfile { get; set; }
        string AssetID { get; set; }
        string AssetName { get; set; }
        string AssetUnique { get; set; }
        string Bias { get; set; }
        string DalteLorVersion { get; set; }
        string Description { get; set; }
        string Domain { get; set; }
        string DomainAdsi { get; set; }
        string FQDN { get; set; }
        string GetScanMethod();
        string Hostname { get; set; }
        string IpAddress { get; set; }
        string IpAddressV6 { get; set; }
        string LoggedOnUserSID { get; set; }
        string Login { get; set; }
        /// <summary>
        /// Unlike MacAddresses, Mac has no setter, so callers can read it but not assign it.
        /// </summary>
        string Mac { get; }
        string Manufacturer { get; set; }
        string Model { get; set; }
        string OSBuildNumber { get; set; }
        string OSVersion { get; set; }
        string OScode { get; set; }
        string OU { get; set; }
        string OtherTypeDescription { get; set; }
        string ProgramData { get; set; }
        string Programfiles { get; set; }
        string ProgramfilesX86 { get; set; }
        string ScanDestination { get; set; }
        string ScanMethodDescription { get; set; }
        string SerialNumber { get; set; }
        string SystemDrive { get; set; }
        string SystemRoot { get; set; }
        string SystemSKU { get; set; }
        string Userdomain { get; set; }
        string Username { get; set; }
        string Windir { get; set; }
        string WindowsServicepack { get; set; }
    }
}
