/*
 * Stores one optical drive's vendor, path, product, bus and mount as plain strings. Each property
 * reads and writes its own backing field with no checks.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {
    public class LinuxOpticalDrive {
        /// <summary>
        /// The fields are hidden from the debugger, leaving only the properties visible.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _vendor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _path;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _product;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _bus;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mount;

        public string Vendor {
            get { return _vendor; }
            set { _vendor = value; }
        }

        public string Path {
            get { return _path; }
            set { _path = value; }
        }

        public string Product {
            get { return _product; }
            set { _product = value; }
        }

        public string Bus {
            get { return _bus; }
            set { _bus = value; }
        }

        /// <summary>
        /// Mount is null until a caller sets it.
        /// </summary>
        public string Mount {
            get { return _mount; }
            set { _mount = value; }
        }
    }
}
