using Microsoft.Win32;

namespace GARTATRO.Controllers
{
    /// <summary>Reads and writes string values in the 32-bit view of the registry, as the installer keeps them.</summary>
    public static class RegistryController
    {
        /// <summary>The value as text; null when the key or value is missing.</summary>
        public static string Read32BitStringFromRegistry(RegistryHive hive, string path, string name)
        {
            using (var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            using (var key = root.OpenSubKey(path))
            {
                return key?.GetValue(name)?.ToString();
            }
        }

        public static void Write32BitStringToRegistry(RegistryHive hive, string path, string name, string value)
        {
            using (var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            using (var key = root.CreateSubKey(path))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }
    }
}
