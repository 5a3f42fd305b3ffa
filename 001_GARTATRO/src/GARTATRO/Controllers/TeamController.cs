using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk teams (CacheItem.Team), keyed by teamid, with their cached agents.</summary>
    public static class TeamController
    {
        private const int TeamleadRole = 2;

        public static Dictionary<int, Team> GetCachedTeams()
        {
            return (Dictionary<int, Team>)CacheController.GetFromCache(CacheItem.Team);
        }

        /// <summary>Every team, with the cached agents of its htblagentteam rows as members and leads.</summary>
        internal static Dictionary<int, Team> LoadTeams()
        {
            var teams = new Dictionary<int, Team>();
            using (DataTable rows = DB.ExecuteDataset("SELECT teamid FROM htblteams"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int teamid = Utils.FixDbNull<int>(row["teamid"]);
                    teams[teamid] = new Team { TeamID = teamid };
                }
            }

            Dictionary<int, Agent> agents = AgentController.GetCachedAgents();
            using (DataTable rows = DB.ExecuteDataset("SELECT agentid, teamid, webroleid FROM htblagentteam"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Agent agent;
                    if (agents.TryGetValue(Utils.FixDbNull<int>(row["agentid"]), out agent))
                    {
                        AddMember(teams, Utils.FixDbNull<int>(row["teamid"]), agent, Utils.FixDbNull<int>(row["webroleid"]));
                    }
                }
            }
            return teams;
        }

        /// <summary>An agent may have several rows for one team; any row with webroleid 2 makes it a lead.</summary>
        internal static void AddMember(Dictionary<int, Team> teams, int teamid, Agent agent, int webroleid)
        {
            Team team;
            if (!teams.TryGetValue(teamid, out team))
            {
                return;
            }
            team.Members[agent.AgentID] = agent;
            if (webroleid == TeamleadRole)
            {
                team.Teamleads[agent.AgentID] = agent;
            }
        }
    }
}
