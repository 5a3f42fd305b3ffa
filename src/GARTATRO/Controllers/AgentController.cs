using System;
using System.Collections.Generic;
using System.Linq;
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
            using (DataTable rows = DB.ExecuteDataset("SELECT agentid, userid, active FROM htblagents"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Agent agent = ToAgent(row);
                    agents[agent.AgentID] = agent;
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
            DataTable agentRows = DB.ExecuteDataset("SELECT agentid, userid, active FROM htblagents WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid));
            if (agentRows.Rows.Count > 0)
            {
                agent = ToAgent(agentRows.Rows[0]);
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

        /// <summary>Takes the agent out of the cache and its teams; its rows are the caller's.</summary>
        public static void DeleteAgent(int agentid)
        {
            GetCachedAgents().Remove(agentid);
            foreach (Team team in TeamController.GetCachedTeams().Values)
            {
                team.Members.Remove(agentid);
                team.Teamleads.Remove(agentid);
            }
        }

        /// <summary>
        /// Replaces the agent's team rows: one per team, webroleid 2 for the teams it leads and 1
        /// for the others; the cache follows.
        /// </summary>
        public static void AlterAgentTeams(int agentid, List<int> teams, List<int> leaders)
        {
            DB.ExecuteNonQuery("DELETE FROM htblagentteam WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid));
            foreach (int teamid in teams.Distinct())
            {
                DB.ExecuteNonQuery("INSERT INTO htblagentteam (agentid, teamid, webroleid) VALUES (@agentid, @teamid, @webroleid)",
                    DB.NewDBParameter("@agentid", agentid), DB.NewDBParameter("@teamid", teamid), DB.NewDBParameter("@webroleid", leaders.Contains(teamid) ? 2 : 1));
            }
            UpdateAgent(agentid);
        }

        public static void EnableAgent(int agentid)
        {
            DB.ExecuteNonQuery("UPDATE htblagents SET active = 1 WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid));
            UpdateAgent(agentid);
        }

        /// <summary>Makes the agent inactive; with removeTeams its team rows go as well.</summary>
        public static void DisableAgent(int agentid, bool removeTeams)
        {
            DB.ExecuteNonQuery("UPDATE htblagents SET active = 0 WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid));
            if (removeTeams)
            {
                DB.ExecuteNonQuery("DELETE FROM htblagentteam WHERE agentid = @agentid", DB.NewDBParameter("@agentid", agentid));
            }
            UpdateAgent(agentid);
        }

        private static Agent ToAgent(DataRow row)
        {
            return new Agent(Utils.FixDbNull<int>(row["agentid"]), Convert.ToBoolean(Utils.FixDbNull<object>(row["active"]) ?? false), ClientController.GetCachedClient(Utils.FixDbNull<int>(row["userid"])));
        }
    }
}
