/*
 * Keeps the htbltemplatecategories rows in memory under CacheItem.TemplateCategory, with one entry
 * per categoryid holding its name. LoadTemplateCategories reads the table. The update and delete
 * methods store a changed copy of the cached dictionary instead of editing the one readers may
 * hold.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached ticket template categories (CacheItem.TemplateCategory), keyed by categoryid.</summary>
    public static class TemplateCategoryController
    {
        private static Dictionary<int, TemplateCategory> GetCachedTemplateCategories()
        {
            // An empty cache entry gives a new empty dictionary, which is not stored.
            return (Dictionary<int, TemplateCategory>)CacheController.GetFromCache(CacheItem.TemplateCategory) ?? new Dictionary<int, TemplateCategory>();
        }

        internal static Dictionary<int, TemplateCategory> LoadTemplateCategories(int? categoryId = null)
        {
            var categories = new Dictionary<int, TemplateCategory>();
            // The full read has no ORDER BY, so categories come in whatever order the database
            // returns.
            using (DataTable rows = categoryId == null
                ? DB.ExecuteDataset("SELECT categoryid, name FROM htbltemplatecategories")
                : DB.ExecuteDataset("SELECT categoryid, name FROM htbltemplatecategories WHERE categoryid = @p1", DB.NewDBParameter("@p1", categoryId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["categoryid"]);
                    categories[id] = new TemplateCategory { CategoryID = id, Name = Utils.FixDbNull<string>(row["name"]) };
                }
            }
            return categories;
        }

        /// <summary>Reads the category's row again into the cache; a category whose row is gone leaves the cache.</summary>
        public static void UpdateTemplateCaegory(int categoryId)
        {
            // Example: categories 5 and 6 are cached and row 6 is deleted. 6 is removed from the
            // copy, LoadTemplateCategories(6) adds nothing back, and only 5 is stored.
            var categories = new Dictionary<int, TemplateCategory>(GetCachedTemplateCategories());
            categories.Remove(categoryId);
            foreach (var loaded in LoadTemplateCategories(categoryId))
            {
                categories[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.TemplateCategory, categories);
        }

        public static void DeleteTemplateCategory(int categoryId)
        {
            var categories = new Dictionary<int, TemplateCategory>(GetCachedTemplateCategories());
            // Only the cache changes; this method does not touch the database row.
            categories.Remove(categoryId);
            CacheController.SetCacheItem(CacheItem.TemplateCategory, categories);
        }
    }
}
