using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>A ticket's history (htblhistory).</summary>
    public static class HistoryController
    {
        /// <summary>
        /// Adds a history row of the given type to the ticket, with its items in their columns;
        /// userid is the user it is written for (the current user when left out).
        /// </summary>
        public static void InsertHistory(HistoryType type, int ticketid, Dictionary<HistoryItem, object> items, int userid = -1)
        {
            var parameters = new List<IDbDataParameter>
            {
                DB.NewDBParameter("@ticketid", ticketid),
                DB.NewDBParameter("@typeid", (int)type),
                DB.NewDBParameter("@userid", userid == -1 ? User.Current().UserID : userid),
                DB.NewDBParameter("@date", DateTime.Now)
            };
            string columns = "";
            string values = "";
            foreach (KeyValuePair<HistoryItem, object> item in items)
            {
                columns += ", [" + item.Key.ToString().ToLowerInvariant() + "]";
                values += ", @" + item.Key;
                parameters.Add(DB.NewDBParameter("@" + item.Key, item.Value ?? DBNull.Value));
            }
            DB.ExecuteNonQuery("INSERT INTO htblhistory (ticketid, typeid, userid, date" + columns + ") VALUES (@ticketid, @typeid, @userid, @date" + values + ")", parameters.ToArray());
        }
    }
}
