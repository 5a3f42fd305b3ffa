using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk shortcuts (CacheItem.HDShortcut), keyed by keyid.</summary>
    public static class HDShortcutController
    {
        private const string ShortcutSql = "SELECT keyid, code, [key], effect FROM htblshortcuts";

        private static Dictionary<int, HDShortcut> GetCachedShortcuts()
        {
            return (Dictionary<int, HDShortcut>)CacheController.GetFromCache(CacheItem.HDShortcut) ?? new Dictionary<int, HDShortcut>();
        }

        /// <summary>Copies of the cached shortcuts, which the caller may change.</summary>
        public static Dictionary<int, HDShortcut> GetClonedCachedShortcuts()
        {
            return GetCachedShortcuts().Values.ToDictionary(s => s.KeyID, s => new HDShortcut { KeyID = s.KeyID, Code = s.Code, Key = s.Key, Effect = s.Effect });
        }

        internal static Dictionary<int, HDShortcut> LoadShortcuts()
        {
            var shortcuts = new Dictionary<int, HDShortcut>();
            using (DataTable rows = DB.ExecuteDataset(ShortcutSql))
            {
                foreach (DataRow row in rows.Rows)
                {
                    HDShortcut shortcut = ToShortcut(row);
                    shortcuts[shortcut.KeyID] = shortcut;
                }
            }
            return shortcuts;
        }

        /// <summary>Reads the shortcut's row again into the cache; a shortcut whose row is gone leaves it.</summary>
        public static void UpdateHDShortcut(int keyid)
        {
            var shortcuts = new Dictionary<int, HDShortcut>(GetCachedShortcuts());
            shortcuts.Remove(keyid);
            using (DataTable rows = DB.ExecuteDataset(ShortcutSql + " WHERE keyid = @keyid", DB.NewDBParameter("@keyid", keyid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    shortcuts[keyid] = ToShortcut(row);
                }
            }
            CacheController.SetCacheItem(CacheItem.HDShortcut, shortcuts);
        }

        private static HDShortcut ToShortcut(DataRow row)
        {
            return new HDShortcut { KeyID = Utils.FixDbNull<int>(row["keyid"]), Code = Utils.FixDbNull<int>(row["code"]), Key = Utils.FixDbNull<string>(row["key"]), Effect = Utils.FixDbNull<string>(row["effect"]) };
        }
    }
}
