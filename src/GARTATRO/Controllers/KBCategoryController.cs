/*
 * Keeps knowledge base categories in a cache entry as a map from category id to category, each
 * with its user access flag and a per-team access table. LoadKbCategories builds the map in two
 * passes over two tables. UpdateKBCategory replaces the whole cache entry with a new full load.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached knowledge base categories (CacheItem.KBCategory), keyed by categoryid.</summary>
    public static class KBCategoryController
    {
        /// <summary>Copies of the cached categories, which the caller may change freely.</summary>
        public static Dictionary<int, KBCategory> GetClonedCachedKbCategories()
        {
            // Each category is cloned, so caller changes never reach the cache. When nothing is
            // cached, the cast yields null and ToDictionary throws ArgumentNullException.
            return ((Dictionary<int, KBCategory>)CacheController.GetFromCache(CacheItem.KBCategory)).ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
        }

        /// <summary>Reads the categories again into the cache, the changed one with them.</summary>
        public static void UpdateKBCategory(int categoryid)
        {
            CacheController.SetCacheItem(CacheItem.KBCategory, LoadKbCategories());
        }

        internal static Dictionary<int, KBCategory> LoadKbCategories()
        {
            var categories = new Dictionary<int, KBCategory>();
            using (DataTable rows = DB.ExecuteDataset("SELECT categoryid, useraccess FROM htblknowledgebasecategories"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int categoryid = Utils.FixDbNull<int>(row["categoryid"]);
                    categories[categoryid] = new KBCategory { KBCatergoryID = categoryid, UserAccess = Utils.FixDbNull<bool>(row["useraccess"]) };
                }
            }
            // Team rows fill TeamAccess on the categories loaded above. A row whose category is
            // absent from the first table is skipped, and a repeated category and team pair keeps
            // the last access value read.
            using (DataTable rows = DB.ExecuteDataset("SELECT categoryid, teamid, access FROM htblknowledgebasecategoriesteams"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    KBCategory category;
                    if (categories.TryGetValue(Utils.FixDbNull<int>(row["categoryid"]), out category))
                    {
                        category.TeamAccess[Utils.FixDbNull<int>(row["teamid"])] = Utils.FixDbNull<bool>(row["access"]);
                    }
                }
            }
            return categories;
        }
    }
}
