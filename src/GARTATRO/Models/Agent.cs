using System.Collections.Generic;
using System.Linq;
using GARTATRO.Controllers;

namespace GARTATRO.Models
{
    /// <summary>A help desk agent (htblagents). Its teams are the cached teams that hold it as a member.</summary>
    public class Agent
    {
        public Agent()
        {
        }

        public Agent(int agentid, bool active, Client client)
        {
            AgentID = agentid;
            Active = active;
            Client = client;
        }

        public int AgentID { get; set; }
        public bool Active { get; set; }
        /// <summary>The agent's help desk user (htblagents.userid).</summary>
        public Client Client { get; set; }

        public Dictionary<int, Team> Teams
        {
            get { return TeamController.GetCachedTeams().Values.Where(team => team.Members.ContainsKey(AgentID)).ToDictionary(team => team.TeamID); }
        }
    }
}
