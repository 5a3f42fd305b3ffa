/*
 * Holds an agent's configuration as mutable properties: the agent key, the DalteLor version and
 * the last-changed time. It also keeps lists of files, registry entries, serials, triggers and
 * URLs, and flags for full rescan, partial rescan and debug mode. Two integers hold retry attempt
 * and time values. IConfigSettingsProvider loads and updates these settings.
 */
using System;
using System.Collections.Generic;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Server.Domain
{
    public interface IConfigSettings
    {
        Guid AgentKey { get; set; }

        string DalteLorVersion { get; set; }

        List<ScanFile> FileList { get; set; }

        DateTime LastChanged { get; set; }

        bool ModeDebug { get; set; }
        
        bool NeedsFullRescan { get; set; }

        bool NeedsPartialRescan { get; set; }

        List<ScanRegistry> RegistryList { get; set; }

        int RetrySendAttempts { get; set; }

        int RetrySendTime { get; set; }

        List<ScanSerials> SerialsList { get; set; }

        List<Trigger> TriggersList { get; set; }

        List<string> UrlList { get; set; }
    }
}
