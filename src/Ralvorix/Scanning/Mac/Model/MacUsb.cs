/*
 * Describes one USB controller entry from a scan: its name, location, host controller, PCI device,
 * revision and vendor ids, and bus number. Items holds the MacUsbDevice entries attached to it.
 * Because each MacUsbDevice carries its own Items list, this class is the root of a device tree
 * that callers walk by recursing into Items. All values are strings kept exactly as assigned.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacUsb
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string controllerLocation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string hostController;

        /// <summary>
        /// The three PCI ids are plain text, so comparing them is a string comparison, and
        /// differing case or leading zeros make equal ids look different.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pciDeviceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pciRevisionId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pciVendorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string busNr;

        /// <summary>
        /// Items starts empty and is a public field, so callers add to it directly and may replace
        /// it.
        /// </summary>
        public List<MacUsbDevice> Items = new List<MacUsbDevice>();

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string ControllerLocation
        {
            get
            {
                return controllerLocation;
            }
            set
            {
                controllerLocation = value;
            }
        }

        public string HostController
        {
            get
            {
                return hostController;
            }
            set
            {
                hostController = value;
            }
        }

        public string PciDeviceId
        {
            get
            {
                return pciDeviceId;
            }
            set
            {
                pciDeviceId = value;
            }
        }

        public string PciRevisionId
        {
            get
            {
                return pciRevisionId;
            }
            set
            {
                pciRevisionId = value;
            }
        }

        public string PciVendorId
        {
            get
            {
                return pciVendorId;
            }
            set
            {
                pciVendorId = value;
            }
        }

        public string BusNr
        {
            get
            {
                return busNr;
            }
            set
            {
                busNr = value;
            }
        }
    }
}
