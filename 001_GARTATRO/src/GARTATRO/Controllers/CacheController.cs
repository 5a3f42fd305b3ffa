using System;
using System.Web;
using System.Web.Caching;
using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>
    /// The application-wide cache (HttpRuntime.Cache), keyed by each CacheItem's description.
    /// Entries are NotRemovable, as Global.SetDatabaseInfo stores its own.
    /// </summary>
    public static class CacheController
    {
        public static object GetFromCache(CacheItem item)
        {
            return HttpRuntime.Cache[item.GetDescription()];
        }

        /// <summary>
        /// A null value removes the entry. The old entry is removed before the new one goes in:
        /// Mono's cache throws when a NotRemovable entry is inserted over another.
        /// </summary>
        public static void SetCacheItem(CacheItem item, object value)
        {
            HttpRuntime.Cache.Remove(item.GetDescription());
            if (value == null)
                return;
            HttpRuntime.Cache.Insert(item.GetDescription(), value, null, Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
        }
    }
}
