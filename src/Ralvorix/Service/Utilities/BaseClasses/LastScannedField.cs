/*
 * Immutable pair of a last-scan time and a scan-duration value, both set only through the
 * constructor.
 */
using System;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class LastScannedField
    {
        public LastScannedField(DateTime lastScan, double scanTime)
        {
            this.lastScan = lastScan;
            this.scanTime = scanTime;
        }

        public DateTime lastScan { get; private set; }

        public double scanTime { get; private set; }
    }
}
