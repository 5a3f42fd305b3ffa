/*
 * Keeps scheduled events in a cache entry as a map from schedule id to event, filled from the
 * schedule table by LoadEvents, and applies a change of event type to the cached events in place.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached scheduled events (CacheItem.Event), keyed by scheduleid.</summary>
    public static class EventController
    {
        public static Dictionary<int, Event> GetCachedEvents()
        {
            // A missing entry yields a new empty map that is not stored, so changes made to it are
            // lost.
            return (Dictionary<int, Event>)CacheController.GetFromCache(CacheItem.Event) ?? new Dictionary<int, Event>();
        }

        internal static Dictionary<int, Event> LoadEvents()
        {
            var events = new Dictionary<int, Event>();
            using (DataTable rows = DB.ExecuteDataset("SELECT scheduleid, typeid, title FROM htblschedule"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["scheduleid"]);
                    // The indexer lets a later row with the same scheduleid replace an earlier one
                    // instead of throwing.
                    events[id] = new Event { EventID = id, TypeID = Utils.FixDbNull<int>(row["typeid"]), Title = Utils.FixDbNull<string>(row["title"]) };
                }
            }
            return events;
        }

        /// <summary>The cached events of one type move to another, as their rows did.</summary>
        public static void AlterEventType(int oldTypeid, int newTypeid)
        {
            // Changes the cached Event objects themselves rather than storing a new map; with
            // nothing cached, the loop sees an empty map and does nothing.
            foreach (Event e in GetCachedEvents().Values)
            {
                if (e.TypeID == oldTypeid)
                {
                    e.TypeID = newTypeid;
                }
            }
        }
    }
}
