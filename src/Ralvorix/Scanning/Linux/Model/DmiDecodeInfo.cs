/*
 * Supplies the field tables for one SMBIOS-style scan. The constructor fills the base class's
 * single items (BIOS, system, boot status, base board, memory controller and enclosure) with pairs
 * of a lookup key and an SMBiosField. Three overrides build fresh items for entries that can
 * repeat. Keys are either bare labels such as "Vendor" or section-qualified labels such as "BIOS
 * Information.Release Date". The chassis entries use SMBiosIndexedField with one of the private
 * lookup tables; field initializers run before the constructor body, so those tables already exist
 * when the constructor passes them in.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Scanning.Linux.Model {

    public class DmiDecodeInfo : LinuxSMBiosInfo {

        /// <summary>
        /// Every key maps to the identical text, so a lookup returns its input unchanged for the 28
        /// listed chassis names. Any other name, including a different letter case under the
        /// default comparer, has no entry. The Type and Family chassis fields in the constructor
        /// both use this table.
        /// </summary>
        private readonly Dictionary<string, string> EnclosureChassisArchitecture = new Dictionary<string, string> {
            { "Other", "Other" },
            { "Unknown", "Unknown" },
            { "Desktop", "Desktop" },
            { "Low Profile Desktop", "Low Profile Desktop" },
            { "Pizza Box", "Pizza Box" },
            { "Mini Tower", "Mini Tower" },
            { "Tower", "Tower" },
            { "Portable", "Portable" },
            { "Laptop", "Laptop" },
            { "Notebook", "Notebook" },
            { "Hand Held", "Hand Held" },
            { "Docking Station", "Docking Station" },
            { "All in One", "All in One" },
            { "Sub Notebook", "Sub Notebook" },
            { "Space-saving", "Space-saving" },
            { "Lunch Box", "Lunch Box" },
            { "Main System Chassis", "Main System Chassis" },
            { "Expansion Chassis", "Expansion Chassis" },
            { "SubChassis", "SubChassis" },
            { "Bus Expansion Chassis", "Bus Expansion Chassis" },
            { "Peripheral Chassis", "Peripheral Chassis" },
            { "Storage Chassis", "Storage Chassis" },
            { "Rack Mount Chassis", "Rack Mount Chassis" },
            { "Sealed-case PC", "Sealed-case PC" },
            { "Multi-system chassis", "Multi-system chassis" },
            { "Compact PCI", "Compact PCI" },
            { "Advanced TCA", "Advanced TCA" },
            { "Blade", "Blade" },
        };

        /// <summary>
        /// Unlike the table above, only "Other" and "Unknown" map to themselves. The other three
        /// keys map to different labels: "Server" yields "Desktop", "Client" yields "Low Profile
        /// Desktop" and "Unspecified" yields "Pizza Box". Only the chassis Form Factor field uses
        /// this table.
        /// </summary>
        private readonly Dictionary<string, string> EnclosureChassisArchitectureVR = new Dictionary<string, string> {
            { "Other", "Other" },
            { "Unknown", "Unknown" },
            { "Server", "Desktop" },
            { "Client", "Low Profile Desktop" },
            { "Unspecified", "Pizza Box" },
        };

        /// <summary>
        /// Holds a single pair: "Yes" maps to "True", which is the text bool.ToString gives for
        /// true. Any other input, "No" included, has no entry.
        /// </summary>
        private readonly Dictionary<string, string> EnclosureBooleanValues = new Dictionary<string, string> {
            { "Yes", true.ToString() },
        };

        public DmiDecodeInfo() {
            // DmiSplit is two tab characters; the base class also offers a six-space Solaris
            // separator.
            this.split = LinuxSMBiosInfo.DmiSplit;
            // Each brace pair goes through the collection initializer to SMBiosItem's Add, with
            // the lookup key first and the SMBiosField second. The field's first argument is its
            // own name, which can differ from the key; in SystemInfo, for example, "Product Name"
            // pairs with "ModelName".
            BiosBiosInfo = new SMBiosItem() {
                {"Vendor", new SMBiosField("Vendor", 150)},
                {"Version", new SMBiosField("Version", 150)},
                {"BIOS Information.Release Date", new SMBiosField("ReleaseDate", 150)},
                {"BiosRevision", new SMBiosField("BiosRevision", 150)},
                {"BIOS Information.Firmware Revision", new SMBiosField("FirmwareRevision", 150) },
                {"BIOS Information.Characteristics", new SMBiosField("BiosCharacteristics", 150)}
            };
            SystemInfo = new SMBiosItem() {
                {"Manufacturer", new SMBiosField("Manufacturer", 150)},
                {"Product Name", new SMBiosField("ModelName", 150)},
                {"Version", new SMBiosField("Version", 150)},
                {"System Information.Serial Number", new SMBiosField("SerialNumber", 150)},
                {"SKUNumber", new SMBiosField("SKUNumber", 150)},
                {"System Information.Wake-up Type", new SMBiosField("WakeUpType", 150)},
                {"System Information.Family", new SMBiosField("Family", 150)}
            };
            BootStatus = new SMBiosItem() {
                {"Boot Information.Status", new SMBiosField("Status", 150) }
            };
            // This item repeats some keys used in SystemInfo, such as "Manufacturer" and
            // "Version". Each item is its own collection, so those keys are not added twice to one
            // object.
            BaseBoardInfo = new SMBiosItem() {
                {"Manufacturer", new SMBiosField("Manufacturer", 50)},
                {"Product Name", new SMBiosField("ModelName", 50)},
                {"Version", new SMBiosField("Version", 50)},
                {"Serial Number", new SMBiosField("SerialNumber", 50)},
                {"Base Board Information.Asset Tag", new SMBiosField("AssetTag", 50)},
                {"Type", new SMBiosField("Type", 50)}
            };
            // This item mixes "Physical Memory Array." keys and "Memory Device." keys.
            MemoryControllerInfo = new SMBiosItem() {
                {"Physical Memory Array.Location", new SMBiosField("Location", 50)},
                {"Physical Memory Array.Error Correction Type", new SMBiosField("ErrorCorrectionType", 50)},
                {"Physical Memory Array.Number Of Devices", new SMBiosField("NumberOfDevices", 20)},
                {"Memory Device.Total Width", new SMBiosField("TotalWidth", 20)},
                {"Memory Device.Speed", new SMBiosField("Speed", 10)},
                {"Memory Device.Type", new SMBiosField("Type", 10)},
                {"Memory Device.Form Factor", new SMBiosField("FormFactor", 100)},
                {"Memory Device.Type Detail", new SMBiosField("TypeDetail", 100)}
            };
            // This assignment replaces the empty item the base class creates for Enclosure. The
            // last three entries are indexed fields built on the lookup tables above. Type and
            // Family share EnclosureChassisArchitecture, Form Factor uses the VR table, and all
            // three receive "Unknown" as their third argument.
            Enclosure = new SMBiosItem() {
                {"Manufacturer", new SMBiosField("Manufacturer", 450) },
                {"Chassis Information.Lock", new SMBiosField("Lock", 300) },
                {"Serial Number", new SMBiosField("SerialNumber", 300) },
                {"Version", new SMBiosField("Version", 300) },
                {"Chassis Information.Type", new SMBiosIndexedField("ChassisType", EnclosureChassisArchitecture, "Unknown") },
                {"Chassis Information.Form Factor", new SMBiosIndexedField("FormFactor", EnclosureChassisArchitectureVR, "Unknown") },
                {"Chassis Information.Family", new SMBiosIndexedField("Type", EnclosureChassisArchitecture, "Unknown") },
            };
        }

        /// <summary>
        /// Builds a new item with new field objects on each call, so items made for several
        /// processors never share state. This method does not add its result to ProcessorInfo.
        /// </summary>
        public override SMBiosItem newProcessorInfo() {
            var procInfo = new SMBiosItem() {
                {"Type", new SMBiosField("Type", 200)},
                {"Socket Designation", new SMBiosField("SocketDesignation", 200)},
                {"Family", new SMBiosField("Family", 200)},
                {"PartNumber", new SMBiosField("PartNumber", 200)},
                {"Processor Information.Voltage", new SMBiosField("Voltage", 200)},
                {"Status", new SMBiosField("Status", 200)},
                {"MaxSpeed", new SMBiosField("MaxSpeed", 200)},
                {"Processor Information.Upgrade", new SMBiosField("Upgrade", 200)},
                {"Enabled Size", new SMBiosField("EnabledSize", 200)},
                {"Serial Number", new SMBiosField("SerialNumber", 200)},
                {"Manufacturer", new SMBiosField("Manufacturer", 200)},
                {"SocketType", new SMBiosField("SocketType", 200)},
                {"Version", new SMBiosField("Version", 200)},
            };
            return procInfo;
        }

        /// <summary>
        /// Follows the same pattern as newProcessorInfo: each call returns a fresh item with seven
        /// entries.
        /// </summary>
        public override SMBiosItem newMemoryModuleInfo() {
            var memModuleInfo = new SMBiosItem() {
                {"Socket Designation", new SMBiosField("SocketDesignation", 20)},
                {"Memory Module Information.Installed Size", new SMBiosField("InstalledSize", 20)},
                {"Enabled Size", new SMBiosField("EnabledSize", 20)},
                {"Type", new SMBiosField("Type", 20)},
                {"Memory Module Information.Current Speed", new SMBiosField("CurrentSpeed", 50)},
                {"Memory Module Information.Voltage", new SMBiosField("Voltage", 50)},
                {"Memory Module Information.Intalled Options", new SMBiosField("InstalledOptions", 20)},
            };
            return memModuleInfo;
        }

        /// <summary>
        /// Each call returns a fresh item with twelve entries. The keys "Memory Device.Type Detail"
        /// and "Memory Device.Speed" also appear in MemoryControllerInfo, but that item is built
        /// once in the constructor, while this one is new on every call.
        /// </summary>
        public override SMBiosItem newMemoryDeviceInfo() {
            var memDeviceInfo = new SMBiosItem() {
                {"Memory Device.Array Handle", new SMBiosField("ArrayHandle", 20)},
                {"Memory Device.Error Information Handle", new SMBiosField("ErrorInformationHandle", 20)},
                {"TotalWidth", new SMBiosField("TotalWidth", 20)},
                {"Memory Device.Data Width", new SMBiosField("DataWidth", 20)},
                {"Size", new SMBiosField("Size", 20)},
                {"FormFactor", new SMBiosField("FormFactor", 20)},
                {"Memory Device.Type Detail", new SMBiosField("TypeDetail", 20)},
                {"Type", new SMBiosField("Type", 20)},
                {"Memory Device.Speed", new SMBiosField("Speed", 20)},
                {"Locator", new SMBiosField("Locator", 20)},
                {"Manufacturer", new SMBiosField("Manufacturer", 20)},
                {"Serial Number", new SMBiosField("SerialNumber", 20)},
            };
            return memDeviceInfo;
        }
    }
}
