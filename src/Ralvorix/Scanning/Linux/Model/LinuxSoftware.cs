/*
 * Records one software entry as six strings: name, version, description, install date, release and
 * architecture. Each value is stored as given, with no parsing.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {

    public class LinuxSoftware {

        /// <summary>
        /// The backing fields are hidden from the debugger, so only the properties show.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _version;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _description;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _installDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _release;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _architecture;

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string Version {
            get { return _version; }
            set { _version = value; }
        }

        public string Description {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// InstallDate is text rather than a DateTime, so its format is whatever the setter
        /// received.
        /// </summary>
        public string InstallDate {
            get { return _installDate; }
            set { _installDate = value; }
        }

        public string Release {
            get { return _release; }
            set { _release = value; }
        }

        public string Architecture {
            get { return _architecture; }
            set { _architecture = value; }
        }
        

        /// <summary>
        /// Returns Name alone, so a displayed list of entries shows just the names. If Name was
        /// never set, the result is null.
        /// </summary>
        public override string ToString() {
            return Name;
        }
    }
}
