/*
 * Holds the attributes of one ActiveSync device as settable properties with no behavior of its
 * own; being abstract, it is created only through a derived type. Text fields default to null, and
 * the timestamps, the Guid and the folder count are nullable, so an absent value stays distinct
 * from a default one.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public abstract class ActiveSyncDevice
    {
        public int Id { get; set; }

        public string ClientType { get; set; }

        public string DeviceAccessControlRule { get; set; }

        public string DeviceAccessState { get; set; }

        public string DeviceAccessStateReason { get; set; }

        public string DeviceActiveSyncVersion { get; set; }

        public string DeviceFriendlyName { get; set; }

        public string Name { get; set; }

        public string DeviceId { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceOs { get; set; }

        public string DevicePolicyApplicationStatus { get; set; }

        public string DeviceType { get; set; }

        public string DeviceUserAgent { get; set; }

        public DateTime? DeviceWipeRequestTime { get; set; }

        public DateTime? DeviceWipeSentTime { get; set; }

        public DateTime? DeviceWipeAckTime { get; set; }

        public DateTime? FirstSyncTime { get; set; }

        public Guid? Guid { get; set; }

        public string Identity { get; set; }

        public DateTime? LastPolicyUpdateTime { get; set; }

        public DateTime? LastSyncAttemptTime { get; set; }

        public DateTime? LastSuccessSync { get; set; }

        public string LastDeviceWipeRequestor { get; set; }

        public string Mailbox { get; set; }

        public string DeviceImei { get; set; }

        public string DeviceOSLanguage { get; set; }

        public string DevicePhoneNumber { get; set; }

        public string DeviceMobileOperator { get; set; }

        /// <summary>
        /// Null means no count was set, which is distinct from zero folders synced.
        /// </summary>
        public int? NumberOfFoldersSynced { get; set; }
    }
}
