using System;
using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>
    /// A rule of htblautomaticclose that closes tickets automatically, with the ticket types and
    /// states it applies to (htblautomaticclosetickettypes, htblautomaticcloseticketstates).
    /// </summary>
    public class AutomaticClosingRule
    {
        public AutomaticClosingRule(int autoCloseId, string name, int time1, int time2, int time3, bool day1, bool day2, bool day3,
            bool mail1, bool mail2, DateTime lastEdited)
        {
            AutoCloseID = autoCloseId;
            Name = name;
            Time1 = time1;
            Time2 = time2;
            Time3 = time3;
            Day1 = day1;
            Day2 = day2;
            Day3 = day3;
            Mail1 = mail1;
            Mail2 = mail2;
            LastEdited = lastEdited;
            TicketTypes = new List<TicketType>();
            TicketStates = new List<State>();
        }

        public int AutoCloseID { get; set; }
        public string Name { get; set; }
        public int Time1 { get; set; }
        public int Time2 { get; set; }
        public int Time3 { get; set; }
        public bool Day1 { get; set; }
        public bool Day2 { get; set; }
        public bool Day3 { get; set; }
        public bool Mail1 { get; set; }
        public bool Mail2 { get; set; }
        public DateTime LastEdited { get; set; }
        public List<TicketType> TicketTypes { get; set; }
        public List<State> TicketStates { get; set; }

        /// <summary>A copy whose type and state lists are its own (the types and states themselves are shared).</summary>
        public AutomaticClosingRule Clone()
        {
            var clone = (AutomaticClosingRule)MemberwiseClone();
            clone.TicketTypes = TicketTypes == null ? null : new List<TicketType>(TicketTypes);
            clone.TicketStates = TicketStates == null ? null : new List<State>(TicketStates);
            return clone;
        }
    }
}
