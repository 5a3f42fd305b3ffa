/*
 * Carries one network interface's details as nine plain strings: name, link encapsulation, MAC,
 * IPv4 address, broadcast, mask, IPv6 address, scope and gateway. Nothing is parsed or validated,
 * so each address keeps the exact text it was set with, and any value never set stays null.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {

    public class LinuxNetworkDetection {
        /// <summary>
        /// Like every backing field here, this one is hidden from the debugger, so only the
        /// properties appear when inspecting an instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _linkEncap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mac;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ip4;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _broadcast;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mask;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ip6;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _scope;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _gateway;

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string LinkEncap {
            get { return _linkEncap; }
            set { _linkEncap = value; }
        }

        public string Mac {
            get { return _mac; }
            set { _mac = value; }
        }

        /// <summary>
        /// Ip4, Broadcast and Mask are separate, unrelated strings; setting one never updates the
        /// others.
        /// </summary>
        public string Ip4 {
            get { return _ip4; }
            set { _ip4 = value; }
        }

        public string Broadcast {
            get { return _broadcast; }
            set { _broadcast = value; }
        }

        public string Mask {
            get { return _mask; }
            set { _mask = value; }
        }

        /// <summary>
        /// Ip6 and Scope are likewise independent of each other and of the IPv4 values.
        /// </summary>
        public string Ip6 {
            get { return _ip6; }
            set { _ip6 = value; }
        }

        public string Scope {
            get { return _scope; }
            set { _scope = value; }
        }

        public string Gateway {
            get { return _gateway; }
            set { _gateway = value; }
        }
    }
}
