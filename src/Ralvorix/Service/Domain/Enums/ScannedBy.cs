/*
 * Enum of scan sources, each a distinct power-of-two bit, so one value can record several sources
 * combined with bitwise OR.
 */
namespace Ralvorix.Service.Domain.Enums
{
    [System.Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ScannedBy
    {
        /// <summary>
        /// Zero means no source bit is set; testing for it with HasFlag always returns true.
        /// </summary>
        Unknown = 0,
        LS = 1,
        SCCM = 2,
        ActiveDirectory = 4,
        HyperV = 8,
        AWS = 0x10,
        Azure = 0x20,
        ChromeOS = 0x40,
        Citrix = 0x80,
        Intune = 0x100,
        VCenter = 0x200,
        AirWatch = 0x400,
        Esxi = 0x800
    }
}
