using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>A help desk team (htblteams) with its agents (htblagentteam); team leads have webroleid 2.</summary>
    public class Team
    {
        public int TeamID { get; set; }
        public Dictionary<int, Agent> Members { get; } = new Dictionary<int, Agent>();
        public Dictionary<int, Agent> Teamleads { get; } = new Dictionary<int, Agent>();
    }
}
