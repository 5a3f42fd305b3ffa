/*
 * Reads and writes the agent's settings as key=value lines under one bracketed section of an INI
 * file. LoadConfig parses the file through OpenConfigFile and keeps the node for the configured
 * section. ReadKey and GetConfig read from that node and turn raw strings into typed EchoIniInfo
 * fields with fallbacks. Writes go the other way: Update stages pairs in memory and Save rewrites
 * the file from those pairs alone. LoadConfig must therefore run before any read, and staged
 * values reach disk only on Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Extentions;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.BL
{
    public class IniFileManagerCore : IIniFileManager
    {
        /// <summary>
        /// Section for storage of Desktop Echo settings
        /// </summary>
        public const string Section = "default";

        /// <summary>
        /// Gets the full path of config file
        /// </summary>
        private readonly string _iniPath;

        /// <summary>
        /// Names the section that LoadConfig selects and the header that Save and OpenConfigFile
        /// write; only the constructor sets it.
        /// </summary>
        private string _section;

        /// <summary>
        /// Null until LoadConfig runs, and also after it when no header in the file matches
        /// _section.
        /// </summary>
        private ININode _currentSection;
        /// <summary>
        /// Holds only what Update has staged, not the file's contents; it lives as long as the
        /// instance, so staged keys stay in every later Save.
        /// </summary>
        private DataItemList _dataItems = new DataItemList();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileManagerCore"/> class.
        /// </summary>
        /// <param name="iniPath">File name of .ini file.</param>
        /// <param name="section"></param>
        public IniFileManagerCore([NotNull] string iniPath = "DalteLor.ini", string section = "default")
        {
            _section = section;

            // Relative names resolve against the application base directory, not the working
            // directory; a rooted iniPath is used as given, because Path.Combine then drops the
            // base.
            _iniPath = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniPath)).FullName;
        }

        /// <summary>
        /// Reads a string from the current section of the config file by key.
        /// </summary>
        /// <param name="key">Key name.</param>
        public string ReadKey(string key)
        {
            // Reads the node picked by the last LoadConfig, so values staged with Update are not
            // seen here until Save and a new LoadConfig.
            return _currentSection.Get(key);
        }



        /// <summary>
        /// Write a string to the config file under specified section and key.
        /// </summary>
        /// <param name="key">Key name.</param>
        /// <param name="value">String to write.</param>
        public void Update(string key, string value)
        {

            var setting = new DataItem { Key = key, Value = value };
            AddOrReplace(_dataItems, setting);
        }

         public void AddOrReplace(DataItemList list, DataItem item)
         {
            // Keys match with case-sensitive ordinal equality, so port and Port become two
            // entries; a replaced item keeps its place and a new one goes last, which fixes the
            // order Save writes.
            int index = list.FindIndex(point => point.Key == item.Key);
            if (index != -1)
            {
                list[index] = item;
                return;
            }
            list.Add(item);
         }

        public void Save()
        {
            // CreateText truncates an existing file, so the result holds just this one section and
            // the staged items; other sections and comment lines are not carried over.
            using (StreamWriter outputFile = File.CreateText(_iniPath))
            {
                //you have to write section name first
                outputFile.WriteLine("[" + _section + "]");
                foreach (var item in _dataItems)
                {
                    // Values are written raw. The reader splits only at the first '=', so a
                    // value may hold '='.
                    outputFile.WriteLine(item.Key + "=" + item.Value);
                }
            }
        }

        /// <summary>
        /// Parses the config file and selects the configured section
        /// </summary>
        public void LoadConfig()
        {
            // When the file is missing, it is created holding only a header, so a first run yields
            // an empty section.
            var iniSections = OpenConfigFile(_iniPath);
            _currentSection = iniSections?
               .Where(x => x.Key==_section)
               .Select(x => x.Value).FirstOrDefault();
        }

        /// <summary>
        /// Reloads the file on every call, then maps each key to a field with a fallback: a missing
        /// enabled counts as yes, a missing port as 443 and a missing status as Undefined.
        /// </summary>
        public EchoIniInfo GetConfig()
        {
            LoadConfig();
            EchoIniInfo settings = new EchoIniInfo();
            settings.Enabled = (ReadKey("enabled")?? "yes")== "yes";
            try
            {
                string keyStr = ReadKey("agentkey") ?? string.Empty;
                // A missing or empty key parses as Guid.Empty; text that is not a Guid throws, and
                // the catch sets Guid.Empty too.
                settings.AgentKey = Guid.Parse(keyStr.Length > 0 ? keyStr : Guid.Empty.ToString());
            }
            catch { settings.AgentKey = Guid.Empty; }
            try
            {
                string keyStr = ReadKey("assetid") ?? string.Empty;
                settings.AssetId  = Guid.Parse(keyStr.Length > 0 ? keyStr : Guid.Empty.ToString());
            }
            catch { settings.AssetId = Guid.Empty; }
            settings.ComputerName = ReadKey("computername") ?? string.Empty;
            settings.Server = ReadKey("server") ?? string.Empty;
            settings.Port = ReadKey("port") ?? "443";
            // Url is built only when a server is present; for example, a server value with no port
            // key gives a Url ending in :443.
            if (!string.IsNullOrEmpty(settings.Server))
            { settings.Url = $"https://{settings.Server}:{settings.Port}"; }
            try
            {
                string keyStr = ReadKey("lastscanned");
                // Times are stored as DateTime ticks, and non-numeric text throws and leaves null.
                // A value read back has Unspecified kind, since only the ticks are kept.
                settings.LastScan = !string.IsNullOrEmpty(keyStr) ? new DateTime(Convert.ToInt64(keyStr)): (DateTime?)null;
            }
            catch { settings.LastScan = null; }
            try
            {
                string keyStr = ReadKey("lastsent");
                settings.LastSent = !string.IsNullOrEmpty(keyStr) ? new DateTime(Convert.ToInt64(keyStr)) : (DateTime?)null;

            }
            catch { settings.LastSent = null; }
            try
            {
                string keyStr = ReadKey("status") ?? "Undefined";
                // Enum.Parse accepts a case-sensitive member name or numeric text; anything it
                // rejects falls back to Undefined.
                settings.Status = (UpdateStatus)Enum.Parse(typeof(UpdateStatus), keyStr);
            }
            catch { settings.Status = UpdateStatus.Undefined; }
            settings.Version = ReadKey("version")?? string.Empty;
            settings.Sudo = ReadKey("sudo") ?? string.Empty;
            settings.SudoPass = ReadKey("sudopass") ?? string.Empty;
            // These flags are true only for exactly "yes" in lower case; enabled differs only in
            // that a missing key defaults to true.
            settings.ForceScan = (ReadKey("forcescan") ?? "no") == "yes";
            settings.DebugLogging = (ReadKey("debuglogging") ?? "no") == "yes";
            settings.UseRelayAccUrl = (ReadKey("UseRelayAccUrl") ?? "no") == "yes";
            settings.UseRelayPrd2Url = (ReadKey("UseRelayPrd2Url") ?? "no") == "yes";
            settings.OverrideRelayUrl = ReadKey("OverrideRelayUrl") ?? string.Empty;
            return settings;
        }

        public void SaveEchoSettings(EchoIniInfo settings)
        {
            // LoadConfig must run first so the copied keys below come from the current file.
            LoadConfig();
            // Server, port and the sudo keys are copied from the file as read, so settings.Server,
            // Port, Sudo and SudoPass are never persisted from the passed object.
            Update("server",_currentSection.Get("server"));
            Update("port", _currentSection.Get("port"));
            Update("sudo", _currentSection.Get("sudo"));
            Update("sudopass", _currentSection.Get("sudopass"));
            Update("agentkey", (settings.AgentKey!=Guid.Empty)? settings.AgentKey.ToString(): string.Empty);
            Update("enabled", (settings.Enabled)? "yes":"no" );
            Update("assetid", settings.AssetId.ToString());
            Update("computername", settings.ComputerName);
            // Ticks are written with the invariant culture; an unset time becomes an empty value,
            // which GetConfig reads back as null.
            Update("lastscanned", settings.LastScan.HasValue ? settings.LastScan.Value.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture): string.Empty);
            Update("lastsent", settings.LastSent.HasValue ? settings.LastSent.Value.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
            Update("status", settings.Status.ToString());
            Update("version", settings.Version);
            // These flags are always written as yes or no, so a later false replaces a flag set
            // earlier in this instance.
            Update("forcescan", settings.ForceScan ? "yes" : "no");
            Update("debuglogging", settings.DebugLogging ? "yes" : "no");
            Update("UseRelayAccUrl", settings.UseRelayAccUrl ? "yes" : "no");
            Update("UseRelayPrd2Url", settings.UseRelayPrd2Url ? "yes" : "no");
            if (!string.IsNullOrWhiteSpace(settings.OverrideRelayUrl)) 
            { 
                Update("OverrideRelayUrl", settings.OverrideRelayUrl); 
            }
            else
            {
                Update("OverrideRelayUrl", string.Empty);
            }

            Save();
        }

        /// <summary>
        /// Returns section name and node pairs in file order. Lines are trimmed, and blank lines
        /// and lines starting with ';' are skipped. A bracketed line opens a section, and other
        /// lines with an '=' become pairs. Spaces around '=' are kept, so "a = b" gives the key "a
        /// " and the value " b".
        /// </summary>
        private List<KeyValuePair<string, ININode>> OpenConfigFile(string file)
        {
            List<KeyValuePair<string, ININode>> sections = new List<KeyValuePair<string, ININode>>();

            FileInfo info = new FileInfo(file);

            if (!File.Exists(file))
            {
                using (StreamWriter outputFile = File.CreateText(file))
                {
                    outputFile.WriteLine("[" + _section + "]");
                }
            }

            using (Stream stream = info.OpenRead())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    ININode currentSection = null;
                    string line;

                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();

                        if (line.Length == 0)
                        { continue; }

                        char[] parts = line.ToCharArray();
                        if (parts[0] == ';')
                        { continue; }

                        if (parts[0] == '[' && parts[parts.Length - 1] == ']')
                        {
                            // Strips the brackets, so [default] gives default and [] gives an
                            // empty name.
                            string key = new string(parts, 1, parts.Length - 2);
                            currentSection = new ININode(key);
                            sections.Add(new KeyValuePair<string, ININode>(key, currentSection));
                        }
                        else
                        {
                            var params1 = line.Split(new[] { '=' }, 2);
                            if (params1.Length == 2)
                            {
                                currentSection.Add(params1[0], params1[1]);
                            }
                        }
                    }
                }
            }

            return sections;
        }
    }
}
