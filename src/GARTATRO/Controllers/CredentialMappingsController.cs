/*
 * Keeps an in-memory copy of the credential mappings, keyed "type_targetid", loaded from the
 * repository on first read and patched after each change. Every change writes to the database
 * first and then updates or drops the affected entries under one lock. RemoveScanserverMappings
 * instead drops the whole copy, so the next read loads everything again.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>
    /// The credentials mapped to the scanning targets, kept in memory by "type_targetid" and read again from the
    /// database for a target whose mapping changed.
    /// </summary>
    public static class CredentialMappingsController
    {
        private static readonly CredentialRepository Repository = new CredentialRepository();
        private static readonly object Lock = new object();
        /// <summary>
        /// Null means not loaded yet; the dictionary is built on first read and reset to null when
        /// a server's mappings are removed.
        /// </summary>
        private static Dictionary<string, CredentialMapping> _mappings;

        public static Dictionary<string, CredentialMapping> GetCachedCredentialMappings()
        {
            lock (Lock)
            {
                if (_mappings == null)
                {
                    _mappings = new Dictionary<string, CredentialMapping>();
                    foreach (DataRow row in Repository.GetMappings().Rows)
                        AddRow(_mappings, row);
                }
                // The caller gets a new dictionary, so adding or removing its keys leaves the
                // shared one alone. The CredentialMapping values are the same objects, though, so
                // changes such as DeleteCredential show in them.
                return new Dictionary<string, CredentialMapping>(_mappings);
            }
        }

        /// <summary>Reads the target's mapping again from the database.</summary>
        public static void UpdateMapping(CredentialMappingType type, string targetId)
        {
            lock (Lock)
            {
                // Without a loaded copy there is nothing to patch, and the next read loads the
                // change from the database anyway.
                if (_mappings == null) return;
                string key = Key(type, targetId);
                _mappings.Remove(key);
                // All mappings are read, and only rows whose rebuilt key equals this one are added
                // back, so a target whose rows were all removed simply disappears.
                foreach (DataRow row in Repository.GetMappings().Rows)
                    if (Key((CredentialMappingType)System.Convert.ToInt32(row["MappingType"]), row["TargetId"].ToString()) == key)
                        AddRow(_mappings, row);
            }
        }

        public static void AddCredentialToMapping(CredentialMappingType type, string targetId, int credId, int order)
        {
            Repository.AddMapping(type, targetId, credId, order);
            UpdateMapping(type, targetId);
        }

        /// <summary>Removes the credentials mapped to the target.</summary>
        public static void RemoveMapping(string targetId, CredentialMappingType type)
        {
            Repository.RemoveMapping(type, targetId);
            lock (Lock)
                _mappings?.Remove(Key(type, targetId));
        }

        /// <summary>Removes the credential from every target it is mapped to.</summary>
        public static void DeleteCredential(int credId)
        {
            Repository.RemoveMappingsOfCredential(credId);
            lock (Lock)
            {
                if (_mappings == null) return;
                foreach (var mapping in _mappings.Values)
                    foreach (var order in mapping.Credentials.Where(c => c.Value.CredID == credId).Select(c => c.Key).ToList())
                        mapping.Credentials.Remove(order);
                // Keys are collected with ToList before removing because a dictionary cannot
                // change while it is enumerated, and mappings left with no credentials are
                // dropped.
                foreach (var key in _mappings.Where(m => m.Value.Credentials.Count == 0).Select(m => m.Key).ToList())
                    _mappings.Remove(key);
            }
        }

        /// <summary>Removes the mappings of the targets of a scanning server that is deleted.</summary>
        public static void RemoveScanserverMappings(string servername)
        {
            Repository.RemoveScanserverMappings(servername);
            lock (Lock)
                _mappings = null;
        }

        private static string Key(CredentialMappingType type, string targetId)
        {
            // The enum's integer value is used, so type 2 and target "17" give "2_17".
            return (int)type + "_" + targetId;
        }

        private static void AddRow(Dictionary<string, CredentialMapping> mappings, DataRow row)
        {
            var type = (CredentialMappingType)System.Convert.ToInt32(row["MappingType"]);
            string targetId = row["TargetId"].ToString();
            CredentialMapping mapping;
            if (!mappings.TryGetValue(Key(type, targetId), out mapping))
                mappings[Key(type, targetId)] = mapping = new CredentialMapping { MappingType = type, TargetId = targetId };
            int order = System.Convert.ToInt32(row["OrderNr"]);
            while (mapping.Credentials.ContainsKey(order)) order++;
            mapping.Credentials[order] = new Credential { CredID = System.Convert.ToInt32(row["CredID"]), Name = row["Credname"].ToString(), Username = row["Username"].ToString() };
        }
    }
}
