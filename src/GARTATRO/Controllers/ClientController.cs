using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk users (CacheItem.Client), keyed by userid.</summary>
    public static class ClientController
    {
        private const string ClientSql = "SELECT userid, name FROM htblusers";

        public static Dictionary<int, Client> GetCachedClients()
        {
            return (Dictionary<int, Client>)CacheController.GetFromCache(CacheItem.Client) ?? new Dictionary<int, Client>();
        }

        /// <summary>Null when no cached user has this id.</summary>
        public static Client GetCachedClient(int userid)
        {
            Client client;
            return GetCachedClients().TryGetValue(userid, out client) ? client : null;
        }

        /// <summary>Takes the user out of the cache; its row is the caller's.</summary>
        public static void DeleteClient(int userid)
        {
            GetCachedClients().Remove(userid);
        }

        internal static Dictionary<int, Client> LoadClients()
        {
            var clients = new Dictionary<int, Client>();
            using (DataTable rows = DB.ExecuteDataset(ClientSql))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Client client = ToClient(row);
                    clients[client.UserID] = client;
                }
            }
            return clients;
        }

        /// <summary>Reads the user's row again into the cache; a user without a row leaves it.</summary>
        public static void UpdateClient(int userid)
        {
            var clients = (Dictionary<int, Client>)CacheController.GetFromCache(CacheItem.Client);
            using (DataTable rows = DB.ExecuteDataset(ClientSql + " WHERE userid = @userid", DB.NewDBParameter("@userid", userid)))
            {
                if (rows.Rows.Count == 0)
                {
                    clients.Remove(userid);
                    return;
                }
                clients[userid] = ToClient(rows.Rows[0]);
            }
        }

        private static Client ToClient(DataRow row)
        {
            return new Client { UserID = Utils.FixDbNull<int>(row["userid"]), Name = Utils.FixDbNull<string>(row["name"]) };
        }
    }
}
