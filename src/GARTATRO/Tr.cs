using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

        /// <summary>One text (Key, its English form) with its translations, indexed by language id.</summary>
        public class Translation
        {
            public string Key { get; set; }
            public string[] Trans { get; } = new string[TranslationController.GetCachedLanguages().Keys.DefaultIfEmpty((int)Language.Eng).Max() + 1];
        }

        /// <summary>
        /// The text in the current user's language (the default language before sign-in), or the text
        /// itself where it has no translation, encoded for where it goes. Translations hold their angle
        /// brackets as entities (lang files), which are put back before encoding.
        /// </summary>
        public static string Do(string text, TranslationEncoding encoding)
        {
            string translated = text;
            var container = (TranslationContainer)CacheController.GetFromCache(CacheItem.TranslationContainer);
            Translation translation = text == null || container == null ? null : container.Translations[text] as Translation;
            if (translation != null)
            {
                int language = CurrentLanguage();
                if (language < translation.Trans.Length && !string.IsNullOrEmpty(translation.Trans[language]))
                {
                    translated = translation.Trans[language].Replace("&lt;", "<").Replace("&gt;", ">");
                }
            }
            return encoding == TranslationEncoding.Html ? HttpUtility.HtmlEncode(translated) : HttpUtility.JavaScriptStringEncode(translated);
        }

        private static int CurrentLanguage()
        {
            var users = (ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers);
            var session = HttpContext.Current?.Session;
            WebUser user;
            if (users != null && session != null && users.TryGetValue(session.SessionID, out user))
            {
                return (int)user.Lang;
            }
            LanguageModel language = TranslationController.GetCachedLanguages().Values.FirstOrDefault(l => l.IsDefault);
            return language != null ? language.Id : (int)Language.Eng;
        }

        /// <summary>
        /// Makes sure the translations container is in the cache and reads each language's file
        /// (lang/lang_&lt;code&gt;.cfg, a tab between text and translation on each line) into it.
        /// </summary>
        public static void Init()
        {
            if (CacheController.GetFromCache(CacheItem.TranslationContainer) == null)
            {
                CacheController.SetCacheItem(CacheItem.TranslationContainer, new TranslationContainer(new Hashtable(), false, false, false));
            }
            var container = (TranslationContainer)CacheController.GetFromCache(CacheItem.TranslationContainer);
            if (HttpRuntime.AppDomainAppPath == null)
            {
                return;
            }
            foreach (LanguageModel language in TranslationController.GetCachedLanguages().Values)
            {
                string file = Path.Combine(HttpRuntime.AppDomainAppPath, "lang", "lang_" + language.Code + ".cfg");
                if (!File.Exists(file))
                {
                    continue;
                }
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    int tab = line.IndexOf('\t');
                    if (tab < 1)
                    {
                        continue;
                    }
                    string key = line.Substring(0, tab);
                    if (!container.Translations.ContainsKey(key))
                    {
                        container.Translations[key] = new Translation { Key = key };
                    }
                    ((Translation)container.Translations[key]).Trans[language.Id] = line.Substring(tab + 1);
                }
            }
        }
    }
}
