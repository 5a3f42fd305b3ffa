/*
 * Describes one USB device and, through Items, the devices attached beneath it, so instances nest
 * into a tree of any depth. Volumes lists the MacVolume entries found on the device. All other
 * data are strings stored as assigned, and speed, bus power and ids are not parsed, so numeric or
 * unit handling is up to the reader.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacUsbDevice
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string version;

        /// <summary>
        /// BusPowerInmA is stored as text, so arithmetic on it, such as summing over a subtree,
        /// needs parsing first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string busPowerInmA;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string speed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string productId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vendorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;

        /// <summary>
        /// Items has the same element type as this class, so code that walks it must recurse, and
        /// nothing here limits the depth.
        /// </summary>
        public List<MacUsbDevice> Items = new List<MacUsbDevice>();

        /// <summary>
        /// Volumes and Items both start as empty lists, not null, and stay so until a caller
        /// replaces them.
        /// </summary>
        public List<MacVolume> Volumes = new List<MacVolume>();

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

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        public string BusPowerInmA
        {
            get
            {
                return busPowerInmA;
            }
            set
            {
                busPowerInmA = value;
            }
        }

        public string Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }

        public string ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                productId = value;
            }
        }

        public string VendorId
        {
            get
            {
                return vendorId;
            }
            set
            {
                vendorId = value;
            }
        }

        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }
            set
            {
                manufacturer = value;
            }
        }
    }
}
