using System.Collections.Generic;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk ticket types (CacheItem.TicketType), keyed by id.</summary>
    public static class TicketTypeController
    {
        public static Dictionary<int, TicketType> GetCachedTicketTypes()
        {
            return (Dictionary<int, TicketType>)CacheController.GetFromCache(CacheItem.TicketType) ?? new Dictionary<int, TicketType>();
        }

        /// <summary>Null when no cached type has this id.</summary>
        public static TicketType GetCachedTicketType(int ticketTypeId)
        {
            TicketType ticketType;
            return GetCachedTicketTypes().TryGetValue(ticketTypeId, out ticketType) ? ticketType : null;
        }
    }
}
