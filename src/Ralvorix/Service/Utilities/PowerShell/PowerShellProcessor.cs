using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Threading;
using Ralvorix.Service.Utilities.Logging;

namespace Ralvorix.Service.Utilities.PowerShell
{
    /// <summary>
    /// Reads event log entries of a computer with Get-WinEvent; the connection lines of each
    /// logon are logged first.
    /// </summary>
    public static class PowerShellProcessor
    {
        /// <summary>
        /// Entries of the named logs created between the dates (all before the end when no start
        /// is given), with the error records. A run that throws is tried again, up to attempts
        /// times, waitSeconds apart, until cancelled.
        /// </summary>
        public static Tuple<Collection<PSObject>, Collection<ErrorRecord>> RunLogsCommand(string target, string[] logNames, DateTime? startTime, DateTime endTime,
            int attempts, int waitSeconds, IEnumerable<string[]> connectionLines, CancellationTokenSource cancellationTokenSource)
        {
            foreach (var lines in connectionLines)
                Logging.Logging.DBG(string.Join(Environment.NewLine, lines));

            var filter = new Hashtable { { "LogName", logNames }, { "EndTime", endTime } };
            if (startTime != null)
                filter.Add("StartTime", startTime.Value);

            var errors = new Collection<ErrorRecord>();
            for (var attempt = 1; attempt <= attempts && !cancellationTokenSource.IsCancellationRequested; attempt++)
            {
                try
                {
                    using (var powerShell = System.Management.Automation.PowerShell.Create())
                    {
                        var logs = powerShell.AddCommand("Get-WinEvent").AddParameter("ComputerName", target).AddParameter("FilterHashtable", filter).Invoke();
                        foreach (var error in powerShell.Streams.Error)
                            errors.Add(error);
                        return Tuple.Create(logs, errors);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Logging.DBG(ex, "Get-WinEvent failed on " + target);
                    if (attempt == attempts)
                        errors.Add(new ErrorRecord(ex, "GetWinEventFailed", ErrorCategory.ConnectionError, target));
                    else
                        cancellationTokenSource.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(waitSeconds));
                }
            }
            return Tuple.Create(new Collection<PSObject>(), errors);
        }

        public static Tuple<Collection<PSObject>, Collection<ErrorRecord>> RunWindowsClusterHyperVLogsCommand(string target, string[] logNames, DateTime? startTime, DateTime endTime,
            int attempts, int waitSeconds, IEnumerable<string[]> connectionLines, CancellationTokenSource cancellationTokenSource)
        {
            return RunLogsCommand(target, logNames, startTime, endTime, attempts, waitSeconds, connectionLines, cancellationTokenSource);
        }
    }
}
