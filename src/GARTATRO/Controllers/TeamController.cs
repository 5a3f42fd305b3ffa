/*
 * Keeps the help desk teams in memory under CacheItem.Team. Each team is filled with members and
 * leads from htblagentteam and with ticket types from htbltickettypeteams. Agents and ticket types
 * are taken from the AgentController and TicketTypeController caches, so those caches must be
 * filled before teams load, or the links are left out. UpdateTeam and DeleteTeam change the cached
 * dictionary in place, so every holder of it sees the change at once.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk teams (CacheItem.Team), keyed by teamid, with their cached agents.</summary>
    public static class TeamController
    {
        /// <summary>
        /// The webroleid value in htblagentteam that marks a team lead; any other value makes a
        /// plain member.
        /// </summary>
        private const int TeamleadRole = 2;

        public static Dictionary<int, Team> GetCachedTeams()
        {
            // Returns the cached dictionary itself, with no copy and no empty fallback.
            return (Dictionary<int, Team>)CacheController.GetFromCache(CacheItem.Team);
        }

        /// <summary>Null when no cached team has this id.</summary>
        public static Team GetCachedTeam(int teamid)
        {
            Team team;
            return GetCachedTeams().TryGetValue(teamid, out team) ? team : null;
        }

        /// <summary>Every team, with the cached agents of its htblagentteam rows as members and leads.</summary>
        internal static Dictionary<int, Team> LoadTeams()
        {
            // Teams are read first so that the membership and ticket type passes can find them.
            // AddMember and AddTicketType drop rows whose teamid is not in htblteams.
            var teams = new Dictionary<int, Team>();
            using (DataTable rows = DB.ExecuteDataset("SELECT teamid, teamname, color FROM htblteams"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Team team = ToTeam(row);
                    teams[team.TeamID] = team;
                }
            }

            Dictionary<int, Agent> agents = AgentController.GetCachedAgents();
            using (DataTable rows = DB.ExecuteDataset("SELECT agentid, teamid, webroleid FROM htblagentteam"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Agent agent;
                    // An agent id missing from the agent cache is skipped, so a team lists only
                    // cached agents.
                    if (agents.TryGetValue(Utils.FixDbNull<int>(row["agentid"]), out agent))
                    {
                        AddMember(teams, Utils.FixDbNull<int>(row["teamid"]), agent, Utils.FixDbNull<int>(row["webroleid"]));
                    }
                }
            }
            using (DataTable rows = DB.ExecuteDataset("SELECT teamid, tickettypeid FROM htbltickettypeteams"))
            {
                foreach (DataRow row in rows.Rows)
                {
                    AddTicketType(teams, Utils.FixDbNull<int>(row["teamid"]), Utils.FixDbNull<int>(row["tickettypeid"]));
                }
            }
            return teams;
        }

        /// <summary>Reads the team's row, agents and ticket types again into the cache; a team whose row is gone leaves it.</summary>
        public static void UpdateTeam(int teamid)
        {
            Dictionary<int, Team> teams = GetCachedTeams();
            using (DataTable rows = DB.ExecuteDataset("SELECT teamid, teamname, color FROM htblteams WHERE teamid = @teamid", DB.NewDBParameter("@teamid", teamid)))
            {
                if (rows.Rows.Count == 0)
                {
                    // When the team is gone from htblteams, it is taken out of the cached
                    // dictionary and nothing more is read.
                    teams.Remove(teamid);
                    return;
                }
                // A new Team from ToTeam replaces the old one. Members, leads and ticket types are
                // therefore rebuilt from the rows below, not added to the old lists.
                teams[teamid] = ToTeam(rows.Rows[0]);
            }

            Dictionary<int, Agent> agents = AgentController.GetCachedAgents();
            using (DataTable rows = DB.ExecuteDataset("SELECT agentid, webroleid FROM htblagentteam WHERE teamid = @teamid", DB.NewDBParameter("@teamid", teamid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    Agent agent;
                    if (agents.TryGetValue(Utils.FixDbNull<int>(row["agentid"]), out agent))
                    {
                        AddMember(teams, teamid, agent, Utils.FixDbNull<int>(row["webroleid"]));
                    }
                }
            }
            using (DataTable rows = DB.ExecuteDataset("SELECT tickettypeid FROM htbltickettypeteams WHERE teamid = @teamid", DB.NewDBParameter("@teamid", teamid)))
            {
                foreach (DataRow row in rows.Rows)
                {
                    AddTicketType(teams, teamid, Utils.FixDbNull<int>(row["tickettypeid"]));
                }
            }
        }

        public static void UpdateAllTeams()
        {
            CacheController.SetCacheItem(CacheItem.Team, LoadTeams());
        }

        public static void DeleteTeam(int teamid)
        {
            GetCachedTeams().Remove(teamid);
        }

        /// <summary>An agent may have several rows for one team; any row with webroleid 2 makes it a lead.</summary>
        internal static void AddMember(Dictionary<int, Team> teams, int teamid, Agent agent, int webroleid)
        {
            Team team;
            if (!teams.TryGetValue(teamid, out team))
            {
                return;
            }
            // Members are keyed by AgentID, so several rows for one agent leave one member.
            // Example: agent 7 with rows of webroleid 1 and 2 ends up as both a member and a lead.
            // Nothing here removes a lead, so row order does not matter.
            team.Members[agent.AgentID] = agent;
            if (webroleid == TeamleadRole)
            {
                team.Teamleads[agent.AgentID] = agent;
            }
        }

        private static void AddTicketType(Dictionary<int, Team> teams, int teamid, int tickettypeid)
        {
            Team team;
            TicketType ticketType = TicketTypeController.GetCachedTicketType(tickettypeid);
            // A type missing from the ticket type cache, or a team missing from the dictionary,
            // leaves the link out.
            if (teams.TryGetValue(teamid, out team) && ticketType != null)
            {
                team.TicketTypes[tickettypeid] = ticketType;
            }
        }

        private static Team ToTeam(DataRow row)
        {
            return new Team { TeamID = Utils.FixDbNull<int>(row["teamid"]), Name = Utils.FixDbNull<string>(row["teamname"]), Color = Utils.FixDbNull<string>(row["color"]) };
        }
    }
}
