using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>A ticket's history (htblhistory): what was done to it, by whom and when.</summary>
    public static class HistoryController
    {
        /// <summary>
        /// Adds a history row for the ticket, done now by the current user (agentid when an agent, else userid), or
        /// by the given agent (0: none). The parameters fill the columns they name and may name the agent.
        /// </summary>
        public static void InsertHistory(HistoryType type, int ticketId, Dictionary<HistoryItem, object> parameters, int? agentId = null)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (agentId != null)
            {
                values["agentid"] = agentId.Value != 0 ? (object)agentId.Value : DBNull.Value;
            }
            else if (User.Current().IsAgent())
            {
                values["agentid"] = User.Current().AgentID;
            }
            else
            {
                values["userid"] = User.Current().UserID;
            }
            foreach (var parameter in parameters)
            {
                values[parameter.Key.ToString().ToLowerInvariant()] = parameter.Value ?? DBNull.Value;
            }

            var columns = values.Keys.ToList();
            var dbParameters = new List<IDbDataParameter> { DB.NewDBParameter("@ticketid", ticketId), DB.NewDBParameter("@typeid", (int)type) };
            dbParameters.AddRange(columns.Select((c, i) => DB.NewDBParameter("@p" + i, values[c])));
            DB.ExecuteNonQuery("INSERT INTO htblhistory (ticketid, typeid, date, luceneadded, [" + string.Join("], [", columns) + "]) VALUES (@ticketid, @typeid, GETDATE(), 0, "
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", dbParameters.ToArray());
        }
    }
}
