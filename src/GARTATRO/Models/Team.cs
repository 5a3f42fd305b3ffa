using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>
    /// A help desk team (htblteams) with its agents (htblagentteam; team leads have webroleid 2)
    /// and its ticket types (htbltickettypeteams).
    /// </summary>
    public class Team
    {
        public int TeamID { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public Dictionary<int, Agent> Members { get; } = new Dictionary<int, Agent>();
        public Dictionary<int, Agent> Teamleads { get; } = new Dictionary<int, Agent>();
        public Dictionary<int, TicketType> TicketTypes { get; } = new Dictionary<int, TicketType>();
    }
}
