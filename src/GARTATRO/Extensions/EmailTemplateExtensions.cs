using System.Linq;
using GARTATRO.Models;

namespace GARTATRO.Extensions
{
    /// <summary>The ticket states, types and priorities of an e-mail template as the templates table shows them.</summary>
    public static class EmailTemplateExtensions
    {
        public static string PrintTicketStates(this EmailTemplate template)
        {
            return AutomaticClosingRuleExtensions.PrintNames(template.TicketStates.Select(s => s.Name));
        }

        public static string PrintTicketTypes(this EmailTemplate template)
        {
            return AutomaticClosingRuleExtensions.PrintNames(template.TicketTypes.Select(t => t.Name));
        }

        public static string PrintPriorities(this EmailTemplate template)
        {
            return AutomaticClosingRuleExtensions.PrintNames(template.Priorities.Select(p => p.Name));
        }
    }
}
