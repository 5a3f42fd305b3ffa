/*
 * Member names spell WMI class names exactly: operating system, logical disk, formatted disk,
 * network and processor counters, and raw processor counters.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum WmiClasses
    {
        Win32_OperatingSystem,
        Win32_LogicalDisk,
        Win32_PerfFormattedData_PerfDisk_PhysicalDisk,
        Win32_PerfFormattedData_Tcpip_NetworkInterface,
        Win32_PerfFormattedData_PerfOS_Processor,
        Win32_PerfRawData_PerfOS_Processor
    }
}
