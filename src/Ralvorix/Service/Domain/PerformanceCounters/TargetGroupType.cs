/*
 * Kinds of target group; None is 0, the default, then asset group, report, asset list.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum TargetGroupType
    {
        None = 0,
        AssetGroup = 1,
        Report = 2,
        AssetList = 3
    }
}
