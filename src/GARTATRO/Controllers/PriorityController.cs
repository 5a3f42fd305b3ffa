/*
 * Keeps the htblpriorities rows in memory under CacheItem.Priority, keyed by the priority column
 * itself. LoadPriorities reads the table. The update and delete methods copy the cached
 * dictionary, change the copy and store it again, so a dictionary already handed out stays as it
 * was.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket priorities (CacheItem.Priority), keyed by their priority number.</summary>
    public static class PriorityController
    {
        private static Dictionary<int, Priority> GetCachedPriorities()
        {
            // Private, so outside code reaches priorities only one at a time through
            // GetCachedPriority. An empty cache entry gives an empty dictionary.
            return (Dictionary<int, Priority>)CacheController.GetFromCache(CacheItem.Priority) ?? new Dictionary<int, Priority>();
        }

        /// <summary>Null when no cached priority has this number.</summary>
        public static Priority GetCachedPriority(int priorityId)
        {
            Priority priority;
            return GetCachedPriorities().TryGetValue(priorityId, out priority) ? priority : null;
        }

        /// <summary>
        /// Without an id the whole table is read, ordered by sortorder. With an id only that row is
        /// read, or none when it has been deleted.
        /// </summary>
        internal static Dictionary<int, Priority> LoadPriorities(int? priorityId = null)
        {
            var priorities = new Dictionary<int, Priority>();
            using (DataTable rows = priorityId == null
                ? DB.ExecuteDataset("SELECT priority, name FROM htblpriorities ORDER BY sortorder")
                : DB.ExecuteDataset("SELECT priority, name FROM htblpriorities WHERE priority = @p1", DB.NewDBParameter("@p1", priorityId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["priority"]);
                    priorities[id] = new Priority { PriorityID = id, Name = Utils.FixDbNull<string>(row["name"]) };
                }
            }
            return priorities;
        }

        /// <summary>Reads the priority's row again into the cache; a priority whose row is gone leaves the cache.</summary>
        public static void UpdatePriority(int priorityId)
        {
            // Example: the cache holds 1, 2 and 3, and the row for 3 now has a new name. 3 is
            // removed from the copy and added back with the name LoadPriorities(3) reads.
            var priorities = new Dictionary<int, Priority>(GetCachedPriorities());
            priorities.Remove(priorityId);
            foreach (var loaded in LoadPriorities(priorityId))
            {
                priorities[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.Priority, priorities);
        }

        public static void UpdateAllPriorities()
        {
            CacheController.SetCacheItem(CacheItem.Priority, LoadPriorities());
        }

        public static void DeletePriority(int priorityId)
        {
            var priorities = new Dictionary<int, Priority>(GetCachedPriorities());
            priorities.Remove(priorityId);
            CacheController.SetCacheItem(CacheItem.Priority, priorities);
        }
    }
}
