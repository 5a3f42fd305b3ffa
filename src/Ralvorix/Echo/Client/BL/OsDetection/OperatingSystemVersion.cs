/*
 * Plain mutable record for a detected operating system. Order holds a numeric Version, Version
 * holds a free-text label rather than a number, and Os gives the family that InventoryFactory
 * branches on.
 */
using System;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.BL.OsDetection
{
    public class OperatingSystemVersion
    {
        private Version _order;
        private string _version;
        private string _verionInfo;
        private OperatingSystemFamily _os;
        public OperatingSystemVersion(Version order, string version, OperatingSystemFamily os)
        {
            Order = order;
            Version = version;
            Os = os;
        }

        public Version Order
        {
            get { return _order; }
            set { _order = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// The constructor does not set this, so it stays null unless assigned.
        /// </summary>
        public string VerionInfo
        {
            get { return _verionInfo; }
            set { _verionInfo = value; }
        }

        public OperatingSystemFamily Os
        {
            get { return _os; }
            set { _os = value; }
        }
    }
}
