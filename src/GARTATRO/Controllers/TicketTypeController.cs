/*
 * Keeps the htbltickettypes rows in memory under CacheItem.TicketType and refreshes them by id or
 * all together. TeamController reads from this cache when it links types to teams, so types must
 * be loaded here before teams are. Writers store a changed copy of the dictionary through
 * CacheController.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket types (CacheItem.TicketType), keyed by id.</summary>
    public static class TicketTypeController
    {
        public static Dictionary<int, TicketType> GetCachedTicketTypes()
        {
            // An empty cache entry gives a new empty dictionary, which is not stored.
            return (Dictionary<int, TicketType>)CacheController.GetFromCache(CacheItem.TicketType) ?? new Dictionary<int, TicketType>();
        }

        /// <summary>Null when no cached type has this id.</summary>
        public static TicketType GetCachedTicketType(int ticketTypeId)
        {
            TicketType ticketType;
            // TeamController.AddTicketType calls this, and leaves a type out of a team when it
            // gets null back.
            return GetCachedTicketTypes().TryGetValue(ticketTypeId, out ticketType) ? ticketType : null;
        }

        internal static Dictionary<int, TicketType> LoadTicketTypes(int? ticketTypeId = null)
        {
            var types = new Dictionary<int, TicketType>();
            // There is no ORDER BY, so the full read follows the database's order. With an id the
            // result holds that row or nothing.
            using (DataTable rows = ticketTypeId == null
                ? DB.ExecuteDataset("SELECT tickettypeid, typename, replacementid FROM htbltickettypes")
                : DB.ExecuteDataset("SELECT tickettypeid, typename, replacementid FROM htbltickettypes WHERE tickettypeid = @p1", DB.NewDBParameter("@p1", ticketTypeId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["tickettypeid"]);
                    types[id] = new TicketType { TicketTypeID = id, Name = Utils.FixDbNull<string>(row["typename"]), ReplacementID = Utils.FixDbNull<int>(row["replacementid"]) };
                }
            }
            return types;
        }

        /// <summary>Reads the type's row again into the cache; a type whose row is gone leaves the cache.</summary>
        public static void UpdateTicketType(int ticketTypeId)
        {
            // Example: types 1 and 2 are cached and row 2 is deleted. 2 is dropped from the copy,
            // LoadTicketTypes(2) is empty, and only 1 is stored.
            var types = new Dictionary<int, TicketType>(GetCachedTicketTypes());
            types.Remove(ticketTypeId);
            foreach (var loaded in LoadTicketTypes(ticketTypeId))
            {
                types[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.TicketType, types);
        }

        public static void UpdateAllTicketTypes()
        {
            CacheController.SetCacheItem(CacheItem.TicketType, LoadTicketTypes());
        }

        public static void DeleteTicketType(int ticketTypeId)
        {
            var types = new Dictionary<int, TicketType>(GetCachedTicketTypes());
            types.Remove(ticketTypeId);
            CacheController.SetCacheItem(CacheItem.TicketType, types);
        }
    }
}
