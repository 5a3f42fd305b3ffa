/*
 * Plain data holder for one Intune scanning target row: its server, on/off and scan-now flags,
 * last scan time, last error text and the ScanSchedule that times its scans.
 */
using System;

namespace GARTATRO.Models.Intune
{
    /// <summary>An Intune scanning target of a scanning server (tsysIntuneScanningTarget).</summary>
    public class IntuneScanningTarget
    {
        public int Id { get; set; }
        public string Servername { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool ScanNow { get; set; }
        public DateTime Lastscanned { get; set; }
        public string ErrorText { get; set; }
        public ScanSchedule Schedule { get; set; }
    }
}
