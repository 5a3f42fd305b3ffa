/*
 * None is 0 and the default; the disk kinds run from 1 to 3.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AzureScanning
{
    [ComVisible(false)]
    public enum DataDiskType
    {
        None = 0,
        Os = 1,
        Managed = 2,
        Unmanaged = 3,
    }
}
