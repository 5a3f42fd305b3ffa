/*
 * Keeps the htbllanguages rows in memory under CacheItem.Languages and turns language codes into
 * these entries. Each change writes the table and then reloads every language into the cache, so
 * IsDefault and Enabled in the cache stay matched with the database. Translations come from a
 * separate cached TranslationContainer, whose per-text arrays are indexed by language id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The web console's languages (CacheItem.Languages, keyed by their id) and their translations.</summary>
    public static class TranslationController
    {
        public static Dictionary<int, LanguageModel> GetCachedLanguages()
        {
            return (Dictionary<int, LanguageModel>)CacheController.GetFromCache(CacheItem.Languages) ?? new Dictionary<int, LanguageModel>();
        }

        internal static Dictionary<int, LanguageModel> LoadLanguages()
        {
            var languages = new Dictionary<int, LanguageModel>();
            using (DataTable rows = DB.ExecuteDataset("SELECT languageid, code, name, enabled, isdefault FROM htbllanguages ORDER BY languageid"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["languageid"]);
                    languages[id] = new LanguageModel
                    {
                        Id = id,
                        Code = Utils.FixDbNull<string>(row["code"]),
                        Name = Utils.FixDbNull<string>(row["name"]),
                        Enabled = Utils.FixDbNull<bool>(row["enabled"]),
                        IsDefault = Utils.FixDbNull<bool>(row["isdefault"])
                    };
                }
            }
            return languages;
        }

        private static LanguageModel GetLanguage(string languageCode)
        {
            // Codes match ignoring case, so "EN" and "en" find the same language. An unknown code
            // throws CustomException instead of returning null, and each public method below
            // relies on that before it touches the database.
            LanguageModel language = GetCachedLanguages().Values.FirstOrDefault(l => string.Equals(l.Code, languageCode, StringComparison.OrdinalIgnoreCase));
            if (language == null)
            {
                throw new CustomException("Unknown language.", "");
            }
            return language;
        }

        /// <summary>The language that new users get.</summary>
        public static LanguageModel GetDefaultLanguage()
        {
            // FirstOrDefault takes the first flagged entry the dictionary enumerates. With none
            // flagged, the method throws rather than returning null.
            LanguageModel language = GetCachedLanguages().Values.FirstOrDefault(l => l.IsDefault);
            if (language == null)
            {
                throw new CustomException("No default language is set.", "");
            }
            return language;
        }

        /// <summary>Only an enabled language can become the default.</summary>
        public static void UpdateDefaultLanguage(string languageCode)
        {
            LanguageModel language = GetLanguage(languageCode);
            if (!language.Enabled)
            {
                throw new CustomException("Only an enabled language can be the default language.", "");
            }
            // One statement sets the chosen language to 1 and every other row to 0, so afterwards
            // only that language is the default.
            DB.ExecuteNonQuery("UPDATE htbllanguages SET isdefault = CASE WHEN languageid = @p1 THEN 1 ELSE 0 END", DB.NewDBParameter("@p1", language.Id));
            CacheController.SetCacheItem(CacheItem.Languages, LoadLanguages());
        }

        /// <summary>Enables ("1" or "true") or disables a language; the default language stays enabled.</summary>
        public static void UpdateLanguage(string languageCode, string enabled)
        {
            LanguageModel language = GetLanguage(languageCode);
            // Only "1" or "true" (in any case) enables. Anything else, including null, "0" or
            // "yes", disables.
            bool enable = enabled == "1" || string.Equals(enabled, "true", StringComparison.OrdinalIgnoreCase);
            // Enabling the default language is allowed; only turning it off is refused.
            if (!enable && language.IsDefault)
            {
                throw new CustomException("The default language cannot be disabled.", "");
            }
            DB.ExecuteNonQuery("UPDATE htbllanguages SET enabled = @p1 WHERE languageid = @p2", DB.NewDBParameter("@p1", enable ? 1 : 0), DB.NewDBParameter("@p2", language.Id));
            CacheController.SetCacheItem(CacheItem.Languages, LoadLanguages());
        }

        /// <summary>Every known text (column text) with its translation into the language (column translation, empty when it has none).</summary>
        public static DataTable GetTranslationsByLanguage(string languageCode)
        {
            // The code is checked first, so an unknown language throws even when no translations
            // are cached.
            LanguageModel language = GetLanguage(languageCode);
            var container = (TranslationContainer)CacheController.GetFromCache(CacheItem.TranslationContainer);
            var table = new DataTable();
            table.Columns.Add("text", typeof(string));
            table.Columns.Add("translation", typeof(string));
            // With no container cached, the result is the empty two-column table.
            if (container != null)
            {
                foreach (Tr.Translation translation in container.Translations.Values.Cast<Tr.Translation>().OrderBy(t => t.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // Trans is indexed by language id. Example: language id 3 with a Trans of
                    // length 3 is past the end and gets an empty string, and so does a null entry
                    // at a valid index.
                    table.Rows.Add(translation.Key, language.Id < translation.Trans.Length ? translation.Trans[language.Id] ?? "" : "");
                }
            }
            return table;
        }
    }
}
