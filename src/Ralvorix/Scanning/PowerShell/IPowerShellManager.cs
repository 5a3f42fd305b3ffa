/*
 * Reads Windows cluster logs and Hyper-V logs from a target with given credentials, returning the
 * entries as lazy sequences. Each call takes a nullable date of the last scan and the start of the
 * current one. It also takes a caller-owned list of error strings.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.Enums;
using System.DirectoryServices.Protocols;
using Ralvorix.PowerShell;
using Ralvorix.Service.Domain.HyperV;
using Ralvorix.Service.Domain.WindowsCluster;

namespace Ralvorix.Scanning.PowerShell
{
    public interface IPowerShellManager
    {
        /// <summary>
        /// The list is mutable and owned by the caller, so one list can gather errors across both
        /// calls.
        /// </summary>
        IEnumerable<WindowsClusterLog> ScanWindowsClusterHyperVLog(string target, DateTime? lastWindowsClusterLogScanDate,
            DateTime startCurrentWindowsClusterLogScan, SystemCredential credential, List<string> scanningTargetErrors);
        IEnumerable<HyperVLog> ScanHyperVLogs(string target, DateTime? lastHyperVLogScanDate, DateTime startCurrentHyperVLogScan,
            SystemCredential credential, List<string> scanningTargetErrors);
    }
}
