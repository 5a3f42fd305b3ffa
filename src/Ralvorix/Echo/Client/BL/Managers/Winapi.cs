/*
 * Reads this computer's NetBIOS domain or workgroup through netapi32. NetWkstaGetInfo at level 100
 * fills a buffer that the API allocates. The langroup field is read out through WKSTA_INFO_100,
 * and the finally block frees the buffer whether reading worked or not. A nonzero return code or
 * an exception gives an empty string.
 */
using System;
using System.Runtime.InteropServices;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.BL.Managers
{
    /// <summary>
    /// The Windows network API (netapi32) calls of the Windows scan.
    /// </summary>
    public static class Winapi
    {
        /// <summary>
        /// Sequential Unicode layout, so the fields line up in order with the level-100 block and
        /// its string pointers are read as UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WKSTA_INFO_100
        {
            public int platform_id;
            public string computername;
            public string langroup;
            public int ver_major;
            public int ver_minor;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetWkstaGetInfo(string serverName, int level, ref IntPtr bufPtr);

        [DllImport("netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// The NetBIOS domain (or workgroup) of this computer; empty when it can't be read.
        /// </summary>
        public static string GetCurrentNetBiosDomainAPI()
        {
            IntPtr buffer = IntPtr.Zero;
            try
            {
                if (NetWkstaGetInfo(null, 100, ref buffer) != 0) return string.Empty;
                return ((WKSTA_INFO_100)Marshal.PtrToStructure(buffer, typeof(WKSTA_INFO_100))).langroup;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
            finally
            {
                if (buffer != IntPtr.Zero) NetApiBufferFree(buffer);
            }
        }
    }
}
