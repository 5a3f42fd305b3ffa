namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TPM details reported for one device, linked through ChromeOsId. All descriptive fields are
    /// kept as strings, as received.
    /// </summary>
    [ComVisible(false)]
    public class ChromeOsTpm : IEntity
    {
        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; set; }

        /// <summary>
        ///     Gets or sets the ChromeOs device identifier.
        /// </summary>
        /// <value>The ChromeOs device identifier.</value>
        public int ChromeOsId { get; set; }

        /// <summary>
        ///     Gets or sets the family.
        /// </summary>
        /// <value>The family.</value>
        public string Family { get; set; }

        /// <summary>
        ///     Gets or sets the firmware version.
        /// </summary>
        /// <value>The firmware version.</value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        ///     Gets or sets the manufacturer code.
        /// </summary>
        /// <value>The manufacturer code.</value>
        public string ManufacturerCode { get; set; }

        /// <summary>
        ///     Gets or sets the spec level.
        /// </summary>
        /// <value>The spec level.</value>
        public string SpecLevel { get; set; }

        /// <summary>
        ///     Gets or sets the model number.
        /// </summary>
        /// <value>The model number.</value>
        public string ModelNumber { get; set; }

        /// <summary>
        ///     Gets or sets the vendor specific.
        /// </summary>
        /// <value>The vendor specific.</value>
        public string VendorSpecific { get; set; }

        /// <summary>
        ///     Gets or sets the last changed.
        /// </summary>
        /// <value>The last changed.</value>
        public DateTime LastChanged { get; set; }
    }
}
