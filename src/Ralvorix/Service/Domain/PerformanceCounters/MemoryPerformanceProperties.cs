/*
 * Member names match the Win32_OperatingSystem free physical and total visible memory properties.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum MemoryPerformanceProperties
    {
        FreePhysicalMemory,
        TotalVisibleMemorySize
    }
}
