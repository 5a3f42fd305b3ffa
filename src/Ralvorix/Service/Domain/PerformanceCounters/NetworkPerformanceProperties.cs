/*
 * Network interface counter names: bytes received, sent and total per second, plus name.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.PerformanceCounters
{
    [ComVisible(false)]
    public enum NetworkPerformanceProperties
    {
        BytesReceivedPerSec,
        BytesSentPersec,
        BytesTotalPersec,
        Name
    }
}
