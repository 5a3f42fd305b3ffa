/*
 * Translates a hive abbreviation into the numeric value of the matching RegHive member.
 */
using System;
using Ralvorix.Service.Utilities;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public class Regconvertor
    {
        public Regconvertor()
        {
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "hklm", an empty string or null take the
        /// default and yield 0.
        /// </summary>
        public static UInt32 ConvertRoot(string rootvalue)
        {
            switch (rootvalue)
            {
                case "HKCU":
                    return (uint)RegHive.HKEY_CURRENT_USER;
                case "HKCR":
                    return (uint)RegHive.HKEY_CLASSES_ROOT;
                case "HKLM":
                    return (uint)RegHive.HKEY_LOCAL_MACHINE;

                case "HKU":
                    return (uint)RegHive.HKEY_USERS;

                case "HKCC":
                    return (uint)RegHive.HKEY_CURRENT_CONFIG;
                default:
                    return 0;
            }
        }
    }

}
