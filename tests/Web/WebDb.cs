using System;
using System.IO;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;

namespace Tests.Web
{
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
