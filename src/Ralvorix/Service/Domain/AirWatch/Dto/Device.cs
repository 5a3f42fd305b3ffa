/*
 * Device record shaped after a JSON payload. It mixes plain strings with wrapper objects for ids
 * such as EasIds, LocationGroupId, User, PlatformId and ModelId, and a name string often sits
 * beside each wrapper. There is no constructor, so the object-typed members and the
 * DeviceNetworkInfo list stay null until they are set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    [ComVisible(false)]
    public class Device
    {

        #region Airwatchdevice json properties
        public EasIds EasIds { get; set; }
        public string Udid { get; set; }
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
        public string Imei { get; set; }
        public string EasId { get; set; }
        public string AssetNumber { get; set; }
        public string DeviceFriendlyName { get; set; }
        public LocationGroupId LocationGroupId { get; set; }
        public string LocationGroupName { get; set; }
        public UserId User { get; set; }
        public string UserName { get; set; }
        public string UserEmailAddress { get; set; }
        public string Ownership { get; set; }
        public PlatformId PlatformId { get; set; }
        public string Platform { get; set; }
        public ModelId ModelId { get; set; }
        public string Model { get; set; }
        public string OperatingSystem { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// The date fields are non-nullable DateTime, so an unset one reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime LastSeen { get; set; }
        public string EnrollmentStatus { get; set; }
        public string ComplianceStatus { get; set; }
        public bool CompromisedStatus { get; set; }
        public DateTime LastEnrolledOn { get; set; }
        public DateTime LastComplianceCheckOn { get; set; }
        public DateTime LastCompromisedCheckOn { get; set; }
        public bool IsSupervised { get; set; }
        public DeviceMCC DeviceMCC { get; set; }
        /// <summary>
        /// VirtualMemory is an int, while the physical memory figures below are long.
        /// </summary>
        public int VirtualMemory { get; set; }
        public bool IsDeviceDNDEnabled { get; set; }
        public bool IsDeviceLocatorEnabled { get; set; }
        public bool IsCloudBackupEnabled { get; set; }
        public bool IsActivationLockEnabled { get; set; }
        public bool IsNetworkTethered { get; set; }
        /// <summary>
        /// Battery level is kept as text, not as a number.
        /// </summary>
        public string BatteryLevel { get; set; }
        public bool IsRoaming { get; set; }
        public bool SystemIntegrityProtectionEnabled { get; set; }
        public int ProcessorArchitecture { get; set; }
        public long TotalPhysicalMemory { get; set; }
        public long AvailablePhysicalMemory { get; set; }
        public IList<DeviceNetworkInfo> DeviceNetworkInfo { get; set; }
        /// <summary>
        /// The numeric id is wrapped in AirWatchIdDto; Uuid is a separate string identifier.
        /// </summary>
        public AirWatchIdDto Id { get; set; }

        public string Uuid { get; set; }

        #endregion


    }
}
