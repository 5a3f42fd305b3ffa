using System;
using Microsoft.Win32;
using Ralvorix.Echo.Client.BL.Enumerators;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.BL.Scanning.Schemas
{
    /// <summary>
    /// Registry reads of the Windows scan.
    /// </summary>
    public static class SchemaScan
    {
        /// <summary>
        /// The value as text, or "Unknown" when the key or value is missing.
        /// </summary>
        public static string GetRegistryString(RegistryRootKey rootKey, string path, string valueName)
        {
            var value = GetRegistryValue(rootKey, path, valueName);
            return string.IsNullOrWhiteSpace(value) ? "Unknown" : value;
        }

        /// <summary>
        /// The value as text, or an empty string when the key or value is missing or can't be read.
        /// </summary>
        public static string GetRegistryValue(RegistryRootKey rootKey, string path, string valueName)
        {
            try
            {
                using (var key = RegistryKey.OpenBaseKey((RegistryHive)rootKey, RegistryView.Default).OpenSubKey(path))
                {
                    return key?.GetValue(valueName)?.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }
    }
}
