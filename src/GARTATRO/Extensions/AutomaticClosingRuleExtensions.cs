using System.Collections.Generic;
using System.Linq;
using System.Web;
using GARTATRO.Models;

namespace GARTATRO.Extensions
{
    /// <summary>The ticket states and types of a rule as the rule tables show them: names, HTML-encoded, comma-separated.</summary>
    public static class AutomaticClosingRuleExtensions
    {
        public static string PrintTicketStates(this AutomaticClosingRule rule)
        {
            return PrintNames(rule.TicketStates.Where(s => s != null).Select(s => s.Name));
        }

        public static string PrintTicketTypes(this AutomaticClosingRule rule)
        {
            return PrintNames(rule.TicketTypes.Where(t => t != null).Select(t => t.Name));
        }

        internal static string PrintNames(IEnumerable<string> names)
        {
            return string.Join(", ", names.Select(HttpUtility.HtmlEncode));
        }
    }
}
