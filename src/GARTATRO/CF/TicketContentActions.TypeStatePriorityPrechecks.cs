/*
 * Checks what still refers to a ticket type, state or priority before it is removed, reading the
 * item's id from the current request's "id" value. Each precheck queries dispatching rules and
 * SLAs straight from the database and asks the email template and automatic closing rule
 * controllers for matches. For each category with any match, it appends one warning to the
 * caller's list, built from an id-to-name dictionary. Warnings appear in the order the checks run.
 * An empty list after a call means either nothing was found or the id could not be read.
 */
using HtmlAgilityPack;
using GARTATRO.Controllers;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Web;

namespace GARTATRO.CF
{
    public static partial class TicketContentActions
    {

        /// <summary>
        /// Ticket type precheck, which checks dispatching rules, email templates, automatic closing
        /// rules and SLAs, in that order.
        /// </summary>
        private static void TypeRemovalPrecheck(ref List<object> returnList)
        {
            HttpContext context = HttpContext.Current;

            try
            {
                // If the id is missing or not numeric, int.Parse throws. The catch below logs that
                // and nothing is added to the list.
                int typeid = int.Parse(context.Request["id"]);

                // Rule actions with type 1 carry a ticket type id in typeid. A rule with several
                // matching actions joins to several identical rows, and DISTINCT collapses them so
                // ToDictionary does not meet a repeated ruleid.
                DataTable rules = DB.ExecuteDataset("SELECT DISTINCT htblspecialrules.ruleid, htblspecialrules.name FROM htblspecialrules " +
                                                                    "INNER JOIN htblspecialrulesactions ON htblspecialrulesactions.ruleid = htblspecialrules.ruleid " +
                                                                    "WHERE htblspecialrulesactions.type = 1 AND htblspecialrulesactions.typeid = @tickettypeid",
                                                                    DB.NewDBParameter("@tickettypeid", typeid));

                // A warning is added only when at least one item matched, so each category shows
                // up at most once per call.
                if (rules.Rows.Count > 0)
                {
                    returnList.Add(MakeDispatchingWarning(rules.AsEnumerable().ToDictionary(x => (int)x["ruleid"], x => (string)x["name"])));
                }

                Dictionary<int, EmailTemplate> templates = EmailTemplateController.GetClonedEmailTemplatesByTicketType(typeid);

                if (templates.Count > 0)
                {
                    returnList.Add(MakeEmailTemplatesWarning(templates.ToDictionary(x => x.Key, x => x.Value.Name)));
                }

                Dictionary<int, AutomaticClosingRule> autoCloseRules = AutomaticClosingRuleController.GetClonedAutomaticClosingRulesByTicketType(typeid);

                if (autoCloseRules.Count > 0)
                {
                    returnList.Add(MakeAutoCloseWarning(autoCloseRules.ToDictionary(x => x.Key, x => x.Value.Name)));
                }

                // SLAs are tied to ticket types through htblslatickettypes. The subquery collects
                // every SLA id linked to this type.
                DataTable slas = DB.ExecuteDataset("SELECT slaid AS id, name FROM htblsla WHERE slaid IN (SELECT slaid FROM htblslatickettypes WHERE tickettypeid = @tickettypeid)",
                                                                    DB.NewDBParameter("@tickettypeid", typeid));

                if (slas.Rows.Count > 0)
                {
                    returnList.Add(MakeSLAWarning(slas.AsEnumerable().ToDictionary(x => (int)x["id"], x => (string)x["name"])));
                }

            }
            catch (Exception ex)
            {
                // This is an exact type comparison. A CustomException itself is swallowed without
                // logging, while any other exception, including a subclass of CustomException, is
                // written to the log file. Either way, warnings added before the failure stay in
                // the list and the remaining checks are skipped.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
            }
        }

