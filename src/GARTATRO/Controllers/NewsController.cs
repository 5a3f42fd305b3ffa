/*
 * Keeps an in-memory copy of the htblnews rows under CacheItem.News and refreshes it one row at a
 * time or all at once. LoadNews is the only reader of the table. UpdateNews, UpdateAllNews and
 * DeleteNews each build a new dictionary and hand it to CacheController.SetCacheItem, so a
 * dictionary a caller already got from GetCachedNews is never changed under it.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached news items of the main page (CacheItem.News), keyed by newsid.</summary>
    public static class NewsController
    {
        /// <summary>The cached news items, in their sort order.</summary>
        public static Dictionary<int, News> GetCachedNews()
        {
            // An empty cache entry gives a new empty dictionary, so callers can enumerate the
            // result without a null check; that empty dictionary is not stored.
            return (Dictionary<int, News>)CacheController.GetFromCache(CacheItem.News) ?? new Dictionary<int, News>();
        }

        /// <summary>
        /// Without an id every row is read, ordered by sort. With an id at most one row comes back,
        /// and an empty result means the row no longer exists.
        /// </summary>
        internal static Dictionary<int, News> LoadNews(int? newsId = null)
        {
            var news = new Dictionary<int, News>();
            using (DataTable rows = newsId == null
                ? DB.ExecuteDataset("SELECT newsid, [type], description, [text], enabled, sort FROM htblnews ORDER BY sort")
                : DB.ExecuteDataset("SELECT newsid, [type], description, [text], enabled, sort FROM htblnews WHERE newsid = @p1", DB.NewDBParameter("@p1", newsId.Value)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["newsid"]);
                    news[id] = new News
                    {
                        NewsID = id,
                        Type = Utils.FixDbNull<int>(row["type"]),
                        Description = Utils.FixDbNull<string>(row["description"]),
                        Text = Utils.FixDbNull<string>(row["text"]),
                        Enabled = Utils.FixDbNull<bool>(row["enabled"]),
                        Sort = Utils.FixDbNull<int>(row["sort"])
                    };
                }
            }
            return news;
        }

        /// <summary>Reads the item's row again into the cache; an item whose row is gone leaves the cache.</summary>
        public static void UpdateNews(int newsId)
        {
            // Example: the cache holds 1, 2 and 3, and row 2 was deleted. The copy drops 2,
            // LoadNews(2) returns nothing, and 1 and 3 are stored. Removing before reloading is
            // what makes a vanished row leave the cache.
            var news = new Dictionary<int, News>(GetCachedNews());
            news.Remove(newsId);
            foreach (var loaded in LoadNews(newsId))
            {
                news[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.News, news);
        }

        public static void UpdateAllNews()
        {
            CacheController.SetCacheItem(CacheItem.News, LoadNews());
        }

        public static void DeleteNews(int newsId)
        {
            var news = new Dictionary<int, News>(GetCachedNews());
            news.Remove(newsId);
            CacheController.SetCacheItem(CacheItem.News, news);
        }
    }
}
