/*
 * Holds one Bluetooth device entry as eleven text properties, each a direct getter and setter over
 * a private field hidden from the debugger. Even yes/no style values such as IsConnected,
 * IsFavorite and IsPaired are strings, so any text or null is kept and callers must decide how to
 * read it. Nothing here parses, checks or links the values, and a device record holds no reference
 * to a MacBluetooth whose Devices list contains it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacBluetoothDevice
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string address;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string isConnected;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string isFavorite;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string isPaired;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;

        /// <summary>
        /// services is a single string, unlike the Services list on MacBluetooth, so it holds
        /// whatever one text value was assigned and is never split.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string services;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string type;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string fwVersion;

        /// <summary>
        /// productId and vendorId are text, so leading zeros or prefixes in the supplied value are
        /// kept, and a numeric comparison needs parsing first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string productId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vendorId;

        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
            }
        }

        public string FwVersion
        {
            get
            {
                return this.fwVersion;
            }
            set
            {
                this.fwVersion = value;
            }
        }

        /// <summary>
        /// IsConnected returns the stored string as it is, so "true" and "True" are different
        /// values to an ordinal equality check.
        /// </summary>
        public string IsConnected
        {
            get
            {
                return this.isConnected;
            }
            set
            {
                this.isConnected = value;
            }
        }

        public string IsFavorite
        {
            get
            {
                return this.isFavorite;
            }
            set
            {
                this.isFavorite = value;
            }
        }

        public string IsPaired
        {
            get
            {
                return this.isPaired;
            }
            set
            {
                this.isPaired = value;
            }
        }

        public string Manufacturer
        {
            get
            {
                return this.manufacturer;
            }
            set
            {
                this.manufacturer = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string ProductId
        {
            get
            {
                return this.productId;
            }
            set
            {
                this.productId = value;
            }
        }

        public string Services
        {
            get
            {
                return this.services;
            }
            set
            {
                this.services = value;
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public string VendorId
        {
            get
            {
                return this.vendorId;
            }
            set
            {
                this.vendorId = value;
            }
        }

        /// <summary>
        /// The empty constructor leaves all eleven properties null.
        /// </summary>
        public MacBluetoothDevice() : base()
        {
        }
    }
}
