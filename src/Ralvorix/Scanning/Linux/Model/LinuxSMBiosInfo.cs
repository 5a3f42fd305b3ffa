/*
 * Abstract base for SMBIOS tables. It holds the separator string, the single items and three
 * lists, and leaves the building of each repeatable item to subclasses.
 */
using System.Collections.Generic;

namespace Ralvorix.Scanning.Linux.Model {
    public abstract class LinuxSMBiosInfo {
        public string split;
        public SMBiosItem BiosBiosInfo;
        public SMBiosItem SystemInfo;
        public SMBiosItem BootStatus;
        public SMBiosItem BaseBoardInfo;
        /// <summary>
        /// Enclosure and the three lists start out non-null; the other items stay null until a
        /// subclass constructor assigns them.
        /// </summary>
        public SMBiosItem Enclosure = new SMBiosItem();
        public SMBiosItem MemoryControllerInfo;
        public List<SMBiosItem> ProcessorInfo = new List<SMBiosItem>();
        public List<SMBiosItem> MemoryModuleInfo = new List<SMBiosItem>();
        public List<SMBiosItem> MemoryDeviceInfo = new List<SMBiosItem>();

        public abstract SMBiosItem newProcessorInfo();
        public abstract SMBiosItem newMemoryModuleInfo();
        public abstract SMBiosItem newMemoryDeviceInfo();

        /// <summary>
        /// Six spaces for Solaris and two tabs for DMI; a subclass copies one of them into split.
        /// </summary>
        public static readonly string SolarisSplit = "      ";
        public static readonly string DmiSplit = "\t\t";
    }
}