        /// <summary>
        /// State precheck, which follows the same pattern with action type 2. It covers dispatching
        /// rules, email templates and automatic closing rules but does no SLA lookup.
        /// </summary>
        private static void StateRemovalPrecheck(ref List<object> returnList)
        {
            HttpContext context = HttpContext.Current;

            try
            {
                // If the state id cannot be parsed, the exception goes to the same catch and no
                // warnings are produced.
                int stateid = int.Parse(context.Request["id"]);

                DataTable rules = DB.ExecuteDataset("SELECT DISTINCT htblspecialrules.ruleid, htblspecialrules.name FROM htblspecialrules " +
                                                                "INNER JOIN htblspecialrulesactions ON htblspecialrulesactions.ruleid = htblspecialrules.ruleid " +
                                                                "WHERE htblspecialrulesactions.type = 2 AND htblspecialrulesactions.typeid = @state",
                                                                DB.NewDBParameter("@state", stateid));

                if (rules.Rows.Count > 0)
                {
                    returnList.Add(MakeDispatchingWarning(rules.AsEnumerable().ToDictionary(x => (int)x["ruleid"], x => (string)x["name"])));
                }

                Dictionary<int, EmailTemplate> templates = EmailTemplateController.GetClonedEmailTemplatesByState(stateid);

                if (templates.Count > 0)
                {
                    returnList.Add(MakeEmailTemplatesWarning(templates.ToDictionary(x => x.Key, x => x.Value.Name)));
                }

                Dictionary<int, AutomaticClosingRule> autoCloseRules = AutomaticClosingRuleController.GetClonedAutomaticClosingRulesByState(stateid);

                if (autoCloseRules.Count > 0)
                {
                    returnList.Add(MakeAutoCloseWarning(autoCloseRules.ToDictionary(x => x.Key, x => x.Value.Name)));
                }

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
            }
        }

        /// <summary>
        /// Priority precheck, which uses action type 3 for dispatching rules and then checks email
        /// templates and SLAs. Automatic closing rules are not queried here.
        /// </summary>
        private static void PriorityRemovalPrecheck(ref List<object> returnList)
        {
            HttpContext context = HttpContext.Current;

            try
            {
                int priorityid = int.Parse(context.Request["id"]);

                DataTable rules = DB.ExecuteDataset("SELECT DISTINCT htblspecialrules.ruleid, htblspecialrules.name FROM htblspecialrules " +
                                                                "INNER JOIN htblspecialrulesactions ON htblspecialrulesactions.ruleid = htblspecialrules.ruleid " +
                                                                "WHERE htblspecialrulesactions.type = 3 AND htblspecialrulesactions.typeid = @priority",
                                                                DB.NewDBParameter("@priority", priorityid));

                if (rules.Rows.Count > 0)
                {
                    returnList.Add(MakeDispatchingWarning(rules.AsEnumerable().ToDictionary(x => (int)x["ruleid"], x => (string)x["name"])));
                }

                Dictionary<int, EmailTemplate> templates = EmailTemplateController.GetClonedEmailTemplatesByPriority(priorityid);

                if (templates.Count > 0)
                {
                    returnList.Add(MakeEmailTemplatesWarning(templates.ToDictionary(x => x.Key, x => x.Value.Name)));
                }

                // Selects SLAs whose priority list in htblslapriorities contains this priority id.
                // The id column is aliased so the dictionary below reads "id" as it does for
                // ticket types.
                DataTable slas = DB.ExecuteDataset("SELECT slaid AS id, name FROM htblsla WHERE slaid IN (SELECT slaid FROM htblslapriorities WHERE priority = @priority)",
                                                                    DB.NewDBParameter("@priority", priorityid));

                if (slas.Rows.Count > 0)
                {
                    returnList.Add(MakeSLAWarning(slas.AsEnumerable().ToDictionary(x => (int)x["id"], x => (string)x["name"])));
                }

            }
            catch (Exception ex)
            {
                // Same logging rule as the other prechecks, so a failed SLA query leaves any
                // earlier rule and template warnings in place.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
            }
        }
    }
}
