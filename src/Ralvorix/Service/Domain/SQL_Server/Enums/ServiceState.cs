/*
 * Service states use the Windows service status codes 1 to 7, so the default value 0 matches no
 * member.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.SQL_Server.Enums
{
    [ComVisible(false)]
    public enum ServiceState
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }
}
