/*
 * Holds a client-side settings object behind IConfigSettings: an agent key, rescan and debug
 * flags, a scan switch, server URLs, send-retry values, a version string, a last-changed
 * timestamp, and lists of registry, file, serial and trigger scan definitions. Every property is a
 * plain get/set over a private field with no validation or change tracking, so whatever writes a
 * property decides what the object holds. The list fields start as empty lists, but their setters
 * accept any value, including null.
 */
using System;
using System.Collections.Generic;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.BL
{
    public class ConfigSettings : IConfigSettings
    {
        /// <summary>
        /// Defaults to Guid.Empty until assigned; the class never generates a key itself.
        /// </summary>
        private Guid _agentKey;
        private bool _needsFullRescan;
        private bool _needsPartialRescan;
        private bool _modeDebug;
        private bool _scanEnabled;
        private List<string> _urlList = new List<string>();
        /// <summary>
        /// Both retry values start at 0 and are stored exactly as given, so negative numbers pass
        /// through unchecked.
        /// </summary>
        private int _retrySendAttempts;
        private int _retrySendTime;
        private string _dalteLorVersion;
        /// <summary>
        /// Starts at DateTime.MinValue, so a new instance compares earlier than any real timestamp
        /// until LastChanged is set.
        /// </summary>
        private DateTime _lastChanged = DateTime.MinValue;
        private List<ScanRegistry> _registryList = new List<ScanRegistry>();
        private List<ScanFile> _fileList = new List<ScanFile>();
        private List<ScanSerials> _serialsList = new List<ScanSerials>();
        private List<Trigger> _triggersList = new List<Trigger>();

        public ConfigSettings(){}
        
        public Guid AgentKey
        {
            get { return _agentKey; }
            set { _agentKey = value; }
        }

        public bool NeedsFullRescan
        {
            get { return _needsFullRescan; }
            set { _needsFullRescan = value; }
        }

        public bool NeedsPartialRescan
        {
            get { return _needsPartialRescan; }
            set { _needsPartialRescan = value; }
        }

        public bool ModeDebug
        {
            get { return _modeDebug; }
            set { _modeDebug = value; }
        }

        public bool ScanEnabled
        {
            get { return _scanEnabled; }
            set { _scanEnabled = value; }
        }
        
        public List<string> UrlList
        {
            // Returns the live list, not a copy, so callers that add to it change this instance's
            // state directly.
            get { return _urlList; }
            set { _urlList = value; }
        }

        public int RetrySendAttempts
        {
            get { return _retrySendAttempts; }
            set { _retrySendAttempts = value; }
        }

        public int RetrySendTime
        {
            get { return _retrySendTime; }
            set { _retrySendTime = value; }
        }

        public string DalteLorVersion
        {
            get { return _dalteLorVersion; }
            set { _dalteLorVersion = value; }
        }

        public DateTime LastChanged
        {
            get { return _lastChanged; }
            set { _lastChanged = value; }
        }


        public List<ScanRegistry> RegistryList
        {
            get { return _registryList; }
            set { _registryList = value; }
        }

        public List<ScanFile> FileList
        {
            get { return _fileList; }
            set { _fileList = value; }
        }

        public List<ScanSerials> SerialsList
        {
            get { return _serialsList; }
            set { _serialsList = value; }
        }

        public List<Trigger> TriggersList
        {
            get { return _triggersList; }
            set { _triggersList = value; }
        }
    }
}
