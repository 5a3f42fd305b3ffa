using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Ralvorix.Service.Utilities.Wmi
{
    /// <summary>
    /// WMI scopes, queries and registry reads on the computer of a given scope (this computer when
    /// the scope is null).
    /// </summary>
    public static class WmiUtils
    {
        /// <summary>
        /// The namespace path on the scope's computer; packetPrivacy asks for signed and encrypted
        /// packets, which namespaces such as the cluster's require.
        /// </summary>
        public static ManagementScope GetScope(string namespacePath, ManagementScope scope, ConnectionOptions connectionOptions, bool packetPrivacy)
        {
            var options = connectionOptions == null ? new ConnectionOptions() : (ConnectionOptions)connectionOptions.Clone();
            if (packetPrivacy)
                options.Authentication = AuthenticationLevel.PacketPrivacy;
            var server = scope?.Path?.Server;
            return new ManagementScope(@"\\" + (string.IsNullOrEmpty(server) ? "." : server) + @"\" + namespacePath.TrimStart('\\'), options);
        }

        /// <summary>
        /// The objects of a WQL query or a class name; use64BitProvider asks for the 64-bit
        /// provider.
        /// </summary>
        public static ManagementObjectCollection GetObjectCollection(string queryOrClassName, ManagementScope scope, bool use64BitProvider)
        {
            var options = new EnumerationOptions();
            if (use64BitProvider)
            {
                options.Context.Add("__ProviderArchitecture", 64);
                options.Context.Add("__RequiredArchitecture", true);
            }
            using (var searcher = new ManagementObjectSearcher(scope, new SelectQuery(queryOrClassName), options))
                return searcher.Get();
        }

        /// <summary>
        /// Each object's properties by name.
        /// </summary>
        public static IEnumerable<Dictionary<string, object>> ManagementObjectToDictionary(ManagementObjectCollection objects)
        {
            return objects.Cast<ManagementBaseObject>().Select(o => o.Properties.Cast<PropertyData>().ToDictionary(p => p.Name, p => p.Value)).ToList();
        }

        /// <summary>
        /// The subkey names of a HKEY_LOCAL_MACHINE key read through StdRegProv; null when the key
        /// cannot be read.
        /// </summary>
        public static string[] GetRegistryKeysWithWmi(string keyPath, ManagementScope scope, ConnectionOptions connectionOptions)
        {
            var result = InvokeRegistryMethod("EnumKey", keyPath, null, scope, connectionOptions);
            return result == null ? null : (string[])result["sNames"] ?? new string[0];
        }

        /// <summary>
        /// A DWORD value of a HKEY_LOCAL_MACHINE key read through StdRegProv; null when it cannot
        /// be read.
        /// </summary>
        public static object GetRegistryValueWithWmi(string keyPath, string valueName, ManagementScope scope, ConnectionOptions connectionOptions)
        {
            return InvokeRegistryMethod("GetDWORDValue", keyPath, valueName, scope, connectionOptions)?["uValue"];
        }

        private static ManagementBaseObject InvokeRegistryMethod(string method, string keyPath, string valueName, ManagementScope scope, ConnectionOptions connectionOptions)
        {
            using (var registry = new ManagementClass(GetScope(@"\root\default", scope, connectionOptions, false), new ManagementPath("StdRegProv"), null))
            {
                var parameters = registry.GetMethodParameters(method);
                parameters["hDefKey"] = (uint)RegHive.HKEY_LOCAL_MACHINE;
                parameters["sSubKeyName"] = keyPath;
                if (valueName != null)
                    parameters["sValueName"] = valueName;
                var result = registry.InvokeMethod(method, parameters, null);
                return result != null && (uint)result["ReturnValue"] == 0 ? result : null;
            }
        }
    }
}
