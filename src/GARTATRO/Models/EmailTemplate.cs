using System.Collections.Generic;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>
    /// An e-mail template of htblemailtemplates, with the ticket types, states and priorities it is
    /// sent for (htblemailtemplatestickettypes, htblemailtemplatesticketstates,
    /// htblemailtemplatespriorities).
    /// </summary>
    public class EmailTemplate
    {
        public EmailTemplate(int templateId, string name, ReplyType replyType, bool outgoing, bool addNoteHistory, bool enabled)
        {
            TemplateID = templateId;
            Name = name;
            ReplyType = replyType;
            Outgoing = outgoing;
            AddNoteHistory = addNoteHistory;
            Enabled = enabled;
            TicketTypes = new List<TicketType>();
            TicketStates = new List<State>();
            Priorities = new List<Priority>();
        }

        public int TemplateID { get; set; }
        public string Name { get; set; }
        public ReplyType ReplyType { get; set; }
        public bool Outgoing { get; set; }
        public bool AddNoteHistory { get; set; }
        public bool Enabled { get; set; }
        public List<TicketType> TicketTypes { get; set; }
        public List<State> TicketStates { get; set; }
        public List<Priority> Priorities { get; set; }

        /// <summary>A copy whose type, state and priority lists are its own (their items are shared).</summary>
        public EmailTemplate Clone()
        {
            var clone = (EmailTemplate)MemberwiseClone();
            clone.TicketTypes = new List<TicketType>(TicketTypes);
            clone.TicketStates = new List<State>(TicketStates);
            clone.Priorities = new List<Priority>(Priorities);
            return clone;
        }
    }
}
