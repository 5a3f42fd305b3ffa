/*
 * Holds one device record as a plain data entity. Scalar properties cover identity, hardware,
 * enrollment, sync and support dates, and four child lists cover volumes, TPM entries, active time
 * ranges and recent users. Nullable dates and numbers let absent values stay null rather than fall
 * back to a type default.
 */
namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class ChromeOs : IEntity
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public string AnnotatedAssetId { get; set; }
        public string AnnotatedLocation { get; set; }
        public string AnnotatedUser { get; set; }
        public string BootMode { get; set; }
        public string DeviceId { get; set; }
        public string EthernetMacAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public DateTime? LastEnrollmentTime { get; set; }
        public DateTime? LastSync { get; set; }
        public string MacAddress { get; set; }
        public string Meid { get; set; }
        public string Model { get; set; }
        public string Notes { get; set; }
        public string OrderNumber { get; set; }
        public string OrgUnitPath { get; set; }
        public string OsVersion { get; set; }
        public string PlatformVersion { get; set; }
        public string SerialNumber { get; set; }
        public string Status { get; set; }
        public DateTime? SupportEndDate { get; set; }
        public long? SystemRamTotal { get; set; }
        public bool? WillAutoRenew { get; set; }
        /// <summary>
        /// LastChanged is not nullable, so it holds DateTime.MinValue until something assigns it.
        /// </summary>
        public DateTime LastChanged { get; set; }
        public Asset Asset { get; set; }

        /// <summary>
        /// All four lists start empty, so a new instance can be added to without null checks,
        /// though a setter can still replace a list with null.
        /// </summary>
        public List<ChromeOsVolume> Volumes { get; set; } = new List<ChromeOsVolume>();

        public List<ChromeOsTpm> ChromeOsTpms { get; set; } = new List<ChromeOsTpm>();

        public List<ChromeOsActiveTimeRange> ActiveTimeRanges { get; set; } = new List<ChromeOsActiveTimeRange>();

        public List<ChromeOsRecentUser> RecentUsers { get; set; } = new List<ChromeOsRecentUser>();
    }
}
