using System;
using System.Collections.Generic;

namespace GARTATRO.Models.Azure
{
    /// <summary>An Azure subscription scanned by a scanning server (tsysAzureScanningTarget), with its filters.</summary>
    public class AzureScanningTarget
    {
        public int ScanningTargetId { get; set; }
        public string Servername { get; set; }
        /// <summary>The subscription ID.</summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public bool ScanNow { get; set; }
        public DateTime Lastscanned { get; set; }
        public string ErrorText { get; set; }
        public ScanSchedule Schedule { get; set; }
        public List<AzureFilter> Filters { get; set; }
    }
}
