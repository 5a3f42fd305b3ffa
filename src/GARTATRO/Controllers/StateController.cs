/*
 * Keeps the htblticketstates rows in memory under CacheItem.TicketState and refreshes them one at
 * a time or all together. Readers get either the cached State objects themselves or copies made
 * with State.Clone through GetClonedCachedStates. Writers copy the dictionary, change the copy and
 * store it again through CacheController.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket states (CacheItem.TicketState), keyed by id.</summary>
    public static class StateController
    {
        public static Dictionary<int, State> GetCachedStates()
        {
            // An empty cache entry gives a new empty dictionary, which is not stored.
            return (Dictionary<int, State>)CacheController.GetFromCache(CacheItem.TicketState) ?? new Dictionary<int, State>();
        }

        /// <summary>Null when no cached state has this id.</summary>
        public static State GetCachedState(int stateId)
        {
            State state;
            return GetCachedStates().TryGetValue(stateId, out state) ? state : null;
        }

        /// <summary>Copies of the cached states, which the caller may change freely.</summary>
        public static Dictionary<int, State> GetClonedCachedStates()
        {
            // The dictionary is new and each value goes through State.Clone. Adding or removing
            // keys, or setting fields that Clone copies, therefore leaves the cache untouched.
            // With an empty cache the result is empty.
            return GetCachedStates().ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
        }

        /// <summary>
        /// Each state keeps its replacementid as ReplacementID. Without an id all rows come ordered
        /// by sortorder. With an id the result holds that row, or is empty when the row is gone.
        /// </summary>
        internal static Dictionary<int, State> LoadStates(int? stateId = null)
        {
            var states = new Dictionary<int, State>();
            using (DataTable rows = stateId == null
                ? DB.ExecuteDataset("SELECT ticketstateid, statename, [default], replacementid FROM htblticketstates ORDER BY sortorder")
                : DB.ExecuteDataset("SELECT ticketstateid, statename, [default], replacementid FROM htblticketstates WHERE ticketstateid = @p1", DB.NewDBParameter("@p1", stateId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["ticketstateid"]);
                    states[id] = new State
                    {
                        StateID = id,
                        Name = Utils.FixDbNull<string>(row["statename"]),
                        IsDefault = Utils.FixDbNull<bool>(row["default"]),
                        ReplacementID = Utils.FixDbNull<int>(row["replacementid"])
                    };
                }
            }
            return states;
        }

        /// <summary>Reads the state's row again into the cache; a state whose row is gone leaves the cache.</summary>
        public static void UpdateState(int stateId)
        {
            // Removing the id before reloading it is what drops a deleted state. Example: states 1
            // and 4 are cached and row 4 is deleted, so UpdateState(4) stores only 1.
            var states = new Dictionary<int, State>(GetCachedStates());
            states.Remove(stateId);
            foreach (var loaded in LoadStates(stateId))
            {
                states[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.TicketState, states);
        }

        /// <summary>Reloads every state, in sort order.</summary>
        public static void UpdateAllStates()
        {
            CacheController.SetCacheItem(CacheItem.TicketState, LoadStates());
        }

        public static void DeleteState(int stateId)
        {
            var states = new Dictionary<int, State>(GetCachedStates());
            states.Remove(stateId);
            CacheController.SetCacheItem(CacheItem.TicketState, states);
        }
    }
}
