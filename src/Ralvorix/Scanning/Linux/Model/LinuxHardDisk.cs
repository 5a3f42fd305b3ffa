/*
 * Holds one disk entry as six strings: file system, size, used, available, percentage and mount
 * point. The values are kept exactly as given, with no parsing, units or checks. Every property
 * simply reads or writes its backing field.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {
    public class LinuxHardDisk {
        /// <summary>
        /// The backing fields are hidden from the debugger, so variable windows show only the
        /// public properties instead of each value twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _fileSystem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _size;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _used;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _available;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _percentage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mountedOn;

        public string Filesystem {
            get { return _fileSystem; }
            set { _fileSystem = value; }
        }

        public string Size {
            get { return _size; }
            set { _size = value; }
        }

        public string Used {
            get { return _used; }
            set { _used = value; }
        }

        public string Available {
            get { return _available; }
            set { _available = value; }
        }

        /// <summary>
        /// Percentage is a string, so it keeps whatever text it was set to rather than a number.
        /// </summary>
        public string Percentage {
            get { return _percentage; }
            set { _percentage = value; }
        }

        public string MountedOn {
            get { return _mountedOn; }
            set { _mountedOn = value; }
        }
    }
}
