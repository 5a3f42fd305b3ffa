/*
 * Lists device platforms with explicit values, hidden from COM. The numbers skip 6, 7 and 15, so
 * they must stay fixed and not be renumbered.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Enums
{
    [ComVisible(false)]
    public enum AirWatchPlatform
    {
        WindowsMobile = 1,
        Apple = 2,
        BlackBerry = 3,
        Symbian = 4,
        Android = 5,
        WindowsPhone = 8,
        WindowsPc = 9,
        AppleOsX = 10,
        WindowsPhone8 = 11,
        WinRT = 12,
        BlackBerry10 = 13,
        AppleTV = 14,
        ChromeBook = 16,
        Tizen = 17,
        /// <summary>
        /// The printer platforms jump to 101–104.
        /// </summary>
        ZebraPrinter = 101,
        ToshibaPrinter = 102,
        AveryDennisonPrinter = 103,
        DataMaxONeilPrinter = 104

    }
}
