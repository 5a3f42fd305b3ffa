namespace Ralvorix.Echo.Client.WindowsService
{
    using System;
    using Microsoft.Win32;

    public static class RegCleaner
    {
        public static void CleanUpOldDalteLorInstallersInRegistry(string dalteLorVersion)
        {
            // A null or empty version skips all cleanup, because otherwise every DalteLor uninstall
            // entry would be treated as old.
            if (!string.IsNullOrEmpty(dalteLorVersion))
            {
                var x64Found = false;
                var regKeyNameVersion = $"DalteLor {dalteLorVersion}";

                Tools.Log.Verbose("Checking OS");
                if (Environment.Is64BitOperatingSystem)
                {
                    Tools.Log.Verbose("64bit detected: checking registry (64bit)");
                    var fullWow64Key = "Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

                    // The key is opened writable so subkeys can be deleted. If the key is missing,
                    // OpenSubKey returns null and there is nothing to clean.
                    using (var subKey = Registry.LocalMachine.OpenSubKey(fullWow64Key, true))
                    {
                        foreach (var subKeyName in subKey?.GetSubKeyNames() ?? new string[0])
                            if (subKeyName.StartsWith("DalteLor"))
                            {
                                // This is set for any DalteLor entry, including the current one, so
                                // the 32-bit view is skipped.
                                x64Found = true;

                                // Passing false means a subkey already gone is ignored rather than
                                // raising an error.
                                if (subKeyName != regKeyNameVersion) subKey.DeleteSubKeyTree(subKeyName, false);
                            }
                    }
                }

                // This runs on 32-bit systems, and on 64-bit systems only when no DalteLor entry
                // was found under Wow6432Node.
                if (!x64Found)
                {
                    Tools.Log.Verbose("Checking registry (32bit)");
                    var fullNonWow64Key = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

                    using (var subKey = Registry.LocalMachine.OpenSubKey(fullNonWow64Key, true))
                    {
                        foreach (var subKeyName in subKey?.GetSubKeyNames() ?? new string[0])
                            if (subKeyName.StartsWith("DalteLor"))
                                if (subKeyName != regKeyNameVersion)
                                    subKey.DeleteSubKeyTree(subKeyName, false);
                    }
                }
            }
        }
    }
}
