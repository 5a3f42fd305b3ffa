/*
 * Keeps help desk ticket sources in a cache entry as a map from source id to source name. Reads go
 * through GetCachedSource by id. UpdateHDSource and DeleteHDSource copy the cached map, change the
 * copy and store it, so a map a caller already holds is never changed underneath it.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket sources (CacheItem.HDSource), keyed by sourceid.</summary>
    public static class HDSourceController
    {
        private static Dictionary<int, HDSource> GetCachedSources()
        {
            // A missing entry yields an empty map that is not stored, so GetCachedSource then
            // returns null for every id.
            return (Dictionary<int, HDSource>)CacheController.GetFromCache(CacheItem.HDSource) ?? new Dictionary<int, HDSource>();
        }

        /// <summary>Null when no cached source has this id.</summary>
        public static HDSource GetCachedSource(int sourceId)
        {
            HDSource source;
            return GetCachedSources().TryGetValue(sourceId, out source) ? source : null;
        }

        internal static Dictionary<int, HDSource> LoadSources(int? sourceId = null)
        {
            var sources = new Dictionary<int, HDSource>();
            // A null sourceId reads every source; otherwise only that row is read, so the result
            // has zero or one entry.
            using (DataTable rows = sourceId == null
                ? DB.ExecuteDataset("SELECT sourceid, name FROM htblsource")
                : DB.ExecuteDataset("SELECT sourceid, name FROM htblsource WHERE sourceid = @p1", DB.NewDBParameter("@p1", sourceId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["sourceid"]);
                    sources[id] = new HDSource { SourceID = id, Name = Utils.FixDbNull<string>(row["name"]) };
                }
            }
            return sources;
        }

        /// <summary>Reads the source's row again into the cache; a source whose row is gone leaves the cache.</summary>
        public static void UpdateHDSource(int sourceId)
        {
            var sources = new Dictionary<int, HDSource>(GetCachedSources());
            // Removing before merging the fresh load means a source whose row is gone stays out of
            // the stored map.
            sources.Remove(sourceId);
            foreach (var loaded in LoadSources(sourceId))
            {
                sources[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.HDSource, sources);
        }

        public static void DeleteHDSource(int sourceId)
        {
            var sources = new Dictionary<int, HDSource>(GetCachedSources());
            sources.Remove(sourceId);
            CacheController.SetCacheItem(CacheItem.HDSource, sources);
        }
    }
}
