/*
 * Holds the operating system details recorded for one asset: edition, locale codes, data execution
 * prevention flags, memory and paging sizes, service pack numbers, licensing and paths. The
 * numeric and flag values are nullable, so a property that was never reported stays null instead
 * of reading as zero or false.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class Operatingsystem
    {
        public int Osid { get; set; }

        public int AssetId { get; set; }

        public string BuildType { get; set; }

        public string Caption { get; set; }

        public string Codeset { get; set; }

        public string Countrycode { get; set; }

        public decimal? Currenttimezone { get; set; }

        public bool? DataExecutionPrevention32BitApplications { get; set; }

        public bool? DataExecutionPreventionAvailable { get; set; }

        public bool? DataExecutionPreventionDrivers { get; set; }

        public decimal? DataExecutionPreventionSupportpolicy { get; set; }

        public bool? Debug { get; set; }

        public decimal? EncryptionLevel { get; set; }

        public int? ForegroundApplicationBoost { get; set; }

        /// <summary>
        /// InstallDate is nullable while Lastchanged is not, so only InstallDate can record an
        /// unknown date.
        /// </summary>
        public DateTime? InstallDate { get; set; }

        public bool? LargeSystemCache { get; set; }

        public decimal? MaxProcessMemorySize { get; set; }

        public decimal? NumberOfLicensedUsers { get; set; }

        public string Organization { get; set; }

        public decimal? OsLanguage { get; set; }

        public decimal? OsProductSuite { get; set; }

        public decimal? OsType { get; set; }

        public string OtherTypeDescription { get; set; }

        public string PlusProductId { get; set; }

        public string PlusVersionNumber { get; set; }

        public decimal? ProductType { get; set; }

        public string RegisteredUser { get; set; }

        public string SerialNumber { get; set; }

        public decimal? ServicePackMajorVersion { get; set; }

        public decimal? ServicePackMinorVersion { get; set; }

        public decimal? SizeStoredInPagingFiles { get; set; }

        public decimal? Suitemask { get; set; }

        public string SystemDevice { get; set; }

        public string SystemDrive { get; set; }

        public decimal? TotalVirtualMemorysize { get; set; }

        public decimal? TotalVisibleMemorySize { get; set; }

        public string Version { get; set; }

        public string WindowsDirectory { get; set; }

        public DateTime Lastchanged { get; set; }

        /// <summary>
        /// Stamps Lastchanged with DateTime.Now, which is local time. Every other property keeps
        /// its default: null for the nullable ones and 0 for Osid and AssetId.
        /// </summary>
        public Operatingsystem()
        {
            Lastchanged = DateTime.Now;
        }
    }
}
