namespace Ralvorix.Service.Domain.Sccm
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes a configuration-management scan job. Its schedule rules match
    /// ChromeOsScanningTarget, with an added Name.
    /// </summary>
    [ComVisible(false)]
    public class SccmScanningTarget : IEntity, IClonable<SccmScanningTarget>
    {
        /// <summary>
        ///     Gets or sets the SCCM scanning identifier id.
        /// </summary>
        /// <value>The SCCM scanning identifier id.</value>
        public int Id { get; set; }

        /// <summary>
        ///     Gets or sets the schedule identifier.
        /// </summary>
        /// <value>The id.</value>
        public int ScheduleId { get; set; }

        /// <summary>
        ///     Gets or sets the schedule configuration.
        /// </summary>
        /// <value>The schedule.</value>
        public ScanSchedule Schedule { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        ///     Gets or sets the last scanned date.
        /// </summary>
        /// <value>The last scanned.</value>
        public DateTime? LastScanned { get; set; }

        /// <summary>
        ///     Gets or sets the scan now value.
        /// </summary>
        /// <value>The scan now.</value>
        public bool? ScanNow { get; set; }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets the error text.
        /// </summary>
        /// <value>The error text.</value>
        public string ErrorText { get; set; }

        /// <summary>
        ///     Gets or sets the server name.
        /// </summary>
        /// <value>The server name.</value>
        public string ServerName { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the last update.
        /// </summary>
        /// <value>The last update.</value>
        public DateTime? LastUpdate { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SccmScanningTarget" /> class.
        /// </summary>
        public SccmScanningTarget()
        {
            // LastUpdate starts at tick zero rather than null.
            LastUpdate = new DateTime(0);
        }

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns>A clone of this instance</returns>
        public SccmScanningTarget Clone()
        {
            // Schedule must be non-null because Clone is called on it. The copy gets its own
            // schedule instance.
            var result = new SccmScanningTarget
            {
                Id = Id,
                ScheduleId = ScheduleId,
                Schedule = Schedule.Clone(),
                Enabled = Enabled,
                LastScanned = LastScanned,
                ScanNow = ScanNow,
                Description = Description,
                ErrorText = ErrorText,
                ServerName = ServerName,
                Name = Name,
                LastUpdate = LastUpdate
            };
            return result;
        }

        /// <summary>
        ///     Determines whether this instance is scan now.
        /// </summary>
        /// <returns><c>true</c> if this instance is scan now; otherwise, <c>false</c>.</returns>
        public bool IsScanNow()
        {
            bool result;
            // A disabled target never scans, even when ScanNow is set.
            if (!Enabled)
            {
                result = false;
            }
            else
            {
                // A target with no previous scan, or with ScanNow true, scans immediately.
                // Otherwise the schedule is checked against LastScanned, which requires Schedule
                // to be non-null.
                result = LastScanned.HasValue && (!ScanNow.HasValue || !ScanNow.Value) ? Schedule.IsScheduledNow(LastScanned) : true;
            }
            return result;
        }
    }
}
