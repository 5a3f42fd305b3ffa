using System.Collections.Generic;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket states (CacheItem.TicketState), keyed by id.</summary>
    public static class StateController
    {
        public static Dictionary<int, State> GetCachedStates()
        {
            return (Dictionary<int, State>)CacheController.GetFromCache(CacheItem.TicketState) ?? new Dictionary<int, State>();
        }

        /// <summary>Null when no cached state has this id.</summary>
        public static State GetCachedState(int stateId)
        {
            State state;
            return GetCachedStates().TryGetValue(stateId, out state) ? state : null;
        }
    }
}
