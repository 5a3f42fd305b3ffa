/*
 * Holds eight descriptive text values for one battery as a mutable record: each public property
 * returns or replaces its private field directly, with no parsing, trimming or validation. Any
 * value never assigned reads as null, and values are compared or displayed exactly as supplied.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacBatteryModel
    {
        /// <summary>
        /// All eight backing fields carry DebuggerBrowsable(Never), so debugger windows list the
        /// public properties only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pcbLotCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string packLotCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string cellRevision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string firmwareVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string hardwareRevision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string serialNumber;

        /// <summary>
        /// The property is PCBLotCode while its field is pcbLotCode. Code that maps data by member
        /// name, such as reflection or serializers, sees the property spelling.
        /// </summary>
        public string PCBLotCode
        {
            get
            {
                return this.pcbLotCode;
            }
            set
            {
                this.pcbLotCode = value;
            }
        }

        public string PackLotCode
        {
            get
            {
                return this.packLotCode;
            }
            set
            {
                this.packLotCode = value;
            }
        }

        public string CellRevision
        {
            get
            {
                return this.cellRevision;
            }
            set
            {
                this.cellRevision = value;
            }
        }

        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
            set
            {
                this.deviceName = value;
            }
        }

        /// <summary>
        /// FirmwareVersion and HardwareRevision are strings, so comparing them orders characters,
        /// not numbers. For example, "10" sorts before "9" under ordinal comparison.
        /// </summary>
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

        public string HardwareRevision
        {
            get
            {
                return this.hardwareRevision;
            }
            set
            {
                this.hardwareRevision = value;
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

        /// <summary>
        /// SerialNumber is free text, and nothing enforces a format or uniqueness across instances.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        /// <summary>
        /// The constructor only chains to object, so every property starts null.
        /// </summary>
        public MacBatteryModel() : base()
        {
        }
    }
}
