using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached knowledge base articles (CacheItem.KBArticle), keyed by kbid.</summary>
    public static class KBArticleController
    {
        private static Dictionary<int, KBArticle> GetCachedArticles()
        {
            return (Dictionary<int, KBArticle>)CacheController.GetFromCache(CacheItem.KBArticle) ?? new Dictionary<int, KBArticle>();
        }

        /// <summary>Null when no cached article has this id.</summary>
        public static KBArticle GetCachedArticle(int kbid)
        {
            KBArticle article;
            return GetCachedArticles().TryGetValue(kbid, out article) ? article : null;
        }

        /// <summary>Reads the article's row again into the cache; an article whose row is gone leaves the cache.</summary>
        public static void UpdateKBArticle(int kbid)
        {
            var articles = new Dictionary<int, KBArticle>(GetCachedArticles());
            articles.Remove(kbid);
            using (DataTable rows = DB.ExecuteDataset("SELECT kbid, altered FROM htblknowledgebase WHERE kbid = @p1", DB.NewDBParameter("@p1", kbid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    articles[kbid] = new KBArticle { KbID = kbid, Altered = Utils.FixDbNull<System.DateTime>(row["altered"]) };
                }
            }
            CacheController.SetCacheItem(CacheItem.KBArticle, articles);
        }
    }
}
