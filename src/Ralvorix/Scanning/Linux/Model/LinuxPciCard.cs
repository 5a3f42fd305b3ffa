/*
 * Describes one PCI card with six strings: device id, type, name, manufacturer, and the
 * subsystem's name and manufacturer. The properties are direct get/set wrappers over private
 * fields, so nothing is parsed, trimmed or checked.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {

    public class LinuxPciCard {
        /// <summary>
        /// The backing fields are hidden from the debugger, so inspection shows only the
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _deviceId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _manufacturer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _subsystemName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _subsystemManufacturer;

        public string DeviceId {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        public string Type {
            get { return _type; }
            set { _type = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string Manufacturer {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// The subsystem pair is stored separately from Name and Manufacturer; filling one pair
        /// does not fill the other.
        /// </summary>
        public string SubsystemName {
            get { return _subsystemName; }
            set { _subsystemName = value; }
        }

        public string SubsystemManufacturer {
            get { return _subsystemManufacturer; }
            set { _subsystemManufacturer = value; }
        }
    }
}
