namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One storage volume of a device, with free and total space. Both can be null when they were
    /// not reported.
    /// </summary>
    [ComVisible(false)]
    public class ChromeOsVolume : IEntity
    {
        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; set; }

        /// <summary>
        ///     Gets or sets the ChromeOS device identifier.
        /// </summary>
        /// <value>The Chrome OS device identifier.</value>
        public int ChromeOsId { get; set; }

        /// <summary>
        ///     Gets or sets the volume identifier.
        /// </summary>
        /// <value>The volume identifier.</value>
        public string VolumeId { get; set; }

        /// <summary>
        ///     Gets or sets the storage free.
        /// </summary>
        /// <value>The storage free.</value>
        public long? StorageFree { get; set; }

        /// <summary>
        ///     Gets or sets the storage total.
        /// </summary>
        /// <value>The storage total.</value>
        public long? StorageTotal { get; set; }

        /// <summary>
        ///     Gets or sets the last changed.
        /// </summary>
        /// <value>The last changed.</value>
        public DateTime LastChanged { get; set; }
    }
}
