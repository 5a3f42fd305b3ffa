namespace Ralvorix.Service.Domain.Lec
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class KinesisMetaData.
    /// </summary>
    [ComVisible(false)]
    public class KinesisMetaData
    {
        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public short Progress { get; set; }

        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        /// <value>
        /// The total.
        /// </value>
        public short Total { get; set; }

        /// <summary>
        /// Gets or sets the Ralvorix version.
        /// </summary>
        /// <value>
        /// The Ralvorix version.
        /// </value>
        public string LsVersion { get; set; }
    }
}
