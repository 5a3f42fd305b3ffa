/*
 * Checks that the agent and team caches built from the help desk tables put each agent into its
 * teams and marks team leads, and that reloading one agent picks up a changed membership. The
 * constructor rebuilds the tables before every test, so FillCache runs on that seed. In the seed,
 * webroleid 2 marks a lead. Agent 9 is linked to team 2 but has no htblagents row, so it is never
 * cached.
 */
using System.Collections.Generic;
using System.Linq;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk caches that Global fills at start and reads at each session start.</summary>
    [Collection("Web DB")]
    public class HelpdeskCacheTests
    {
        public HelpdeskCacheTests()
        {
            // The link table lists agent 1 in team 1 twice, with roles 1 and 2. The asserts expect
            // agent 1 only once among the members, and listed as a lead.
            WebDb.Fresh(
                "CREATE TABLE htblagents (agentid INTEGER PRIMARY KEY AUTOINCREMENT, userid INT, active BIT)",
                "CREATE TABLE htblteams (teamid INTEGER PRIMARY KEY AUTOINCREMENT, teamname TEXT, color TEXT)",
                "CREATE TABLE htbltickettypeteams (tickettypeid INT, teamid INT)",
                "CREATE TABLE htblagentteam (agentid INT, teamid INT, webroleid INT)",
                "INSERT INTO htblagents (userid, active) VALUES (1, 1), (2, 1)",
                "INSERT INTO htblteams (teamname) VALUES ('Desk'), ('Field')",
                "INSERT INTO htblagentteam (agentid, teamid, webroleid) VALUES (1, 1, 1), (1, 1, 2), (2, 1, 1), (2, 2, 1), (9, 2, 2)");
        }

        [Fact]
        public void TeamsHoldTheirAgentsAndLeadsAndAnAgentUpdateRereadsItsTeams()
        {
            CacheController.FillCache(new List<CacheItem> { CacheItem.Agent, CacheItem.Team });
            var teams = TeamController.GetCachedTeams();

            // Team 1 holds agents 1 and 2. Agent 1 is its only lead because only its team 1 row
            // carries role 2.
            Assert.Equal(new[] { 1, 2 }, teams[1].Members.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 1 }, teams[1].Teamleads.Keys);
            Assert.Equal(new[] { 2 }, teams[2].Members.Keys);
            // Agent 9's role-2 row for team 2 adds no lead, because agent 9 is not an agent in
            // htblagents.
            Assert.Empty(teams[2].Teamleads);
            Assert.Equal(new[] { 1, 2 }, AgentController.GetCachedAgent(2).Teams.Keys.OrderBy(k => k));

            DB.ExecuteNonQuery("DELETE FROM htblagentteam WHERE agentid = 2 AND teamid = 1");
            // Reloads agent 2 after its team 1 link is deleted, so the cached agent keeps only
            // team 2.
            AgentController.UpdateAgent(2);
            Assert.Equal(new[] { 2 }, AgentController.GetCachedAgent(2).Teams.Keys);
            // An id with no htblagents row makes UpdateAgent return null.
            Assert.Null(AgentController.UpdateAgent(9));
        }
    }
}
