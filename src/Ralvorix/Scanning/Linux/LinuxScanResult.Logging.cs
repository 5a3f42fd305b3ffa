using System;
using System.Collections.Generic;

namespace Ralvorix.Scanning.Linux
{
    /// <summary>
    /// The scan's log: once the scan has its result, LinuxScanning logs to the result itself, so the
    /// entries travel with this asset's result.
    /// </summary>
    public partial class LinuxScanResult : IScanLogging
    {
        public List<string> ScanLog = new List<string>();

        public void LogToFile(Exception exception, string section = null) => ScanLog.Add(section + " " + exception);
        public void LogDebug(string section, IAsset asset, string message) => ScanLog.Add(section + " " + message);
        public void LogToFile(IAsset asset, Exception e, string message) => ScanLog.Add(message + " " + e);
        public void LogSection(string section, string message) => ScanLog.Add(section + " " + message);
        public void LogSection(string section, IAsset asset, Exception ex) => ScanLog.Add(section + " " + ex);
        public void DBG(IAsset asset, string message) => ScanLog.Add(message);
        public void DBG(IAsset asset, Exception ex, string message) => ScanLog.Add(message + " " + ex);
        public void LogToFile(IAsset asset, Exception e) => ScanLog.Add(e.ToString());
    }
}
