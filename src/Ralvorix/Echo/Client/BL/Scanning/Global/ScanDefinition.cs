/*
 * Base for one scan step: it fixes the operating system family and the section that a subclass
 * scans. AssetInfoScanner uses CanScan to decide whether to call Scan.
 */
using Ralvorix.Echo.Client.Application;
using Ralvorix.Echo.Client.BL.OsDetection;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.BL.Scanning.Global
{
    public abstract class ScanDefinition
    {
        private readonly OperatingSystemFamily _operatingSystemFamily;
        private readonly Model.Section _scanSection;

        protected ScanDefinition(OperatingSystemFamily operatingSystemFamily, Model.Section scanSection)
        {
            _operatingSystemFamily = operatingSystemFamily;
            _scanSection = scanSection;
        }

        public OperatingSystemFamily OperatingSystemFamily => _operatingSystemFamily;

        public Model.Section ScanSection => _scanSection;

        public virtual bool CanScan(OperatingSystemVersion version, Licence license)
        {
            // True only when the family matches exactly and the licence reports itself valid;
            // subclasses may override this to narrow it further.
            return (version.Os == OperatingSystemFamily && license.IsValid());
        }

        public abstract ScanResult Scan(OperatingSystemVersion version);
    }
}
