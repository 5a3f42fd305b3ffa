/*
 * Reads Hyper-V management event logs and Hyper-V cluster manager event logs from a target through
 * PowerShellProcessor and turns each returned PSObject into a domain log record. Both public scans
 * follow the same steps. They normalise the credential and expand it into username variants with
 * CreateSecureCredentials. They run the log command for the window from the last scan date to the
 * current scan start. They copy every PowerShell error message into the caller's
 * scanningTargetErrors list. Each scan appends a "Processed" summary record when any events came
 * back. Both are iterators, so logging, the command and error collection happen only once the
 * caller starts enumerating.
 */
using Ralvorix.PowerShell;
using Ralvorix.Scanning.Wmi;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.HyperV;
using Ralvorix.Service.Domain.WindowsCluster;
using Ralvorix.Service.Utilities;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.PowerShell;
using Ralvorix.Service.Utilities.Strings;
using Ralvorix.Service.Utilities.Wmi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Threading;

namespace Ralvorix.Scanning.PowerShell
{
	public partial class PowerShellManager : IPowerShellManager
	{
        /// <summary>
        /// Queries the VMMS admin channel for the window between lastHyperVLogScanDate and
        /// startCurrentHyperVLogScan, and retries once without a start date when the first run
        /// returns nothing. Because the method uses yield return, the whole body runs on the first
        /// MoveNext, including the additions to scanningTargetErrors. A caller that never
        /// enumerates gets no scan and no errors. All records are buffered in hyperVLogList before
        /// the first one is yielded.
        /// </summary>
        public IEnumerable<HyperVLog> ScanHyperVLogs(
          string target,
          DateTime? lastHyperVLogScanDate,
          DateTime startCurrentHyperVLogScan,
          SystemCredential credential,
          List<string> scanningTargetErrors)
        {
            Logging.LogSection(LogSection.LogHyperVLogScanning, LogLevel.Informational, "Scanning Hyper-V logs");
            Logging.InfoToScreen(LogSection.LogHyperVLogScanning, LogLevel.Verbose, "Started Hyper-V log scanning");
            Logging.InfoToScreen(LogSection.LogHyperVLogScanning, LogLevel.Notice, "Please wait while logs are scanned...");
            Logging.InfoToScreen(LogSection.LogHyperVLogScanning, LogLevel.Notice, string.Format("Current Date: {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            string[] hyperVLogNames = new string[1] { "Microsoft-Windows-Hyper-V-VMMS-Admin" };
            List<HyperVLog> hyperVLogList = new List<HyperVLog>();
            DateTime? startDate = lastHyperVLogScanDate;
            DateTime endDate = startCurrentHyperVLogScan;
            string logTarget = target;
            string[] logNames = hyperVLogNames;
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            Func<SystemCredential, IEnumerable<SecureCredentials>> getCredentials = CreateSecureCredentials;
            SystemCredential systemCredential = null;
            // A credential with a null Password leaves systemCredential null, which makes
            // CreateSecureCredentials yield nothing. Because systemCredential is the caller's
            // object, stripping the ".\" prefix also changes credential.Username for the caller;
            // for example ".\admin" becomes "admin". A null credential throws
            // NullReferenceException here, on the first MoveNext.
            if (credential.Password != null)
            {
                systemCredential = credential;
                if (credential.Username.IndexOf(".\\", System.StringComparison.Ordinal) == 0)
                    systemCredential.Username = credential.Username.Remove(0, 2);
            }
            // Lazily builds one pair of log lines, host then username, per credential variant.
            // Each time the sequence is enumerated, such as by the retry call,
            // CreateSecureCredentials runs again.
            var allHyperVsAndUsers = Enumerable.Select<SecureCredentials, string[]>(getCredentials(systemCredential), credentials => new[]
            {
                "Adding HyperV Host: " + target, "Username: " + credentials.Username
            });
            // Item1 holds the returned event objects and Item2 the error records for this run.
            var hyperVLogs = PowerShellProcessor.RunLogsCommand(logTarget, logNames, startDate, endDate, 5, 1, allHyperVsAndUsers, cancellationTokenSource);
            Collection<PSObject> logObjects = hyperVLogs.Item1;

            Collection<ErrorRecord> logErrors = hyperVLogs.Item2;


            Logging.DBG("finished hyper-V log command");
            // Only each error's exception message is kept. Errors from the first run stay in the
            // list even when the retry succeeds.
            foreach (ErrorRecord errorRecord in logErrors)
            {
                scanningTargetErrors.Add(errorRecord.Exception.Message);
            }
            Logging.DBG("Event log commands finished");
            // An empty result triggers exactly one retry, whether it came from errors or from no
            // events in the window. The retry passes null as the start date and the same end date.
            // Error messages from the retry are appended after those of the first run, and its
            // objects replace logObjects.
            if (logObjects.Count == 0)
            {
                Logging.InfoToScreen(LogSection.LogHyperVLogScanning, LogLevel.Notice, "Errors processing logs. Please wait while logs are scanned again...");
                hyperVLogs = PowerShellProcessor.RunLogsCommand(target, logNames, null, endDate, 5, 1, allHyperVsAndUsers, cancellationTokenSource);
                Logging.DBG("finished hyper-V log command");

                foreach (ErrorRecord errorRecord in hyperVLogs.Item2)
                {
                    scanningTargetErrors.Add(errorRecord.Exception.Message);
                }
                logObjects = hyperVLogs.Item1;
                Logging.DBG("Event log commands finished 2nd time");
            }
            // Deferred projection, materialised by AddRange below. TimeCreated, LevelDisplayName
            // and ProviderName go through Convert, which turns a null value into DateTime.MinValue
            // or an empty string. MachineName and Message call ToString directly, so a null value
            // there throws NullReferenceException and ends the enumeration.
            IEnumerable<HyperVLog> hyperVLogEntries = Enumerable.Select(logObjects, logObject => new HyperVLog
            {
                Target = target,
                CreatedDate = Convert.ToDateTime(logObject.Properties["TimeCreated"].Value),
                Source = logObject.Properties["MachineName"].Value.ToString(),
                Severity = Convert.ToString(logObject.Properties["LevelDisplayName"].Value),
                Provider = Convert.ToString(logObject.Properties["ProviderName"].Value),
                Message = logObject.Properties["Message"].Value.ToString(),
            });
            Logging.DBG("Filtered Hyper-V logs successfully");
            hyperVLogList.AddRange(hyperVLogEntries);
            // The summary record is added only when at least one event was read, so an empty scan
            // yields no items at all. Elapsed time is measured from startCurrentHyperVLogScan, not
            // from entry into this method; a window that started 2.5 seconds earlier reports about
            // 2500ms.
            if (logObjects.Count > 0)
            {
                hyperVLogList.Add(new HyperVLog()
                {
                    Target = target,
                    Severity = "Processed",
                    Message = "Executed Hyper-V log scan (" + (DateTime.Now - startCurrentHyperVLogScan).TotalMilliseconds + "ms)",
                });
            }
            Logging.InfoToScreen(LogSection.LogHyperVLogScanning, LogLevel.Verbose, "Finished Hyper-V log scanning");
            // Yields the buffered list in order, so the summary record always comes last.
            foreach (HyperVLog hyperVLog in hyperVLogList)
            {
                yield return hyperVLog;
            }
        }

        /// <summary>
        /// Uses the same credential handling and error collection as ScanHyperVLogs, but reads the
        /// cluster manager admin channel, never retries when nothing comes back, and gets property
        /// names and values through LogScanningExtensions instead of fixed strings. It is also an
        /// iterator, so nothing runs until the result is enumerated.
        /// </summary>
        public IEnumerable<WindowsClusterLog> ScanWindowsClusterHyperVLog(
          string target,
          DateTime? lastWindowsClusterLogScanDate,
          DateTime startCurrentWindowsClusterLogScan,
          SystemCredential credential,
          List<string> scanningTargetErrors)
        {
            Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Informational, "Scanning Windows Cluster Hyper-V logs");
            Logging.InfoToScreen(LogSection.LogWindowsClusterLogScanning, LogLevel.Verbose, "Started Windows Cluster Hyper-V log scanning");
            Logging.InfoToScreen(LogSection.LogWindowsClusterLogScanning, LogLevel.Notice, "Please wait while logs are scanned...");
            Logging.InfoToScreen(LogSection.LogWindowsClusterLogScanning, LogLevel.Notice, string.Format("Current Date: {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            List<WindowsClusterLog> windowsClusterLogList = new List<WindowsClusterLog>();
            string str = "Microsoft-Windows-Hyper-V-ClusterManager-Admin";
            WmiWindowsClusterNodeManager wmiWindowsClusterNodeManager = new WmiWindowsClusterNodeManager();
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            Func<SystemCredential, IEnumerable<SecureCredentials>> getCredentials = CreateSecureCredentials;
            SystemCredential systemCredential = null;
            if (credential.Password != null)
            {
                systemCredential = credential;
                if (credential.Username.IndexOf(".\\", System.StringComparison.Ordinal) == 0)
                    systemCredential.Username = credential.Username.Remove(0, 2);
            }
            DateTime? dateCreatedStart = lastWindowsClusterLogScanDate;
            DateTime dateCreatedEnd = startCurrentWindowsClusterLogScan;
            var windowsClusterHyperVLogs = PowerShellProcessor.RunWindowsClusterHyperVLogsCommand(target,
                                                                                                  new[]
                                                                                                  {
                                                                                                    str
                                                                                                  },
                                                                                                  dateCreatedStart,
                                                                                                  dateCreatedEnd,
                                                                                                  5,
                                                                                                  1,
                                                                                                  getCredentials(systemCredential).Select(credentials => new[]
                                                                                                                          {
                                                                                                                            "Adding Windows Cluster Host: " + target,
                                                                                                                            "Username: " + credentials.Username
                                                                                                                          }),
                                                                                                                          cancellationTokenSource);
            Collection<PSObject> logObjects = windowsClusterHyperVLogs.Item1;

            Collection<ErrorRecord> logErrors = windowsClusterHyperVLogs.Item2;


            Logging.DBG("finished Windows Cluster Hyper-V log command");
            foreach (ErrorRecord errorRecord in logErrors)
            {
                scanningTargetErrors.Add(errorRecord.Exception.Message);
            }
            Logging.DBG("Windows Cluster Hyper-V logs commands finished");
            // Each helper is called once for the whole collection. The loop below indexes the
            // level and provider lists by the same position as logObjects, so each list must be at
            // least as long as logObjects, or an ArgumentOutOfRangeException ends the enumeration.
            string timeCreatedProperty = LogScanningExtensions.GetTimeCreatedProperty(logObjects);
            string machineNameProperty = LogScanningExtensions.GetMachineNameProperty(logObjects);
            List<string> errorLogPropertyValues = LogScanningExtensions.GetLevelDisplayNamePropertyValues(logObjects);
            List<string> providerLogPropertyValues = LogScanningExtensions.GetProviderNamePropertyValues(logObjects);
            string messageProperty = LogScanningExtensions.GetMessageProperty(logObjects);
            // Any exception from the WMI cluster query is logged at debug level and swallowed, so
            // the log records below are still converted on a host without the cluster namespace.
            try
            {
                ManagementScope scope = WmiUtils.GetScope("\\root\\MSCluster", null, null, true);
                wmiWindowsClusterNodeManager.ScanWindowsCluster(scope, null);
            }
            catch (Exception ex)
            {
                Logging.DBG(ex);
            }
            Logging.DBG("Length: " + errorLogPropertyValues.Count);
            Logging.DBG("Length: " + providerLogPropertyValues.Count);
            Logging.DBG("Length: " + logObjects.Count);
            Logging.DBG("Start filtering Windows Cluster Hyper-V logs ");
            // Each object becomes one record. A null TimeCreated gives default(DateTime) and null
            // text values become empty strings, so unlike ScanHyperVLogs a null property value
            // does not throw.
            for (int index = 0; index < logObjects.Count; ++index)
            {
                windowsClusterLogList.Add(new WindowsClusterLog()
                {
                    Target = target,
                    CreatedDate = logObjects[index].Properties[timeCreatedProperty].Value != null ? Convert.ToDateTime(logObjects[index].Properties[timeCreatedProperty].Value) : new DateTime(),
                    Source = logObjects[index].Properties[machineNameProperty].Value != null ? logObjects[index].Properties[machineNameProperty].Value.ToString() : string.Empty,
                    Severity = errorLogPropertyValues[index] ?? string.Empty,
                    Provider = providerLogPropertyValues[index] ?? string.Empty,
                    Message = logObjects[index].Properties[messageProperty].Value != null ? logObjects[index].Properties[messageProperty].Value.ToString() : string.Empty
                });
            }
            if (logObjects.Count > 0)
            {
                windowsClusterLogList.Add(new WindowsClusterLog()
                {
                    Target = target,
                    Severity = "Processed",
                    Message = "Executed Windows Cluster Hyper-V log scan(" + (DateTime.Now - startCurrentWindowsClusterLogScan).TotalMilliseconds + "ms)",
                });
            }
            Logging.DBG("Filtered Windows Cluster Hyper-V logs successfully");
            Logging.DBG($"Total payload objects: {windowsClusterLogList.Count()}, Index Gap: {logObjects.Count() - 1 - windowsClusterLogList.Count()}");
            Logging.InfoToScreen(LogSection.LogWindowsClusterLogScanning, LogLevel.Verbose, "Finished Windows Cluster Hyper-V log scanning");
            foreach (WindowsClusterLog windowsClusterLog in windowsClusterLogList)
            {
                yield return windowsClusterLog;
            }
        }

        private static IEnumerable<SecureCredentials> CreateSecureCredentials(SystemCredential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.Username))
                yield break;

            yield return new SecureCredentials(credential.Username, credential.Password);

            if (credential.Username.Contains("\\"))
            {
                if (credential.Username.Contains("."))
                {
                    yield return new SecureCredentials(credential.Username.Replace(".\\", string.Empty), credential.Password);
                }
                else
                {
                    yield return new SecureCredentials(credential.Username.Split('\\')[1], credential.Password);
                }
            }
        }

        /// <summary>
        /// Lower-cases the release name with MyStrings.LCase and maps five exact edition strings to
        /// fixed codes. Any other text, including extra spaces or a missing "10 " or "11 " prefix,
        /// falls to 0. For example "10 Pro" matches "10 pro" and returns 2.
        /// </summary>
        private static int determineOSVersion(string releaseName)
        {
            switch (MyStrings.LCase(releaseName))
            {
                case "10 pro":
                    return 2;

                case "10 home":
                    return 3;

                case "10 enterprise":
                    return 4;

                case "10 education":
                    return 6;

                case "11 education":
                    return 8;

                default:
                    return 0;
            }
        }
    }
}
