/*
 * Holds controller-level data as six text properties, two int service IDs, and public Devices and
 * Services lists that the constructor creates empty. Callers add device and service records
 * straight into those lists; the class itself never fills or reads them. The scalar values are
 * plain get/set wrappers over private fields hidden from the debugger.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacBluetooth
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string appleBluetoothVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string address;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string firmwareVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string power;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string discoverable;

        /// <summary>
        /// transferServiceID and exchangeServiceID are ints, so an instance whose IDs were never
        /// set reports 0 rather than null. A real ID of 0 therefore looks the same as an unset one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int transferServiceID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int exchangeServiceID;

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

        public string AppleBluetoothVersion
        {
            get
            {
                return this.appleBluetoothVersion;
            }
            set
            {
                this.appleBluetoothVersion = value;
            }
        }

        public string Discoverable
        {
            get
            {
                return this.discoverable;
            }
            set
            {
                this.discoverable = value;
            }
        }

        /// <summary>
        /// Devices and Services are public fields declared among the properties. They are not
        /// read-only, so a caller can swap in another list, or null, after construction.
        /// </summary>
        public List<MacBluetoothDevice> Devices;

        public int ExchangeServiceID
        {
            get
            {
                return this.exchangeServiceID;
            }
            set
            {
                this.exchangeServiceID = value;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return this.firmwareVersion;
            }
            set
            {
                this.firmwareVersion = value;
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

        public string Power
        {
            get
            {
                return this.power;
            }
            set
            {
                this.power = value;
            }
        }

        /// <summary>
        /// Services holds MacBluetoothService records and is separate from the string Services
        /// property on MacBluetoothDevice.
        /// </summary>
        public List<MacBluetoothService> Services;

        public int TransferServiceID
        {
            get
            {
                return this.transferServiceID;
            }
            set
            {
                this.transferServiceID = value;
            }
        }

        /// <summary>
        /// Each list is created before it is assigned, giving every new instance its own empty
        /// Devices and Services. Callers can therefore call Add at once without a null check.
        /// </summary>
        public MacBluetooth() : base()
        {
            List<MacBluetoothDevice> macBluetoothDevices = new List<MacBluetoothDevice>();
            List<MacBluetoothService> macBluetoothServices = new List<MacBluetoothService>();
            this.Devices = macBluetoothDevices;
            this.Services = macBluetoothServices;
        }
    }
}
