/*
 * Service startup modes with Windows start-type values: Automatic 2, Manual 3, Disabled 4; Other
 * is 0.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.SQL_Server.Enums
{
    [ComVisible(false)]
    public enum ServiceStartupType
    {
        Other = 0,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }
}
