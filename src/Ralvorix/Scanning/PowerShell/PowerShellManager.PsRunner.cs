/*
 * Reads Windows event log entries from a remote machine through PowerShell, using two nearly
 * identical iterators: one for cluster event logs and one for Hyper-V event logs. Each one builds
 * secure credentials from the given SystemCredential and writes a start time into an embedded
 * script. It then runs the script through PsRunner.ConnectAndExecute, disposes the credentials,
 * and maps each returned object that has TimeCreated, EventId, EntryType and Message into a log
 * entity stamped with dtNow. Problems are reported by adding text to the caller's exceptions list,
 * not by throwing. Because both methods are iterators, nothing runs until the caller enumerates
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.Enums;
using Ralvorix.Service.Domain.HyperV;
using Ralvorix.Service.Domain.WindowsCluster;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.Strings;
using Ralvorix.PowerShell;

namespace Ralvorix.Scanning.PowerShell
{
    public partial class PowerShellManager : IPowerShellManager
    {
        /// <summary>
        /// Yields exactly one credential pair. When the credential, its username or its password is
        /// null, both halves are empty strings and only a warning is logged.
        /// </summary>
        public static IEnumerable<SecureCredentials> GetScanCredentialsForMachine(SystemCredential systemCredential)
        {
            var username = string.Empty;
            var password = string.Empty;
            if (systemCredential != null && systemCredential.Username != null && systemCredential.Password != null)
            {
                username = systemCredential.Username;
                password = systemCredential.Password;
            }
            else
            {
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Warning, "No domain credentials configured. Trying with the current user");
            }

            // The caller owns the returned SecureCredentials and must dispose them, as both
            // scanning methods do right after the script call.
            yield return new SecureCredentials(username.StringToSecureString(), password.StringToSecureString());
        }
        /// <summary>
        /// Runs lazily: the script call, the logging and every addition to exceptions happen only
        /// as the result is enumerated, so a call that is never enumerated leaves exceptions
        /// untouched.
        /// </summary>
        public IEnumerable<WindowsClusterLog> GetClusterBasedNtLog(string computerName, DateTime? dtLastChanged, DateTime dtNow, SystemCredential systemCredential, List<string> exceptions)
        {
            var scanCredentials = GetScanCredentialsForMachine(systemCredential).ToList();
            // Without a previous scan time, the window starts 30 days before dtNow.
            if (dtLastChanged == null) dtLastChanged = dtNow.AddDays(-30);
            // The invariant culture keeps the month-first date text the same on any machine
            // culture, so the script always receives the same format in place of the placeholder.
            var code = Ralvorix.Service.Resources.PowerShell.Resources.GetClusterEventLogsBasedOnClusterTime.Replace("#ClusterLogStartTime", dtLastChanged.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            PsScriptResult psResult = null;
            var psRunner = new PsRunner();
            //Eventlog
            try
            {
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Warning, "Scanning with " + nameof(PsRunner));
                psResult = psRunner.ConnectAndExecute(computerName, scanCredentials, code);
                // Items are counted only when Items is non-null; otherwise -1 is logged as the
                // observation count.
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Debug, "Returned " + (psResult?.Items != null ? $"Status: {psResult.Status} Returned Observations: {psResult.Items.Select(i => true).Count()}" : "Observations: -1"));
            }
            catch (Exception ex)
            {
                // The exception is swallowed and recorded as text, so execution continues on to
                // dispose the credentials and then finds a null result.
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Error, ex, "Error while Scanning");
                exceptions.Add("Exception occured during hyper-v log scanning: " + MyStrings.Left(ex.Message, 1800));
            }
            // This line is reached after both success and failure, because the catch above does
            // not rethrow.
            scanCredentials.ForEach(pc => pc.Dispose());
            // A null result comes either from an exception above or from the runner returning
            // nothing; in both cases no entries are produced.
            if (psResult == null)
            {
                exceptions.Add("Issue with credentials, check if the scanning user has admin rights on target " + computerName + " or on the scanningClient: " + systemCredential?.Name);
                yield break;
            }
            // Because && binds tighter than ||, the result is accepted when the status is Success,
            // or when it is ScriptSucceededWithErrors and the lower-cased error text contains the
            // phrase about objects matching the selection criteria.
            if (psResult.Items != null && (psResult.Status == PsTaskStatus.Success || psResult.Status == PsTaskStatus.ScriptSucceededWithErrors && psResult.ErrorMessage.ToLowerInvariant().Contains("objects were found that match the selection criteria")))
            {
                foreach (var item in psResult.Items)
                {
                    // Objects missing any of the four values are skipped, so no entry is built
                    // from partial data.
                    if (item.Members["TimeCreated"].Value == null ||
                        item.Members["EventId"].Value == null ||
                        item.Members["EntryType"].Value == null ||
                        item.Members["Message"].Value == null)
                        continue;

                    // LastChanged takes the scan's dtNow, not the event time, so every entry from
                    // one call carries the same stamp.
                    yield return new WindowsClusterLog
                    {
                        EventTimeCreated = Convert.ToDateTime(item.Members["TimeCreated"].Value),
                        EventId = Convert.ToInt32(item.Members["EventId"].Value),
                        EventLevelId =
                                    NtlogLevel(item.Members["EntryType"].Value.ToString()),
                        NtlogMessage = new NtlogMessage
                        {
                            Message = item.Members["Message"].Value.ToString()
                        },
                        LastChanged = dtNow
                    };
                }
                // The list is cleared only after the caller has enumerated every item, and
                // clearing removes all messages in the shared list, including any added before
                // this call.
                exceptions.Clear();
            }
            else
            {
                // Any other status, or a null Items, is logged and reported as a communication
                // failure, and no entries are yielded.
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Warning, $"PowerShell returned Status {psResult.Status} with error message {psResult.ErrorMessage} while scanning cluster logs");
                exceptions.Add($"Powershell scanning communication failed with Status {psResult.Status} and error message {psResult.ErrorMessage}");
            }
        }

        /// <summary>
        /// Follows the same flow as GetClusterBasedNtLog, but runs the Hyper-V event log script
        /// with its own start-time placeholder and logs under the Hyper-V section. Its credential
        /// message names only the credential, not the computer.
        /// </summary>
        public IEnumerable<HyperVLog> GetLocalHyperVLog(string computerName, DateTime? dtLastChanged, DateTime dtNow, SystemCredential systemCredential, List<string> exceptions)
        {
            var scanCredentials = GetScanCredentialsForMachine(systemCredential).ToList();
            if (dtLastChanged == null) dtLastChanged = dtNow.AddDays(-30);
            var code = Ralvorix.Service.Resources.PowerShell.Resources.GetHyperVEventLogs.Replace("#HyperVLogStartTime", dtLastChanged.Value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            PsScriptResult psResult = null;
            var psRunner = new PsRunner();
            //Eventlog
            try
            {
                Logging.LogSection(LogSection.LogHyperVLogScanning, LogLevel.Warning, "Scanning with " + nameof(PsRunner));
                psResult = psRunner.ConnectAndExecute(computerName, scanCredentials, code);
                Logging.LogSection(LogSection.LogHyperVLogScanning, LogLevel.Debug, "Returned " + (psResult?.Items != null ? $"Status: {psResult.Status} Returned Observations: {psResult.Items.Select(i => true).Count()}" : "Observations: -1"));
            }
            catch (Exception ex)
            {
                Logging.LogSection(LogSection.LogHyperVLogScanning, LogLevel.Error, ex, "Error while Scanning");
                exceptions.Add("Exception occured during hyper-v log scanning: " + MyStrings.Left(ex.Message, 1800));
            }
            scanCredentials.ForEach(pc => pc.Dispose());
            if (psResult == null)
            {
                exceptions.Add("Issue with credentials, check if the scanning user has admin rights on target " + systemCredential?.Name);
                yield break;
            }
            if (psResult.Items != null && (psResult.Status == PsTaskStatus.Success || psResult.Status == PsTaskStatus.ScriptSucceededWithErrors && psResult.ErrorMessage.ToLowerInvariant().Contains("objects were found that match the selection criteria")))
            {
                foreach (var item in psResult.Items)
                {
                    if (item.Members["TimeCreated"].Value == null ||
                        item.Members["EventId"].Value == null ||
                        item.Members["EntryType"].Value == null ||
                        item.Members["Message"].Value == null)
                        continue;

                    yield return new HyperVLog
                    {
                        EventTimeCreated = Convert.ToDateTime(item.Members["TimeCreated"].Value),
                        EventId = Convert.ToInt32(item.Members["EventId"].Value),
                        EventLevelId =
                                    NtlogLevel(item.Members["EntryType"].Value.ToString()),
                        NtlogMessage = new NtlogMessage
                        {
                            Message = item.Members["Message"].Value.ToString()
                        },
                        LastChanged = dtNow
                    };
                }
                // As above, the shared exceptions list is emptied only once every entry has been
                // enumerated.
                exceptions.Clear();
            }
            else
            {
                Logging.LogSection(LogSection.LogHyperVLogScanning, LogLevel.Warning, $"PowerShell returned Status {psResult.Status} with error message {psResult.ErrorMessage}");
                exceptions.Add($"Powershell scanning communication failed with Status {psResult.Status} and error message {psResult.ErrorMessage}");
            }
        }

        /// <summary>
        /// The event log entry type's number (Error 1, Warning 2, Information 4); 0 when unknown.
        /// </summary>
        private static int NtlogLevel(string entryType)
        {
            // Matching ignores case, so "warning" gives 2; a numeric string also parses and is
            // returned as that number.
            return Enum.TryParse(entryType, true, out System.Diagnostics.EventLogEntryType level) ? (int)level : 0;
        }
    }
}
