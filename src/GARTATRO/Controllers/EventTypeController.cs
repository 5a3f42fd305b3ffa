/*
 * Keeps schedule types in a cache entry as a map from type id to type, which LoadEventTypes builds
 * from the types table. UpdateEventType and DeleteEventType never edit the cached map. Instead
 * they copy it, change the copy and store the copy as the new entry, so anyone still holding the
 * old map sees it unchanged.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached schedule types (CacheItem.EventType), keyed by typeid.</summary>
    public static class EventTypeController
    {
        /// <summary>
        /// Base query shared by the full load and by UpdateEventType, which appends its WHERE
        /// clause.
        /// </summary>
        private const string TypeSql = "SELECT typeid, name FROM htblscheduletypes";

        public static Dictionary<int, EventType> GetCachedEventTypes()
        {
            // A missing entry yields an empty map that is not stored.
            return (Dictionary<int, EventType>)CacheController.GetFromCache(CacheItem.EventType) ?? new Dictionary<int, EventType>();
        }

        /// <summary>Null when no cached type has this id.</summary>
        public static EventType GetCachedEventType(int typeid)
        {
            EventType type;
            return GetCachedEventTypes().TryGetValue(typeid, out type) ? type : null;
        }

        internal static Dictionary<int, EventType> LoadEventTypes()
        {
            var types = new Dictionary<int, EventType>();
            using (DataTable rows = DB.ExecuteDataset(TypeSql))
            {
                foreach (DataRow row in rows.Rows)
                {
                    EventType type = ToEventType(row);
                    types[type.TypeID] = type;
                }
            }
            return types;
        }

        /// <summary>Reads the type's row again into the cache; a type whose row is gone leaves it.</summary>
        public static void UpdateEventType(int typeid)
        {
            var types = new Dictionary<int, EventType>(GetCachedEventTypes());
            // Removing first means a type whose row no longer exists stays out of the stored map.
            types.Remove(typeid);
            using (DataTable rows = DB.ExecuteDataset(TypeSql + " WHERE typeid = @typeid", DB.NewDBParameter("@typeid", typeid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    // Every returned row is written under the requested typeid key, so at most
                    // that one entry is added.
                    types[typeid] = ToEventType(row);
                }
            }
            CacheController.SetCacheItem(CacheItem.EventType, types);
        }

        public static void DeleteEventType(int typeid)
        {
            var types = new Dictionary<int, EventType>(GetCachedEventTypes());
            types.Remove(typeid);
            CacheController.SetCacheItem(CacheItem.EventType, types);
        }

        private static EventType ToEventType(DataRow row)
        {
            return new EventType { TypeID = Utils.FixDbNull<int>(row["typeid"]), Name = Utils.FixDbNull<string>(row["name"]) };
        }
    }
}
