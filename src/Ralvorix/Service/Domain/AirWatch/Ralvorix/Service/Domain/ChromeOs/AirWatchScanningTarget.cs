using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Ralvorix.Service.Domain.ChromeOs
{
    /// <summary>
    /// Scan target for the device management service, tied to a ScanSchedule that decides when it
    /// runs again.
    /// </summary>
    [ComVisible(false)]
    public class AirWatchScanningTarget : IEntity, IClonable<AirWatchScanningTarget>
    {
        #region Properties
        /// <summary>
        /// The unique ID of the <see cref="AirWatchScanningTarget"/>.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The unique ID of the associated <see cref="ScanSchedule"/>.
        /// </summary>
        public int ScheduleId { get; set; }

        /// <summary>
        /// The associated <see cref="ScanSchedule"/>.
        /// </summary>
        public ScanSchedule Schedule { get; set; }

        /// <summary>
        /// True <see cref="bool"/>, if the <see cref="AirWatchScanningTarget"/> is available.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The <see cref="DateTime"/> that the <see cref="AirWatchScanningTarget"/> was last performed.
        /// </summary>
        public DateTime? LastScanned { get; set; }

        /// <summary>
        /// True <see cref="bool"/>, forces scan to start immediately.
        /// </summary>
        public bool? ScanNow { get; set; }

        /// <summary>
        /// Description of the <see cref="AirWatchScanningTarget"/>.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Contains the last error message.
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// Name of the server that last processed this <see cref="AirWatchScanningTarget"/>.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Date of the last modification of this <see cref="AirWatchScanningTarget"/>.
        /// </summary>
        public DateTime? LastUpdate { get; set; }
        #endregion

        #region Constructors
        /// <inheritdoc cref="AirWatchScanningTarget"/>
        /// <summary>
        /// Public Constructor <see cref="AirWatchScanningTarget"/> class.
        /// </summary>
        public AirWatchScanningTarget()
        {
            // Starts at the zero tick (DateTime.MinValue) rather than null, so a new target still
            // compares as older than any real update.
            this.LastUpdate = new DateTime(0);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clone the object.
        /// </summary>
        /// <returns> cloned object </returns>
        public AirWatchScanningTarget Clone()
        {
            // Schedule is deep-cloned and every other member is a value or an immutable string, so
            // the copy shares no mutable state; a null Schedule throws here.
            AirWatchScanningTarget clone = new AirWatchScanningTarget
            {
                Id = this.Id,
                ScheduleId = this.ScheduleId,
                Schedule = this.Schedule.Clone(),
                Enabled = this.Enabled,
                LastScanned = this.LastScanned,
                ScanNow = this.ScanNow,
                Description = this.Description,
                ErrorText = this.ErrorText,
                ServerName = this.ServerName,
                LastUpdate = this.LastUpdate
            };
            return clone;
        }

        /// <summary>
        /// Should the <see cref="AirWatchScanningTarget"/> be scanned now?
        /// </summary>
        /// <returns>
        /// True <see cref="bool"/>, if the <see cref="AirWatchScanningTarget"/> should be. Otherwise, false.
        /// </returns>
        public bool IsScanNow()
        {
            // A disabled target is never scanned, even if ScanNow is set or it has never run.
            if (!this.Enabled)
            {
                return false;
            }

            // Checks run in this order: never scanned, then forced by ScanNow, then the schedule.
            // Schedule is only consulted in the last case, where LastScanned always has a value.
            return (!this.LastScanned.HasValue || (this.ScanNow.HasValue && this.ScanNow.Value)) || this.Schedule.IsScheduledNow(this.LastScanned);
        }
        #endregion
    }
}
