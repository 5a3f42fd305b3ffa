/*
 * Disk property names used for performance data: free space, size, transfer, write and read rates,
 * name.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum DiskPerformanceProperties
    {
        FreeSpace,
        Size,
        DiskTransfersPersec,
        DiskWritesPersec,
        DiskReadsPersec,
        Name
    }
}
