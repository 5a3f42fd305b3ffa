/*
 * Holds five text values as a mutable record in which each public property simply reads and writes
 * its private field. No value is parsed or checked, so identifiers such as NetworkId and NodeId
 * stay strings and may be null or empty.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAppleTalk
    {
        /// <summary>
        /// Backing fields are hidden from the debugger's variable view, and the properties of the
        /// same names show their values instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string configMethod;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string defaultZone;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string interfaceName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string networkId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string nodeId;

        public string ConfigMethod
        {
            get
            {
                return this.configMethod;
            }
            set
            {
                this.configMethod = value;
            }
        }

        public string DefaultZone
        {
            get
            {
                return this.defaultZone;
            }
            set
            {
                this.defaultZone = value;
            }
        }

        public string InterfaceName
        {
            get
            {
                return this.interfaceName;
            }
            set
            {
                this.interfaceName = value;
            }
        }

        public string NetworkId
        {
            get
            {
                return this.networkId;
            }
            set
            {
                this.networkId = value;
            }
        }

        public string NodeId
        {
            get
            {
                return this.nodeId;
            }
            set
            {
                this.nodeId = value;
            }
        }

        /// <summary>
        /// Nothing is initialised here, so each of the five properties reads null until a caller
        /// sets it.
        /// </summary>
        public MacAppleTalk() : base()
        {
        }
    }
}
