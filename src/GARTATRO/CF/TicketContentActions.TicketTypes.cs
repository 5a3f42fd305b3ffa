/*
 * Handles two admin requests on ticket types. Each reads form values from the current HTTP request
 * and writes a JSON result, built in a JsReturnObject, to the page response. Adding stores the
 * type row and its default team link, then builds the HTML table row the client shows for the new
 * type, and refreshes the type and team controllers. Deleting first refuses the default type, a
 * type another type uses as its replacement, and conflicting email template or automatic closing
 * links. It then moves templates, closing rules, SLAs, special rule actions, tickets and history
 * to the substitute type before removing the deleted type's own rows.
 */
namespace GARTATRO.CF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Data;
    using GARTATRO;
    using GARTATRO.WS.Exclude;
    using GARTATRO.Controllers;
    using GARTATRO.Exceptions;
    using ag.O.Extensions;

    public static partial class TicketContentActions
    {
        /// <summary>
        /// The icons list supplies the file names offered in the icon dropdown of the returned row.
        /// When typename is empty or the checksum check fails, nothing is stored, no row is built
        /// and no error is flagged, so the JSON comes back empty.
        /// </summary>
        private static void AddTicketType(List<string> icons)
        {
            var page = (Page)HttpContext.Current.Handler;
            var context = HttpContext.Current;
            var REC = new JsReturnObject();

            try
            {
                var newtype = context.Request["typename"];
                var icon = context.Request["icon"];
                // int.Parse throws when one of these fields is missing or not numeric, and the
                // catch then reports that parse message together with the posted originalvalue.
                var defAgent = int.Parse(context.Request["defagent"]);
                var defNoteType = int.Parse(context.Request["defnotetype"]);
                var defTeam = int.Parse(context.Request["defteam"]);
                var initialDescriptionSetting = int.Parse(context.Request["initialdescription"]);
                // Browsers post a checkbox only when it is ticked, so the flag is 1 whenever the
                // field is present and its value is never read.
                var ignoreDefaultState = context.Request["ignoredefaultstate"] == null ? 0 : 1;
                var extraTicketOptions = int.Parse(context.Request["extraticketoptions"]);
                var timeWorked = context.Request["timeworked"] == null ? 0 : 1;
                var addCCUsers = context.Request["addccusers"] == null ? 0 : 1;
                var initialPriority = context.Request["initialpriority"] == null ? 0 : 1;

                if (newtype != "" && General.ValidChecksum(context.Request["chksm"], newtype))
                {
                    int typeid;

                    // The new id is one above the current maximum. On an empty table Max returns
                    // NULL, whose string is empty, so TryParse fails and leaves typeid at 0, and
                    // the first type gets id 1.
                    int.TryParse(DB.ExecuteDataset("SELECT Max(tickettypeid) FROM htbltickettypes").Rows[0][0].ToString(), out typeid);
                    typeid++;
                    // A default agent of 0 is the "None selected..." option of the agent dropdown
                    // and is stored as NULL rather than 0.
                    DB.ExecuteNonQuery(@"INSERT htbltickettypes(tickettypeid, typename, icon, agentid, notetype, initialdescription, ignoredefaultstate, extraticketoptions, timeworked,
                                        addccusers, initialpriority) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11)",
                        DB.NewDBParameter("@p1", typeid),
                        DB.NewDBParameter("@p2", newtype),
                        DB.NewDBParameter("@p3", icon),
                        DB.NewDBParameter("@p4", defAgent != 0 ? defAgent : (object)DBNull.Value),
                        DB.NewDBParameter("@p5", defNoteType),
                        DB.NewDBParameter("@p6", initialDescriptionSetting),
                        DB.NewDBParameter("@p7", ignoreDefaultState),
                        DB.NewDBParameter("@p8", extraTicketOptions),
                        DB.NewDBParameter("@p9", timeWorked),
                        DB.NewDBParameter("@p10", addCCUsers),
                        DB.NewDBParameter("@p11", initialPriority)
                        );
                    
                    // The default team is not a column of the type row; it is linked through
                    // htbltickettypeteams using the id just inserted.
                    DB.ExecuteNonQuery("INSERT htbltickettypeteams (teamid, tickettypeid) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", defTeam), DB.NewDBParameter("@p2", typeid));

                    // get icon dropdown
                    var sicon = @"<select name=""icon"" title=""icon"" class=""typeicon""><option value=""0"">None</option>";

                    // Each icon file becomes an option showing the icon as its background. The
                    // option equal to the name getFileName returns for the posted icon is
                    // preselected.
                    foreach (var file in icons)
                    {
                        sicon += @"<option style=""background: url('" + General.PathPrefix() +
                            @"helpdesk/icons/" + file + @"') left no-repeat; padding-left: 18px; padding-top: 1px; padding-bottom: 1px;"" value=""" + file + @""" " + ((getFileName(icon) == file) ? @"selected=""selected""" : "") + @">" + file + "</option>";
                    }

                    sicon += "</select>";

                    // get def agent dropdown
                    var dat = DB.ExecuteDataset(@"SELECT htblagents.agentid, htblusers.name FROM htblagents INNER JOIN
                                                    htblusers ON htblagents.userid = htblusers.userid WHERE htblusers.userid > 0 AND active = 1 ORDER BY name");
                    // Lists active agents whose userid is above 0, ordered by name, behind a 0
                    // placeholder. Selection compares ids as strings, so a defAgent of 0 matches
                    // no agent and leaves the placeholder first.
                    var sagent = @"<select name=""defagent"" title=""defagent"" class=""defAgent"" style=""width: auto; width: 150px;""><option value=""0"">" + Tr.Do("None selected...", Tr.TranslationEncoding.Html) + "</option>";

                    foreach (DataRow ar in dat.Rows)
                    {
                        sagent += @"<option value=""" + ar["agentid"] + @""" " + ((ar["agentid"].ToString() == defAgent.ToString()) ? @"selected=""selected""" : "") + @">" + HttpUtility.HtmlEncode(ar["name"].ToString()) + "</option>";
                    }
                    sagent += "</select>";

                    // notetype dropdown
                    var snotetype = @"<select name=""defnotetype"" title=""defnotetype""><option value=""1"" " + ((defNoteType == 1) ? @"selected=""selected""" : "") + @">Public reply</option>" +
                                                "<option value=\"2\" "    + ((defNoteType == 2) ? @"selected=""selected""" : "") + ">Internal note</option></select>";

                    // Offers every stored type except the new one as the replacement shown to
                    // users, with 0 meaning none.
                    var sdiff = @"<select title=""showdifferenttype"" name=""showdifferenttype"" style='width: 170px;'><option value=""0"">None selected...</option>";
                    foreach (DataRow dr in DB.ExecuteDataset("SELECT * FROM htbltickettypes ORDER BY typename").Rows)
                    {
                        if (dr["tickettypeid"].ToString() != typeid.ToString())
                        {
                            sdiff += @"<option value=""" + dr["tickettypeid"] + @""" style=""background: url('" +
                                General.PathPrefix() + @"helpdesk/icons/" + HttpUtility.HtmlEncode(dr["icon"].ToString()) + @"') left no-repeat; padding-left: 18px; padding-top: 1px; padding-bottom: 1px;"">" + HttpUtility.HtmlEncode(dr["typename"].ToString()) + "</option>";
                        }
                    }
                    sdiff += "</select>";
                    
                    //append teams
                    var steam = @"<select title=""agentteam"" name=""agentteam"" class=""typeat"" style=""width: auto;"">";
                    // Every team is listed in its stored colour, and the team posted as defteam is
                    // preselected. int.Parse here expects numeric team ids.
                    foreach (DataRow dr in DB.ExecuteDataset("SELECT * FROM htblteams ORDER BY teamname ").Rows)
                    {
                        steam += @"<option value=""" + dr["teamid"] + @""" style=""color: " + HttpUtility.HtmlEncode(dr["color"].ToString()) + @""" " + ((int.Parse(dr["teamid"].ToString()) == defTeam) ? @"selected=""selected""" : "") + @">" + HttpUtility.HtmlEncode(dr["teamname"].ToString()) + "</option>";
                    }
                    steam += "</select>";

                    // Values 1, 2 and 3 mean Required, Optional and Invisible. Any other posted
                    // value leaves no option marked as selected.
                    var sinitialdescription = "<select title=\"initialdescription\" name=\"initialdescription\"><option value=\"1\" " + ((initialDescriptionSetting == 1) ? "selected=\"selected\"" : "") +
                        ">Required</option><option value=\"2\" "   + ((initialDescriptionSetting == 2) ? "selected=\"selected\"" : "") +
                        ">Optional</option><option value=\"3\" " + ((initialDescriptionSetting == 3) ? "selected=\"selected\"" : "") + ">Invisible</option></select>";

                    // Same pattern as the description setting: 1 Visible, 2 only for agents, 3
                    // Invisible.
                    var sextraticketoptions = "<select title=\"extraticketoptions\" name=\"extraticketoptions\"><option value=\"1\" " + ((extraTicketOptions == 1) ? "selected=\"selected\"" : "") +
                        ">Visible</option><option value=\"2\" " + ((extraTicketOptions == 2) ? "selected=\"selected\"" : "") +
                        ">Only for agents</option><option value=\"3\" " + ((extraTicketOptions == 3) ? "selected=\"selected\"" : "") + ">Invisible</option></select>";

                    // Each string is one cell of the new row, in column order: the icon image, the
                    // encoded name, the id, the agent dropdown, an empty cell, then the icon and
                    // team dropdowns and the rest. The enabled checkbox always starts ticked
                    // because a new type is enabled.
                    string[] arow = { "<img alt=\"\" src=\"../../helpdesk/icons/" + HttpUtility.HtmlEncode(icon) + "\" width=\"16\" height=\"16\"/>", 
                                        HttpUtility.HtmlEncode(newtype), typeid.ToString(), sagent, "", sicon, steam, snotetype,
                                        "<a title='Alter Custom Fields' href='#' class='btn typefields' style='margin: 0px 3px;  padding: 2px 8px; width: 129px'><img src='/images/customfields.png' style='margin-right: 5px;'>Alter Custom Fields</a>", 
                                         sinitialdescription, sextraticketoptions,
                                        "<input type=\"checkbox\" name=\"addccusers\" title=\"addccusers\" " + ((addCCUsers == 1) ? "checked=\"checked\"" : "") + "/>",
                                        "<input type=\"checkbox\" name=\"initialpriority\" title=\"initialpriority\" " + ((initialPriority == 1) ? "checked=\"checked\"" : "") + "/>",
                                        "<input type=\"checkbox\" name=\"ignoredefaultstate\" title=\"ignoredefaultstate\" " + ((ignoreDefaultState == 1) ? "checked=\"checked\"" : "") + "/>",
                                        "<input type=\"checkbox\" name=\"timeworked\" title=\"timeworked\" " + ((timeWorked == 1) ? "checked=\"checked\"" : "") + "/>",
                                        "<input class=\"TypeEnable\" type=\"checkbox\" name=\"enabled\" title=\"enabled\" checked=\"checked\" checked=\"checked\"/>",
                                        sdiff,
                                        "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"tickettype\" data-id=\"" + typeid + "\"><img alt=\"lang\" src=\"" + 
                                        General.PathPrefix() + "images/translate.png\" /></a>"
                        };

                    // GetJson serialises AddedRows, which is how the client receives the row.
                    REC.AddedRows.Add(arow);

                    // Runs after both inserts, so the controllers see the stored type and its team
                    // link.
                    TicketTypeController.UpdateTicketType(typeid);
                    TeamController.UpdateTeam(defTeam);

                    LoggingController.InsertLogItem(Enums.LogType.Add, "Added new ticket type: " + newtype + ". (Ticket types)", newtype, User.Current());
                }
            }
            catch (Exception ex)
            {
                // CustomException messages are meant for the user, so only other exceptions go to
                // the error file. The exact type comparison means subclasses of CustomException
                // are logged too.
                if (ex.GetType() != typeof(CustomException)) {
                    ErrorLogging.LogToFile(ex);
                }
                REC.Error = true;
                REC.Emsg = ex.Message;
                // On failure the posted originalvalue is sent back as the single row.
                REC.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            // Clearing first keeps anything already buffered out of the response, so only the JSON
            // is written.
            page.Response.Clear();
            page.Response.Write(REC.GetJson());
        }

        /// <summary>
        /// id is the type to delete and newid the type that takes over its links and tickets. Both
        /// are parsed outside the try, so a bad value escapes this method instead of becoming a
        /// JSON error.
        /// </summary>
        private static void DelTicketType()
        {
            var REC = new JsReturnObject();
            var context = HttpContext.Current;

            var page = (Page)HttpContext.Current.Handler;
            var id = int.Parse(context.Request["id"]);
            var newid = int.Parse(context.Request["newid"]);

            var templateOccurrences = new List<int>();
            var templateConflicts = new List<int>();
            var autoCloseOccurrences = new List<int>();
            var autoCloseConflicts = new List<int>();

            try
            {
                // Fetched before any deletion so the type's name is still available for the log
                // entry at the end.
                var tt = TicketTypeController.GetCachedTicketType(id);
                // Check for these things first, as they should return an exception no matter what we've chosen in the list.
                if (((DataTable)context.Application["hdsetup"]).Rows[0]["defaulttickettype"].ToString() == id.ToString())
                {
                    // The setup table cached in application state holds the default type, and that
                    // type may never be deleted whatever substitute was chosen.
                    throw new CustomException("Cannot delete the default ticket type.");
                }

                // Only other types whose ReplacementID points here block the delete. A type
                // listing itself as its own replacement does not.
                if (TicketTypeController.GetCachedTicketTypes().Any(x => x.Value.ReplacementID == id && x.Value.TicketTypeID != id))
                {
                    throw new CustomException("This ticket type is shown to users as a replacement for other ticket types. Change these settings first.");
                }

                var templates = EmailTemplateController.GetCachedEmailTemplates();
                // These queries are deferred, so they are evaluated again each time they are
                // enumerated below.
                var templatesOfTypeId = templates.Where(x => x.Value.TicketTypes.Any(y => y.TicketTypeID == id));

                var templateLinks = templates.Where(x => x.Value.TicketTypes.Any(y => y.TicketTypeID == newid));

                // A template linked to the deleted type conflicts when newid already has a
                // different template with the same reply type. Example: template 5 (reply A) on id
                // and template 9 (reply A) on newid makes 5 a conflict. If template 5 were linked
                // to both types, there would be no conflict.
                templateConflicts = (from x in templatesOfTypeId
                          where templateLinks.Any(y => y.Value.ReplyType == x.Value.ReplyType && y.Value.TemplateID != x.Value.TemplateID)
                          select x.Value.TemplateID).ToList();

                // Occurrences are only worked out when there are no conflicts. They are the
                // templates not yet linked to newid, since already-linked ones need no new row.
                if (!templateConflicts.ListAny())
                {
                    // Return the IDs of the templates that don't already exist with the ticket type we've chosen.
                    templateOccurrences = (from x in templatesOfTypeId
                                           where templateLinks.All(y => y.Value.TemplateID != x.Value.TemplateID)
                                           select x.Value.TemplateID).ToList();
                }

                var autoCloseRules = AutomaticClosingRuleController.GetCachedAutomaticClosingRules();
                var autoCloseRulesOfTypeId = autoCloseRules.Where(x => x.Value.TicketTypes.Any(y => y.TicketTypeID == id));

                var autoCloseLinks = autoCloseRules.Where(x => x.Value.TicketTypes.Any(y => y.TicketTypeID == newid));

                // Closing rules are stricter than templates. Any rule on newid other than the rule
                // itself counts as a conflict, whatever its settings. Example: rule 3 on id and
                // rule 4 on newid makes 3 a conflict.
                autoCloseConflicts = (from x in autoCloseRulesOfTypeId
                          where autoCloseLinks.Any(y => y.Value.AutoCloseID != x.Value.AutoCloseID)
                          select x.Value.AutoCloseID).ToList();

                if (!autoCloseConflicts.ListAny())
                {
                    autoCloseOccurrences = (from x in autoCloseRulesOfTypeId
                                            where autoCloseLinks.All(y => y.Value.AutoCloseID != x.Value.AutoCloseID)
                                            select x.Value.AutoCloseID).ToList();
                }

                // Every database write comes after this check, so a conflict leaves the data
                // untouched. The conflicting ids travel in ReturnValues next to the message.
                if (templateConflicts.ListAny() || autoCloseConflicts.ListAny())
                {
                    REC.ReturnValues["templateConflicts"] = templateConflicts;
                    REC.ReturnValues["autoCloseConflicts"] = autoCloseConflicts;
                    throw new CustomException("There are existing configurations using the chosen ticket type. Please review and remove the ticket type you're trying to delete from this configuration first, or change it to another ticket type.");
                }

                // Each template gets a link to the substitute type first; the old links are then
                // removed for every template at once.
                foreach (var id_ in templateOccurrences)
                {
                    // For each ID of the found templates, link that template with the new ticket type.
                    DB.ExecuteNonQuery("INSERT htblemailtemplatestickettypes (templateid, tickettypeid) VALUES (@templateid, @tickettypeid)",
                        DB.NewDBParameter("@templateid", id_), DB.NewDBParameter("@tickettypeid", newid));
                }

                // Delete all occurrences of the existing ticket type in the templates.
                DB.ExecuteNonQuery("DELETE FROM htblemailtemplatestickettypes WHERE tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));

                // Same move for automatic closing rules: link the substitute, then drop every link
                // to the deleted type.
                foreach (var id_ in autoCloseOccurrences)
                {
                    DB.ExecuteNonQuery("INSERT htblautomaticclosetickettypes (autocloseid, tickettypeid) VALUES (@autocloseid, @tickettypeid)",
                        DB.NewDBParameter("@autocloseid", id_), DB.NewDBParameter("@tickettypeid", newid));
                }

                DB.ExecuteNonQuery("DELETE FROM htblautomaticclosetickettypes WHERE tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
                
                // SLAs have no conflict check. Each SLA linked to the deleted type but not to
                // newid gains a newid link, which avoids duplicate rows, and then all the old
                // links are removed.
                foreach (DataRow dr in DB.ExecuteDataset(@"SELECT slaid FROM htblslatickettypes WHERE tickettypeid = @tickettypeid AND slaid NOT IN 
                                                            (SELECT slaid FROM htblslatickettypes WHERE tickettypeid = @newtickettypeid)",
                    DB.NewDBParameter("@tickettypeid", id), DB.NewDBParameter("@newtickettypeid", newid)).Rows)
                {
                    DB.ExecuteNonQuery("INSERT htblslatickettypes (slaid, tickettypeid) VALUES (@slaid, @tickettypeid)",
                        DB.NewDBParameter("@slaid", dr["slaid"]), DB.NewDBParameter("@tickettypeid", newid));
                }
                
                DB.ExecuteNonQuery("DELETE FROM htblslatickettypes WHERE tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));

                // Only action rows with type 1 hold a ticket type in typeid, and those are
                // repointed to the substitute.
                DB.ExecuteNonQuery("UPDATE htblspecialrulesactions SET typeid = @p1 WHERE type = 1 AND typeid = @p2", DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));

                // Tickets move to the substitute, as do history rows with typeid 2.
                DB.ExecuteNonQuery("UPDATE htblticket SET tickettypeid = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));
                DB.ExecuteNonQuery("UPDATE htblhistory SET tickettypeid = @p1 WHERE tickettypeid = @p2 AND typeid = 2", DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));
                // Custom field links belong to the deleted type alone and are dropped rather than
                // moved.
                DB.ExecuteNonQuery("DELETE FROM htbltickettypecustomfield WHERE tickettypeid=@p1", DB.NewDBParameter("@p1", id));

                DB.ExecuteNonQuery("DELETE FROM htbltickettypes WHERE tickettypeid=@p1", DB.NewDBParameter("@p1", id));
                // Filter items of type 1 that refer to this id are removed along with the type
                // row.
                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilteritems WHERE type = 1 AND itemid = @p1", DB.NewDBParameter("@p1", id));

                // Assignment exclusions of type 3 that name the deleted type are removed.
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=3", DB.NewDBParameter("@p1", id));

                // ToList enumerates the deferred query once. Each template and closing rule that
                // had been linked to the deleted type is then refreshed through its controller
                // after the link rows changed.
                var templateIds = templatesOfTypeId.ToList();
                foreach (var template in templateIds)
                {
                    EmailTemplateController.UpdateEmailTemplate(template.Key);
                }

                var autoCloseIds = autoCloseRulesOfTypeId.ToList();
                foreach (var autoClose in autoCloseIds)
                {
                    AutomaticClosingRuleController.UpdateAutomaticClosingRule(autoClose.Key);
                }

                // Uses the name captured at the start, since the type row is already gone.
                // DeleteTicketType runs last, after all database changes.
                LoggingController.InsertLogItem(Enums.LogType.Delete, "Deleted ticket type: " + tt.Name + ". (Ticket types)", tt.Name, User.Current());
                TicketTypeController.DeleteTicketType(id);
            }
            catch (Exception ex)
            {
                // Same rule as when adding: only exceptions other than CustomException are written
                // to the error file.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                REC.Error = true;
                REC.Emsg = ex.Message;
            }
            // On error the JSON carries the message and, for conflicts, the conflicting template
            // and closing rule ids.
            page.Response.Write(REC.GetJson());
        }
    }
}
