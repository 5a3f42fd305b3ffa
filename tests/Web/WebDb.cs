using System;
using System.IO;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using Xunit;

namespace Tests.Web
{
    /// <summary>The tests over GARTATRO.DB's one connection, run alone: the relay check's 2-second connect completes on a pool thread, which Mono's pool is slow to add while other tests hold its threads.</summary>
    [CollectionDefinition("Web DB", DisableParallelization = true)]
    public class WebDbCollection { }

    /// <summary>Points GARTATRO.DB at a fresh SQLite file through the Compact stand-in and runs the given SQL on it.</summary>
    static class WebDb
    {
        public static void Fresh(params string[] statements)
        {
            string file = Path.Combine(Path.GetTempPath(), "webdb-" + Guid.NewGuid().ToString("N") + ".sdf");
            CacheController.SetCacheItem(CacheItem.IsSqlServer, false);
            CacheController.SetCacheItem(CacheItem.ConnectionString, "Data Source=" + file);
            foreach (string sql in statements)
                DB.ExecuteNonQuery(sql);
        }
    }
}
