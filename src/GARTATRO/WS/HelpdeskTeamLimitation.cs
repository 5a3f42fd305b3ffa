using System.Collections.Generic;
using System.Data;

namespace GARTATRO.WS
{
    public partial class HelpdeskActions
    {
        /// <summary>
        /// The limit on the tickets an agent without AccessAllTickets sees: only those of the agent's
        /// teams (htblagentteam), as a condition to add to a WHERE that joins htblticketteam. Slot 0 is
        /// the condition (" AND ..."), slot 1 the parameters it names: one per team, @team1, @team2 …
        /// counted on from teamLimit, which holds the last number used afterwards. The given
        /// parameters, when any, are kept at the head of the list.
        /// </summary>
        public static object[] GetTeamLimitation(ref int teamLimit, List<IDbDataParameter> parameters = null)
        {
            var result = parameters ?? new List<IDbDataParameter>();
            var names = new List<string>();

            using (DataTable teams = DB.ExecuteDataset("SELECT DISTINCT teamid FROM htblagentteam WHERE agentid = @agentid", DB.NewDBParameter("@agentid", User.Current().AgentID)))
            {
                foreach (DataRow team in teams.Rows)
                {
                    string name = "@team" + (++teamLimit);
                    names.Add(name);
                    result.Add(DB.NewDBParameter(name, team["teamid"]));
                }
            }

            string condition = names.Count == 0 ? " AND 1 = 0" : " AND htblticketteam.teamid IN (" + string.Join(", ", names) + ")";
            return new object[] { condition, result };
        }
    }
}
