/*
 * Holds the fixed table of operating system entries that OperatingSystemDetector hands out, as
 * shared static instances rather than new objects per call. Each entry pairs an Order version with
 * a descriptive label and, for Windows entries, a client, server or other type. Several Windows
 * entries share one Order, such as 6.1 for Win7 and Win2008R2, and differ only in that type.
 * Callers receive these same settable objects, so a change to a property is seen by every later
 * caller.
 */
using Ralvorix.Echo.Server.Domain.Enum;
using System;

namespace Ralvorix.Echo.Client.BL.OsDetection
{
    public class BuildInOs
    {
        /// <summary>
        /// Returned when no platform check matches; because it is built as a
        /// WindowsOperatingSytstemVersion, its Os reads Windows.
        /// </summary>
        public static WindowsOperatingSytstemVersion Unknown = new WindowsOperatingSytstemVersion(new Version(0,0), "Unknow OS Unknown", WindowsOsType.Other);
        public static WindowsOperatingSytstemVersion Win95 = new WindowsOperatingSytstemVersion(new Version(4,0), "Windows 95 Windows 9x", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Nt4 = new WindowsOperatingSytstemVersion(new Version(4, 0), "Windows NT 4.0 Windows NT 4.0 Server", WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Win98 = new WindowsOperatingSytstemVersion(new Version(4, 10), "Windows 98 Windows 9x", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion WinMe = new WindowsOperatingSytstemVersion(new Version(4, 90), "Windows ME Windows 9x", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2000 = new WindowsOperatingSytstemVersion(new Version(5, 0), "Windows 2000 2000", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion WinXp = new WindowsOperatingSytstemVersion(new Version(5, 1), "Windows XP, Windows XP64 XP", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2003 = new WindowsOperatingSytstemVersion(new Version(5, 2), "Windows 2003 2003Server; 2003 Enterprise; 2003 DataCenter", WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Vista = new WindowsOperatingSytstemVersion(new Version(6, 0), "vista , vista32 vista client", WindowsOsType.Client);
        /// <summary>
        /// Shares Order 6.0 with Vista; the detector picks between them only by the server check.
        /// </summary>
        public static WindowsOperatingSytstemVersion Win2008 = new WindowsOperatingSytstemVersion(new Version(6, 0), "Server 2008 ; 2008Server ; 2008Center", WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Win7 = new WindowsOperatingSytstemVersion(new Version(6, 1), "win7 sevenc astronomy win7enterprise 7enterprise", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2008R2 = new WindowsOperatingSytstemVersion(new Version(6, 1), "2008R2 2008r2server 2008r2Center", WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Win8 = new WindowsOperatingSytstemVersion(new Version(6, 2), "win8 eight blue", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2012 = new WindowsOperatingSytstemVersion(new Version(6, 2),"server 2012 2012Server 2012Center" , WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Win81 = new WindowsOperatingSytstemVersion(new Version(6, 3), "windows8.1 8.1", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2012R2 = new WindowsOperatingSytstemVersion(new Version(6, 3), "server2012r2 2012r2server 2012r2center", WindowsOsType.Server);
        public static WindowsOperatingSytstemVersion Win10 = new WindowsOperatingSytstemVersion(new Version(10, 0), "win10", WindowsOsType.Client);
        public static WindowsOperatingSytstemVersion Win2016 = new WindowsOperatingSytstemVersion(new Version(10, 0), "server2016 2016Server 2016Center", WindowsOsType.Server);
        public static OperatingSystemVersion Linux = new OperatingSystemVersion(new Version(0, 0), "server2016 2016Server 2016Center", OperatingSystemFamily.Linux);
        /// <summary>
        /// GetMac returns this entry for every Mac, whatever its release.
        /// </summary>
        public static OperatingSystemVersion MacOs10 = new OperatingSystemVersion(new Version(10, 0), "macos10 osx10 osx", OperatingSystemFamily.Mac);
        public static OperatingSystemVersion MacOs11 = new OperatingSystemVersion(new Version(11, 0), "macos11 osx11 macos vista", OperatingSystemFamily.Mac);
        /// <summary>
        /// Fallback from GetWindows for any NT version its switch does not list, for example 6.4 or
        /// 10.1.
        /// </summary>
        public static WindowsOperatingSytstemVersion WinFuture = new WindowsOperatingSytstemVersion(new Version(1000, 0), "Windows (Version is too new)", WindowsOsType.Client);
        public static OperatingSystemVersion MacOsFuture = new OperatingSystemVersion(new Version(1000, 0), "Mac OS X (Version is too new)", OperatingSystemFamily.Mac);
    }
}
