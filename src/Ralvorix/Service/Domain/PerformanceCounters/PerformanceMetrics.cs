/*
 * Performance metrics as bit flags stored in a long. Each single metric is one bit, from 1 << 0 to
 * 1 << 11. The group members OR those bits together, so a caller can ask for a whole category at
 * once.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [Flags]
    [ComVisible(false)]
    public enum PerformanceMetrics : long
    {
        None = 0,
        CpuUsage = 1 << 0,
        FreePhysicalMemory = 1 << 1,
        UsedPhysicalMemory = 1 << 2,
        TotalVisibleMemorySize = 1 << 3,
        NetworkBytesTotalPerSec = 1 << 4,
        NetworkBytesReceivedPerSec = 1 << 5,
        NetworkBytesSentPerSec = 1 << 6,
        DiskUsedSpace = 1 << 7, 
        DiskSize = 1 << 8,
        DiskTransfersPerSec = 1 << 9,
        DiskWritesPerSec = 1 << 10,
        DiskReadsPerSec = 1 << 11,

        Cpu = CpuUsage,
        Memory = UsedPhysicalMemory | TotalVisibleMemorySize | FreePhysicalMemory,
        Network = NetworkBytesTotalPerSec | NetworkBytesReceivedPerSec | NetworkBytesSentPerSec,
        DiskSizeInfo = DiskUsedSpace | DiskSize,
        DiskIoInfo = DiskTransfersPerSec | DiskWritesPerSec | DiskReadsPerSec,

        /// <summary>
        /// All sets bits 0 to 11, which is 1 + 14 + 112 + 384 + 3584 = 4095. A new single metric is
        /// left out of All unless it is also added to a group.
        /// </summary>
        All = Cpu | Memory | Network | DiskSizeInfo | DiskIoInfo
    }
}
