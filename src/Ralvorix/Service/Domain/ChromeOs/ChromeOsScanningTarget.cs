namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes a Chromebook scan job: its schedule, its enabled state and its last scan.
    /// </summary>
    [ComVisible(false)]
    public class ChromeOsScanningTarget : IEntity, IClonable<ChromeOsScanningTarget>
    {
        /// <summary>
        ///     Gets or sets the ChromeOs scanning identifier id.
        /// </summary>
        /// <value>The ChromeOs scanning identifier id.</value>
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
        ///     Gets or sets the name of the server that should scan this target.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName { get; set; }

        /// <summary>
        ///     Gets or sets the last update.
        /// </summary>
        /// <value>The last update.</value>
        public DateTime? LastUpdate { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChromeOsScanningTarget" /> class.
        /// </summary>
        public ChromeOsScanningTarget()
        {
            // LastUpdate starts at tick zero rather than null, so a new target always reads as
            // having the minimum date.
            LastUpdate = new DateTime(0);
        }

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns>A clone of this instance</returns>
        public ChromeOsScanningTarget Clone()
        {
            // Schedule must not be null here, because Clone is called on it. The copy gets its own
            // schedule instance, while every other field is copied by value.
            var result = new ChromeOsScanningTarget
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
                // A target that has never been scanned, or whose ScanNow is true, scans at once.
                // Otherwise the schedule decides based on the last scan time. Schedule must be
                // non-null on that path.
                result = LastScanned.HasValue && (!ScanNow.HasValue || !ScanNow.Value) ? Schedule.IsScheduledNow(LastScanned) : true;
            }
            return result;
        }
    }
}
