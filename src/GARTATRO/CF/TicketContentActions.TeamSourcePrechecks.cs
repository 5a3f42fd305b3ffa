/*
 * Runs pre-removal checks for a team or a source. Each check reads an id from the current request
 * and queries for configuration that still refers to it, then adds one warning object to the
 * caller's list for each kind of reference found. Teams are checked against special dispatching
 * rules and ticket types, and sources against SLAs. Each method swallows its own exceptions, so
 * the caller keeps whatever was added before a failure, which may be nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;

using System.Linq;
using GARTATRO.Controllers;
using System.Web;
using GARTATRO.Exceptions;
using GARTATRO.Enums;
using Newtonsoft.Json;
using GARTATRO.Models;

namespace GARTATRO.CF
{
    public static partial class TicketContentActions
    {
        private static void TeamRemovalPrecheck(ref List<object> returnList)
        {
            HttpContext ctx = HttpContext.Current;
            try
            {
                // int.Parse throws on a missing or non-numeric "id" value, which goes straight to
                // the catch and leaves the list unchanged.
                int teamid = int.Parse(ctx.Request["id"]);

                // Check for special action based on team
                DataTable dtRules = DB.ExecuteDataset(@"SELECT DISTINCT htblspecialrules.ruleid, htblspecialrules.name FROM htblspecialrules 
                                                                INNER JOIN htblspecialrulesactions ON htblspecialrulesactions.ruleid = htblspecialrules.ruleid 
                                                                WHERE htblspecialrulesactions.type = 4 AND htblspecialrulesactions.typeid = @teamid",
                                                                DB.NewDBParameter("@teamid", teamid));

                // DISTINCT turns a rule that is linked to the team through several type-4 actions
                // into a single row, so ToDictionary does not get the same rule id twice from the
                // join.
                if (dtRules.Rows.Count > 0)
                {
                    returnList.Add(MakeDispatchingWarning(dtRules.AsEnumerable().ToDictionary(x => (int)x["ruleid"], x => (string)x["name"])));
                }

                // Check ticket types linked to team
                DataTable dtTicketType = DB.ExecuteDataset(@"SELECT tickettypeid, typename AS name FROM htbltickettypes WHERE tickettypeid IN 
                                                            (SELECT tickettypeid FROM htbltickettypeteams WHERE teamid = @teamid)",
                                                            DB.NewDBParameter("@teamid", teamid));

                // The IN subquery returns each ticket type once, even when it is linked to the
                // team more than once, which keeps the tickettypeid keys unique.
                if (dtTicketType.Rows.Count > 0)
                {
                    dynamic packet = new ExpandoObject();
                    packet.Image = "Performanceinfo.png";
                    packet.Title = "Ticket types";
                    packet.Data = dtTicketType.AsEnumerable().ToDictionary(x => (int)x["tickettypeid"], x => (string)x["name"]);
                    packet.Link = "configuration/TicketContent/Default.aspx#tbltickettypes";
                    returnList.Add(packet);
                }
            }
            catch (Exception ex)
            {
                // This is an exact type comparison: CustomException itself is dropped silently,
                // while any other exception, including a subclass of CustomException, is logged,
                // and neither is rethrown.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
            }
        }

        private static void SourceRemovalPrecheck(ref List<object> returnList)
        {
            HttpContext ctx = HttpContext.Current;
            try
            {
                int sourceid = int.Parse(ctx.Request["sid"]);

                DataTable dt = DB.ExecuteDataset("SELECT slaid AS id, name FROM htblsla WHERE slaid IN (SELECT slaid FROM htblslasource WHERE sourceid = @sourceid)",
                                                 DB.NewDBParameter("@sourceid", sourceid));

                if (dt.Rows.Count > 0)
                {
                    returnList.Add(MakeSLAWarning(dt.AsEnumerable().ToDictionary(x => (int)x["id"], x => (string)x["name"])));
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
            }
        }
    }
}
