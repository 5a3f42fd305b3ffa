/*
 * Keeps help desk keyboard shortcuts in a cache entry as a map from key id to shortcut, with its
 * code, key and effect. Callers outside the class only get cloned copies through
 * GetClonedCachedShortcuts. UpdateHDShortcut reloads one row into a copied map and stores that
 * copy as the new cache entry.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk keyboard shortcuts (CacheItem.HDShortcut), keyed by keyid.</summary>
    public static class HDShortcutController
    {
        private static Dictionary<int, HDShortcut> GetCachedShortcuts()
        {
            // A missing entry yields an empty map that is not stored, so both readers and
            // UpdateHDShortcut then start from nothing.
            return (Dictionary<int, HDShortcut>)CacheController.GetFromCache(CacheItem.HDShortcut) ?? new Dictionary<int, HDShortcut>();
        }

        internal static Dictionary<int, HDShortcut> LoadShortcuts(int? keyId = null)
        {
            var shortcuts = new Dictionary<int, HDShortcut>();
            using (DataTable rows = keyId == null
                ? DB.ExecuteDataset("SELECT keyid, code, [key], effect FROM htblshortcuts")
                : DB.ExecuteDataset("SELECT keyid, code, [key], effect FROM htblshortcuts WHERE keyid = @p1", DB.NewDBParameter("@p1", keyId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["keyid"]);
                    shortcuts[id] = new HDShortcut { KeyID = id, Code = Utils.FixDbNull<int>(row["code"]), Key = Utils.FixDbNull<string>(row["key"]), Effect = Utils.FixDbNull<string>(row["effect"]) };
                }
            }
            return shortcuts;
        }

        /// <summary>Copies of the cached shortcuts, which the caller may change.</summary>
        public static Dictionary<int, HDShortcut> GetClonedCachedShortcuts()
        {
            var cloned = new Dictionary<int, HDShortcut>();
            foreach (var shortcut in GetCachedShortcuts().Values)
            {
                // Each shortcut is cloned so changes made by the caller never reach the cached
                // objects; an empty or missing cache gives an empty result.
                cloned.Add(shortcut.KeyID, shortcut.Clone());
            }
            return cloned;
        }

        /// <summary>Reads the shortcut's row again into the cache.</summary>
        public static void UpdateHDShortcut(int keyId)
        {
            var shortcuts = new Dictionary<int, HDShortcut>(GetCachedShortcuts());
            // Removed before the reload, so a shortcut whose row is gone is dropped from the
            // stored map.
            shortcuts.Remove(keyId);
            foreach (var loaded in LoadShortcuts(keyId))
            {
                shortcuts[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.HDShortcut, shortcuts);
        }
    }
}
