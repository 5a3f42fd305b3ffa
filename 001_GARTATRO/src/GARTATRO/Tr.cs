using System.Collections;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO
{
    /// <summary>The web console's translation of its texts.</summary>
    public static class Tr
    {
        /// <summary>Makes sure the translations container is in the cache (English texts need no entries).</summary>
        public static void Init()
        {
            if (CacheController.GetFromCache(CacheItem.TranslationContainer) == null)
            {
                CacheController.SetCacheItem(CacheItem.TranslationContainer, new TranslationContainer(new Hashtable(), false, false, false));
            }
        }
    }
}
