/*
 * Keeps the htbltemplates rows in memory under CacheItem.Template, each with its name and the
 * categoryid of its template category. Updates and deletes replace the cached dictionary with a
 * changed copy through CacheController rather than editing it.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached ticket text templates (CacheItem.Template), keyed by templateid.</summary>
    public static class TemplateController
    {
        private static Dictionary<int, Template> GetCachedTemplates()
        {
            return (Dictionary<int, Template>)CacheController.GetFromCache(CacheItem.Template) ?? new Dictionary<int, Template>();
        }

        internal static Dictionary<int, Template> LoadTemplates(int? templateId = null)
        {
            var templates = new Dictionary<int, Template>();
            // Without an id every template is read, in no set order. With an id only that row is
            // read, or none when it has been deleted.
            using (DataTable rows = templateId == null
                ? DB.ExecuteDataset("SELECT templateid, name, categoryid FROM htbltemplates")
                : DB.ExecuteDataset("SELECT templateid, name, categoryid FROM htbltemplates WHERE templateid = @p1", DB.NewDBParameter("@p1", templateId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["templateid"]);
                    // CategoryID is copied as read; nothing here checks it against the cached
                    // template categories.
                    templates[id] = new Template { TemplateID = id, Name = Utils.FixDbNull<string>(row["name"]), CategoryID = Utils.FixDbNull<int>(row["categoryid"]) };
                }
            }
            return templates;
        }

        /// <summary>Reads the template's row again into the cache; a template whose row is gone leaves the cache.</summary>
        public static void UpdateTemplate(int templateId)
        {
            var templates = new Dictionary<int, Template>(GetCachedTemplates());
            // Example: templates 2 and 9 are cached and row 9 was renamed. 9 is removed and added
            // back with its new name from LoadTemplates(9).
            templates.Remove(templateId);
            foreach (var loaded in LoadTemplates(templateId))
            {
                templates[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.Template, templates);
        }

        public static void DeleteTemplate(int templateId)
        {
            var templates = new Dictionary<int, Template>(GetCachedTemplates());
            // Only the cache changes; this method does not touch the database row.
            templates.Remove(templateId);
            CacheController.SetCacheItem(CacheItem.Template, templates);
        }
    }
}
