/*
 * Flat property bag for an agent's connection, scan, update and relay settings. The constructor
 * sets nothing, so Guid fields start as Guid.Empty, booleans as false, strings and nullable dates
 * as null, and Status as its enum's zero value.
 */
using Ralvorix.Echo.Server.Domain.Enum;
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class EchoIniInfo
    {
        public EchoIniInfo()
        {
        }

        public Guid AgentKey { get; set; }

        public bool Enabled { get; set; }

        public string Server { get; set; }

        /// <summary>
        /// Port is held as text, so any conversion to a number is left to callers.
        /// </summary>
        public string Port { get; set; }

        public string Url { get; set; }

        public bool ForceScan { get; set; }

        public Guid AssetId { get; set; }

        public string ComputerName { get; set; }

        public DateTime? LastScan { get; set; }

        public DateTime? LastSent { get; set; }

        public UpdateStatus Status { get; set; }

        public string Version { get; set; }

        public string Sudo { get; set; }

        public string SudoPass { get; set; }

        public bool DebugLogging { get; set; }

        public bool RelayOnly { get; set; }

        public bool UseRelayAccUrl { get; set; }

        public bool UseRelayPrd2Url { get; set; }

        public string OverrideRelayUrl { get; set; }
    }
}
