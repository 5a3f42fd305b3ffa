/*
 * Same shape as HyperVLog, field for field, with auto-properties only. DateTime fields stay
 * DateTime.MinValue and ints stay 0 until set.
 */
using System;

namespace Ralvorix.Service.Domain.WindowsCluster
{
    /// <summary>
    /// A Windows cluster event log entry read over PowerShell.
    /// </summary>
    public class WindowsClusterLog
    {
        public string Target { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Source { get; set; }

        public string Severity { get; set; }

        public string Provider { get; set; }

        public string Message { get; set; }

        public DateTime EventTimeCreated { get; set; }

        public int EventId { get; set; }

        public int EventLevelId { get; set; }

        public NtlogMessage NtlogMessage { get; set; }

        public string MessageContent { get; set; }

        public DateTime LastChanged { get; set; }
    }
}
