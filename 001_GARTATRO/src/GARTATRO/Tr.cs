using System.Collections;
using System.Web;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO
{
    /// <summary>The web console's translation of its texts.</summary>
    public static class Tr
    {
        /// <summary>Where a translated text goes: into HTML or into a JavaScript string.</summary>
        public enum TranslationEncoding
        {
            Html,
            Javascript
        }

        /// <summary>The text for the current user (English texts are their own translation), encoded for where it goes.</summary>
        public static string Do(string text, TranslationEncoding encoding)
        {
            return encoding == TranslationEncoding.Html ? HttpUtility.HtmlEncode(text) : HttpUtility.JavaScriptStringEncode(text);
        }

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
