/*
 * Plain data holder for one Office 365 scanning target row, shaped like the Intune target but
 * keyed by ScanningTargetId; it holds flags, last scan time, error text and its ScanSchedule.
 */
using System;

namespace GARTATRO.Models.Office365
{
    /// <summary>An Office 365 scanning target of a scanning server (tsysO365ScanningTarget).</summary>
    public class Office365ScanningTarget
    {
        public int ScanningTargetId { get; set; }
        public string Servername { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool ScanNow { get; set; }
        public DateTime Lastscanned { get; set; }
        public string ErrorText { get; set; }
        public ScanSchedule Schedule { get; set; }
    }
}
