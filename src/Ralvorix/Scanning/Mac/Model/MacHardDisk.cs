/*
 * Holds one disk-usage row as six text values for filesystem, size, used, available, percentage
 * and mount point, each a get/set property over a hidden private field. Nothing converts them, so
 * Size, Used and Available cannot be summed or compared numerically without parsing. A new
 * instance reads null for all six.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacHardDisk
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string filesystem;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string size;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string used;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string available;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string percentage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mountedOn;

        public string Filesystem
        {
            get { return this.filesystem; }
            set { this.filesystem = value; }
        }
        public string Size
        {
            get { return this.size; }
            set { this.size = value; }
        }
        public string Used
        {
            get { return this.used; }
            set { this.used = value; }
        }
        public string Available
        {
            get { return this.available; }
            set { this.available = value; }
        }
        /// <summary>
        /// Percentage is text too, so whether it carries a percent sign depends on what the caller
        /// stored; parse it with that in mind.
        /// </summary>
        public string Percentage
        {
            get { return this.percentage; }
            set { this.percentage = value; }
        }
        public string MountedOn
        {
            get { return this.mountedOn; }
            set { this.mountedOn = value; }
        }
    }
}
