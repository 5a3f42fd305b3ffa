/*
 * Works out which operating system the process runs on and maps it to one of the shared BuildInOs
 * entries. GetOperatingSystem asks the runtime for the platform and hands off to a per-platform
 * method. On Windows, the NT major and minor numbers pick the release, and a native shell call
 * decides between client and server editions that share a number. Mac and Linux each map to one
 * fixed entry without further inspection.
 */
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Echo.Client.BL.OsDetection
{
    public class OperatingSystemDetector
    {
        public OperatingSystemDetector()
        { }

        public OperatingSystemVersion GetOperatingSystem()
        {
            OperatingSystemVersion os = BuildInOs.Unknown;
            // Platforms are tested Mac, then Linux, then Windows; if none matches, Unknown is
            // returned unchanged.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                os = GetMac();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                os = GetLinux();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                os = GetWindows();
            }
            Log.Verbose($"Os detected as: {os?.Os}");
            System.Console.WriteLine($"Os detected as: {os?.Os}");
            return os;
        }
        private OperatingSystemVersion GetWindows()
        {
            var os = Environment.OSVersion;
            var minor = os.Version.Minor;
            // For example, a non-server 6.1 gives Win7 and a server 6.1 gives Win2008R2; majors
            // that are not listed fall through to WinFuture.
            switch (os.Version.Major)
            {
                case 4:
                    if (minor == 0)
                    {
                        // platform 2 = NT4
                        // platform 1 = W95
                        return os.Platform == PlatformID.Win32NT ? BuildInOs.Nt4 : BuildInOs.Win95;
                    }
                    if (minor == 10)
                    {
                        return BuildInOs.Win98;
                    }
                    //assume 90
                    return BuildInOs.WinMe;
                case 5:
                    switch (minor)
                    {
                        case 0:
                            return BuildInOs.Win2000;
                        case 1:
                            return BuildInOs.WinXp;
                        // Any 5.x other than 5.0 and 5.1 maps to Win2003.
                        default:
                            return BuildInOs.Win2003;
                    }
                case 6:
                    switch (minor)
                    {
                        case 0:
                            // The edition is picked from whether the system reports itself as a server.
                            // NT 6.0 is shared by Vista and 2008.
                            return !IsWindowsServer() ? BuildInOs.Vista : BuildInOs.Win2008;
                        case 1:
                            return !IsWindowsServer() ? BuildInOs.Win7 : BuildInOs.Win2008R2;
                        case 2:
                            return !IsWindowsServer() ? BuildInOs.Win8 : BuildInOs.Win2012;
                        case 3:
                            return !IsWindowsServer() ? BuildInOs.Win81 : BuildInOs.Win2012R2;
                    }
                    // A 6.x minor above 3 leaves the switch here and ends at WinFuture, as does
                    // any 10.x minor other than 0.
                    break;
                case 10:
                    switch (minor)
                    {
                        case 0:
                            return !IsWindowsServer() ? BuildInOs.Win10 : BuildInOs.Win2016;
                    }
                    break;
            }
            return BuildInOs.WinFuture;
        }
        private OperatingSystemVersion GetMac()
        {
            var os = BuildInOs.MacOs10;

            return os;
        }
        private OperatingSystemVersion GetLinux()
        {
            return BuildInOs.Linux;
        }

        private const int OS_ANYSERVER = 29;

        /// <summary>
        /// Imported by ordinal, not by name; it is reached only from GetWindows, which runs only
        /// after the runtime reports Windows.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "#437")]
        private static extern bool IsOS(int os);

        private static bool IsWindowsServer()
        {
            // OS_ANYSERVER is passed through as is; a true result selects the server entry in
            // GetWindows.
            return IsOS(OS_ANYSERVER);
        }
    }
}
