/*
 * Holds a sound card's parent, card and vendor as three plain strings behind direct get/set
 * properties.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {

    public class LinuxSoundCard {
        /// <summary>
        /// The backing fields are hidden from the debugger, so only the properties appear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _parent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _card;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _vendor;

        public string Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        public string Card {
            get { return _card; }
            set { _card = value; }
        }

        public string Vendor {
            get { return _vendor; }
            set { _vendor = value; }
        }
    }
}
