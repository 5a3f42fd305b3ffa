using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;

namespace Ralvorix.Service.Utilities.PowerShell
{
    /// <summary>
    /// Names and values of event log entry properties: Get-WinEvent names them TimeCreated and
    /// ProviderName, Get-EventLog TimeGenerated and Source.
    /// </summary>
    public static class LogScanningExtensions
    {
        public static string GetTimeCreatedProperty(Collection<PSObject> logs) => FirstPresent(logs, "TimeCreated", "TimeGenerated");

        public static string GetMachineNameProperty(Collection<PSObject> logs) => FirstPresent(logs, "MachineName");

        public static string GetMessageProperty(Collection<PSObject> logs) => FirstPresent(logs, "Message");

        public static List<string> GetLevelDisplayNamePropertyValues(Collection<PSObject> logs) => Values(logs, "LevelDisplayName", "EntryType");

        public static List<string> GetProviderNamePropertyValues(Collection<PSObject> logs) => Values(logs, "ProviderName", "Source");

        /// <summary>
        /// The first of the names that the first entry has; the first name when there is none.
        /// </summary>
        private static string FirstPresent(Collection<PSObject> logs, params string[] names)
        {
            var first = logs.FirstOrDefault();
            return names.FirstOrDefault(n => first?.Properties[n] != null) ?? names[0];
        }

        /// <summary>
        /// One value per entry, as text; null where the entry has none.
        /// </summary>
        private static List<string> Values(Collection<PSObject> logs, params string[] names)
        {
            var name = FirstPresent(logs, names);
            return logs.Select(l => l.Properties[name]?.Value?.ToString()).ToList();
        }
    }
}
