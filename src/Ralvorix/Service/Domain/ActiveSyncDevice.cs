/*
 * Describes one mobile device record with its identity, access state, wipe history, sync times and
 * owning mailbox as settable properties. The class is abstract, so only derived types can be
 * created, and it has no logic of its own.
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

        /// <summary>
        /// The three wipe times are nullable, so a device never asked to wipe keeps them null
        /// rather than holding a default date.
        /// </summary>
        public DateTime? DeviceWipeRequestTime { get; set; }

        public DateTime? DeviceWipeSentTime { get; set; }

        public DateTime? DeviceWipeAckTime { get; set; }

        public DateTime? FirstSyncTime { get; set; }

        /// <summary>
        /// This is nullable, unlike the int Id, so a record may exist without this value.
        /// </summary>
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

        public int? NumberOfFoldersSynced { get; set; }
    }
}
