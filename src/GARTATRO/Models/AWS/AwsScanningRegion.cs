using System;

namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS region scanned by a scanning server (tsysAWSScanningRegion); RegionId 0 is every region.</summary>
    public class AwsScanningRegion
    {
        public int ScanningRegionId { get; set; }
        public int RegionId { get; set; }
        public string Servername { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool ScanNow { get; set; }
        public DateTime Lastscanned { get; set; }
        public string ErrorText { get; set; }
        public ScanSchedule Schedule { get; set; }
    }
}
