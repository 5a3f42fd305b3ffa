/*
 * A scan definition tied to the Windows family. Its Scan reads WMI data for its section through
 * WmiReader, passing the family's WMI value from GetOSWmi and the entry's label, and wraps the
 * items with that section in a ScanResult.
 */
using Ralvorix.Echo.Application.Reader;
using Ralvorix.Echo.Client.Application;
using Ralvorix.Echo.Client.BL.OsDetection;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.BL.Scanning.Global
{
    public class DiskScanDefinitionWindows : ScanDefinition
    {
        public DiskScanDefinitionWindows(Model.Section scanSection) : base(OperatingSystemFamily.Windows, scanSection)
        {
        }

        public override ScanResult Scan(OperatingSystemVersion version)
        {
            var scanResult = WmiReader.GetWmiInfoList<WindowsScan>(null, ScanSection, version.Os.GetOSWmi(), version.Version, true);
            return new ScanResult { ScanSection = ScanSection, Items = scanResult };
        }
    }
}
