/*
 * Reports the installed .NET Framework version by reading the local machine registry.
 * GetDotNetVersion walks the setup keys and keeps the textually greatest Version string it
 * accepts. When that result compares at or above "4.5", GetDotNetVersion45OrLater reads the
 * Release number under the v4 Full key, and CheckFor45DotVersion maps it to a version name.
 * MaxVersion returns that name, while IsVersion461Installed parses it with System.Version to test
 * it against 4.6.1.
 */
using Microsoft.Win32;
using System;

namespace Ralvorix.Echo.Shared.Tools
{
    public class DotNetVersion
    {
        public DotNetVersion()
        {
        }
        //https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
        public static string MaxVersion()
        {
            // Starts from the greatest version found under the setup keys, which stays the answer
            // when no Release value can be read.
            string maxVersion = GetDotNetVersion();

            // This is a culture-aware text comparison, not a numeric one: "4.0.30319" sorts below
            // "4.5", so the Release lookup is skipped, while "4.7.02053" sorts above it.
            if (string.Compare(maxVersion, "4.5") >= 0)
            {
                string r = GetDotNetVersion45OrLater();
                // An empty result means the v4 Full key or its Release value is absent, so the
                // scanned version is kept.
                if (r != string.Empty)
                    maxVersion = r;
            }
            return maxVersion;
        }

        /// <summary>
        /// Returns false without parsing anything whenever the scanned version sorts below "4.5" by
        /// ordinal comparison.
        /// </summary>
        public static bool IsVersion461Installed()
        {
            bool result = false;

            string maxVersion = GetDotNetVersion();

            if (string.CompareOrdinal(maxVersion, "4.5") >= 0)
            {
                string r = GetDotNetVersion45OrLater();
                if (r != string.Empty)
                    maxVersion = r;

                // Parsing into System.Version compares the components as numbers. Release 394806
                // maps to "4.6.2", and 4.6.2 >= 4.6.1 gives true; Release 393295 maps to "4.6",
                // and 4.6 < 4.6.1 gives false.
                result = new System.Version(maxVersion) >= new System.Version("4.6.1");
            }
            return result;
        }


        /// <summary>
        /// Opens the 32-bit registry view of HKLM explicitly, so the same key is read whether the
        /// process runs as 32-bit or 64-bit.
        /// </summary>
        private static string GetDotNetVersion45OrLater()
        {
            // The .NET Framework record, when the .NET 4.5+ Framework is installed.
            using (RegistryKey ndpKey =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // OpenSubKey returns null for a missing key, so both checks must pass before the
                // Release value is unboxed to int, which expects a DWORD value.
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // Get the installed .NET 4.5+ Framework version.
                    return CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
                }
            }
            return string.Empty;
        }

        // Checking the version using >= will enable forward compatibility.
        private static string CheckFor45DotVersion(int releaseKey)
        {
            // Thresholds are tested from highest to lowest, so the first match is the newest
            // version whose minimum the key reaches. For example, 394300 fails 394802 but passes
            // 394254 and yields "4.6.1".
            if (releaseKey >= 461308)
            {
                return "4.7.1";
            }
            if (releaseKey >= 460798)
            {
                return "4.7";
            }
            if (releaseKey >= 394802)
            {
                return "4.6.2";
            }
            if (releaseKey >= 394254)
            {
                return "4.6.1";
            }
            if (releaseKey >= 393295)
            {
                return "4.6";
            }
            if (releaseKey >= 379893)
            {
                return "4.5.2";
            }
            if (releaseKey >= 378675)
            {
                return "4.5.1";
            }
            // A key below this last threshold falls through every test to the fallback text that
            // follows.
            if (releaseKey >= 378389)
            {
                return "4.5";
            }
            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }

        /// <summary>
        /// Opens HKLM through OpenRemoteBaseKey with an empty machine name, which targets the local
        /// machine. maxVersion starts empty and keeps the greatest accepted Version under a text
        /// comparison.
        /// </summary>
        private static string GetDotNetVersion()
        {
            string maxVersion = string.Empty;
            using (RegistryKey registryKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, string.Empty).OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP"))
            {
                foreach (var keyName in registryKey.GetSubKeyNames())
                {
                    // Only subkeys whose names begin with "v" are examined, and each accepted
                    // entry is also printed to the console.
                    if (keyName.StartsWith("v"))
                    {
                        RegistryKey subKey = registryKey.OpenSubKey(keyName);
                        // Missing values default to empty strings, so the tests below treat an
                        // absent value as "".
                        string subKeyVersion = (string)subKey.GetValue("Version", string.Empty);
                        string subKeyServicePack = subKey.GetValue("SP", string.Empty).ToString();
                        string installString = subKey.GetValue("Install", string.Empty).ToString();

                        // A key with no Install value counts unconditionally. A key with Install
                        // "1" counts only if it also has an SP value. Any other key is not counted
                        // at this level.
                        if (installString == string.Empty)
                        {
                            Console.WriteLine(keyName + "  " + subKeyVersion);
                            // string.Compare keeps the larger value. Because maxVersion starts
                            // empty, the first non-empty Version always replaces it, and an empty
                            // Version never does.
                            if (string.Compare(maxVersion, subKeyVersion) < 0)
                            {
                                maxVersion = subKeyVersion;
                            }
                        }
                        else
                            if (subKeyServicePack != string.Empty && installString == "1")
                        {
                            Console.WriteLine(keyName + "  " + subKeyVersion + "  SP " + subKeyServicePack);
                            if (string.Compare(maxVersion, subKeyVersion) < 0)
                            {
                                maxVersion = subKeyVersion;
                            }
                        }

                        // A key without its own Version is searched one level deeper, and each
                        // child is tested in turn.
                        if (subKeyVersion == string.Empty)
                        {
                            string[] subKeyNames = subKey.GetSubKeyNames();
                            foreach (var subKeyName in subKeyNames)
                            {
                                RegistryKey secondSubKey = subKey.OpenSubKey(subKeyName);
                                subKeyVersion = (string)secondSubKey.GetValue("Version", string.Empty);
                                if (subKeyVersion != string.Empty)
                                    subKeyServicePack = secondSubKey.GetValue("SP", string.Empty).ToString();
                                installString = secondSubKey.GetValue("Install", string.Empty).ToString();

                                // Children follow the parent's rules with one addition: Install
                                // "1" alone, without SP, also counts.
                                if (installString == string.Empty)
                                {
                                    Console.WriteLine(keyName + "  " + subKeyVersion);
                                    if (string.Compare(maxVersion, subKeyVersion) < 0)
                                    {
                                        maxVersion = subKeyVersion;
                                    }
                                }
                                else
                                        if (subKeyServicePack != string.Empty && installString == "1")
                                {
                                    Console.WriteLine("  " + subKeyName + "  " + subKeyVersion + "  SP " + subKeyServicePack);
                                    if (string.Compare(maxVersion, subKeyVersion) < 0)
                                    {
                                        maxVersion = subKeyVersion;
                                    }
                                }
                                else
                                            if (installString == "1")
                                {
                                    Console.WriteLine("  " + subKeyName + "  " + subKeyVersion);
                                    if (string.Compare(maxVersion, subKeyVersion) < 0)
                                    {
                                        maxVersion = subKeyVersion;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Stays empty when no key supplied an accepted version.
            return maxVersion;
        }
    }
}
