/*
 * Carries seven text values under DHCP-style names, each as a plain get/set property over a
 * private field. Values are kept exactly as given. LeaseDuration holds text rather than a number
 * or TimeSpan. DomainNameServers and Routers are single strings, so any several addresses must be
 * packed into the one string the caller stores. Unset properties read as null.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDHCP
    {
        /// <summary>
        /// Hidden from the debugger, as are the other backing fields, so each value appears only
        /// under its property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string domainName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string domainNameServers;

        /// <summary>
        /// Stored as text, so any conversion to a duration is left to whoever reads LeaseDuration.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string leaseDuration;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string messageType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string routers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string serverIdentifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subnetMask;

        public string DomainName
        {
            get { return this.domainName; }
            set { this.domainName = value; }
        }
        public string DomainNameServers
        {
            get { return this.domainNameServers; }
            set { this.domainNameServers = value; }
        }
        public string LeaseDuration
        {
            get { return this.leaseDuration; }
            set { this.leaseDuration = value; }
        }
        public string MessageType
        {
            get { return this.messageType; }
            set { this.messageType = value; }
        }
        public string Routers
        {
            get { return this.routers; }
            set { this.routers = value; }
        }
        public string ServerIdentifier
        {
            get { return this.serverIdentifier; }
            set { this.serverIdentifier = value; }
        }
        public string SubnetMask
        {
            get { return this.subnetMask; }
            set { this.subnetMask = value; }
        }
    }
}
