using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk agents (CacheItem.Agent), keyed by agentid.</summary>
    public static class AgentController
    {
        public static Dictionary<int, Agent> GetCachedAgents()
        {
            return (Dictionary<int, Agent>)CacheController.GetFromCache(CacheItem.Agent);
        }

        public static Agent GetCachedAgent(int agentid)
        {
            return GetCachedAgents()[agentid];
        }

        /// <summary>Every agent row.</summary>
        internal static Dictionary<int, Agent> LoadAgents()
        {
            var agents = new Dictionary<int, Agent>();
            using (DataTable rows = DB.ExecuteDataset("SELECT agentid FROM htblagents"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int agentid = Utils.FixDbNull<int>(row["agentid"]);
                    agents[agentid] = new Agent { AgentID = agentid };
                }
            }
            return agents;
        }

        /// <summary>
        /// Reads the agent and its team rows again into the cache; an agent without a row leaves
        /// the cache and its teams, and null is returned.
        /// </summary>
        public static Agent UpdateAgent(int agentid)
        {
            Agent agent = null;
            if (DB.ExecuteDataset("SELECT agentid FROM htblagents WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid)).Rows.Count > 0)
            {
                agent = new Agent { AgentID = agentid };
                GetCachedAgents()[agentid] = agent;
            }
            else
            {
                GetCachedAgents().Remove(agentid);
            }

            Dictionary<int, Team> teams = TeamController.GetCachedTeams();
            foreach (Team team in teams.Values)
            {
                team.Members.Remove(agentid);
                team.Teamleads.Remove(agentid);
            }
            if (agent != null)
            {
                using (DataTable rows = DB.ExecuteDataset("SELECT teamid, webroleid FROM htblagentteam WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid)))
                {
                    foreach (DataRow row in rows.Rows)
                    {
                        TeamController.AddMember(teams, Utils.FixDbNull<int>(row["teamid"]), agent, Utils.FixDbNull<int>(row["webroleid"]));
                    }
                }
            }
            return agent;
        }
    }
}
