/*
 * Client platform kinds numbered 0 to 17 without gaps. So every value from 0 to 17 names a member,
 * and Windows, at 0, is the default.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Sccm
{
    [ComVisible(false)]
    public enum ClientEdition
    {
        Windows = 0,
        WindowsARM = 1,
        WindowsMobile = 2,
        NokiaSymbian = 3,
        WindowsPhone = 4,
        Mac = 5,
        WindowsCE = 6,
        WindowsEmbedded = 7,
        iOS = 8,
        iPad = 9,
        iPodTouch = 10,
        Android = 11,
        IntelSystemOnChip = 12,
        UnixLinuxServers = 13,
        AppleMacOS = 14,
        MicrosoftHoloLens = 15,
        MicrosoftSurfaceHub = 16,
        AndroidForWork = 17
    }
}
