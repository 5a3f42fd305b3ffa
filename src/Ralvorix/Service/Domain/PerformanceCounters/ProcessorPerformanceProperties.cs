/*
 * Processor counter names: percent idle time and the system timestamp in 100-nanosecond units.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum ProcessorPerformanceProperties
    {
        PercentIdleTime,
        TimeStamp_Sys100NS
    }
}
