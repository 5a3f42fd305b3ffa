using System.Collections.Generic;
using Ralvorix.Echo.Client.BL;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Application.Reader
{
    /// <summary>
    /// Reads a scan section of this computer through WMI (the disk sections: their WMI classes).
    /// </summary>
    public static class WmiReader
    {
        private static readonly Dictionary<Section, string> SectionClasses = new Dictionary<Section, string>
        {
            { Section.HARDDISK, "Win32_DiskDrive" },
            { Section.DISKPARTITION, "Win32_DiskPartition" },
            { Section.VOLUME, "Win32_Volume" },
            { Section.FLOPPY, "Win32_FloppyDrive" },
            { Section.CDROM, "Win32_CDROMDrive" }
        };

        /// <summary>
        /// All properties of the section's class in the OS's WMI namespace; null when the query fails
        /// or the section has no class here.
        /// </summary>
        public static List<ScanCollection> GetWmiInfoList<T>(T computer, Section section, string nameSpace, string version, bool logErrors)
            where T : WindowsScan, new()
        {
            string wmiClass;
            if (nameSpace == null || !SectionClasses.TryGetValue(section, out wmiClass)) return null;
            return WmiHelper.GetWmi(computer ?? new T(), section, nameSpace, "SELECT * FROM " + wmiClass, logErrors);
        }

        /// <summary>
        /// The WMI namespace of the OS family: only Windows has one.
        /// </summary>
        public static string GetOSWmi(this OperatingSystemFamily os)
        {
            return os == OperatingSystemFamily.Windows ? "root\\CIMv2" : null;
        }
    }
}
