/*
 * Handles admin requests that change ticket configuration: a ticket type's set of custom fields,
 * the ticket states (edit, color, add, delete) and priority names. Each method reads its input
 * from the current HttpContext request and writes through DB. It then calls the matching
 * controller's update method with the changed id, logs the change through LoggingController and
 * writes a result to the response. Most methods answer with a JsReturnObject as JSON: AddedRows
 * carries the new value on success and the original value on failure. SaveTypeCustomFields and
 * EditStateColor write plain text or HTML instead. Deleting a state checks cached states, email
 * templates and automatic closing rules for conflicts before moving every reference to a
 * replacement state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using System.Data;
using GARTATRO.Controllers;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;
using ag.O;
using ag.O.Extensions;
using HtmlAgilityPack;
namespace GARTATRO.CF
{
    public static partial class TicketContentActions
    {
        /// <summary>
        /// Modifications to or deletion of a customfield type
        /// </summary>
        private static void SaveTypeCustomFields()
        {
            // The whole request is handled inside one try. Any parse, cast or database error stops
            // processing, and its message text is written as the response with no JSON wrapper.
            HttpContext context = HttpContext.Current;
            try
            {
                // fieldsJSON maps a client key to a property bag. Each bag must carry selected as
                // a JSON boolean and id and order as values int.Parse accepts. It carries a
                // non-null typefieldid only for rows that already exist in
                // htbltickettypecustomfield for this type.
                int typeid = int.Parse(context.Request["id"]);
                //add new fields
                Dictionary<string, Dictionary<string, Object>> fields = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Object>>>(context.Request["fieldsJSON"]);

                // The existing rows are loaded once and used by both passes. The first pass
                // removes rows the client no longer selects, and the second matches submitted
                // entries back to them.
                DataTable existing = DB.ExecuteDataset("SELECT * FROM htbltickettypecustomfield WHERE tickettypeid = @typeid",
                                                       DB.NewDBParameter("@typeid", typeid));

                foreach (DataRow customField in existing.Rows)
                {
                    // An existing row survives only when a selected entry's typefieldid equals its
                    // tickettypecustomfieldid, so unselected entries and new entries never match.
                    // For example, with rows 10 and 11 and the client sending 10 selected and 11
                    // unselected, row 11 is deleted. SingleOrDefault throws if two selected
                    // entries name the same typefieldid, which ends the save.
                    var cfield = fields.Where(row => ((row.Value.ContainsKey("typefieldid") && row.Value["typefieldid"] != null && (bool)row.Value["selected"])))
                             .SingleOrDefault(row => int.Parse(row.Value["typefieldid"].ToString()) == (int)customField["tickettypecustomfieldid"]);

                    //cfield not found so delete it.
                    if (cfield.Equals(default(KeyValuePair<string, Dictionary<string, Object>>)))
                        DB.ExecuteNonQuery("DELETE FROM htbltickettypecustomfield WHERE tickettypecustomfieldid=@fieldid",
                                           DB.NewDBParameter("@fieldid", customField["tickettypecustomfieldid"]));
                }


                // Second pass: only selected entries are written. An entry without typefieldid
                // becomes a new row, and one with typefieldid updates its row; unselected entries
                // were handled by the deletion pass.
                foreach (string customField in fields.Keys)
                {
                    if ((bool)fields[customField]["selected"])
                    {
                        if (!fields[customField].Keys.Contains("typefieldid") || fields[customField]["typefieldid"] == null)
                        {
                            // newid receives the generated tickettypecustomfieldid. The link
                            // insert below uses it as fieldid, so links point at the per-type row,
                            // just as the update path uses typefieldid.
                            int newid;
                            DB.ExecuteInsert("INSERT INTO htbltickettypecustomfield (tickettypeid,fieldid,orderindex,agentonly,requiredoncreation,requiredonclosing,linked, collapsed) VALUES (@p1,@p2,@p3,@p4,@p5,@p6,@p7, @p8)", out newid,
                                     DB.NewDBParameter("@p1", typeid), DB.NewDBParameter("@p2", int.Parse(fields[customField]["id"].ToString())),
                                     DB.NewDBParameter("@p3", int.Parse(fields[customField]["order"].ToString())), DB.NewDBParameter("@p4", fields[customField]["agentsOnly"]),
                                     DB.NewDBParameter("@p5", fields[customField]["required"]), DB.NewDBParameter("@p6", fields[customField]["requiredOnClosing"]),
                                     DB.NewDBParameter("@p7", fields[customField]["linked"]), DB.NewDBParameter("@p8", fields[customField]["collapsed"]));


                            //new child dependant field
                            if (fields[customField]["parentvalueid"] != null)
                            {
                                int add;
                                // For parentvalueid and parentid, only the text after the first
                                // underscore is stored. For example, "v_42" stores 42, and a value
                                // without an underscore makes the index throw and ends the
                                // request. sortorder reuses the entry's order.
                                DB.ExecuteInsert(
                                    @"INSERT INTO [htblcustomfieldvaluelinks] (fieldid, fieldvalueid, sortorder, parentfieldid) VALUES (@fieldid, @fieldvalueid, @sortorder,@parentfieldid)", out add,
                                    DB.NewDBParameter("@fieldid", newid), DB.NewDBParameter("@fieldvalueid", (fields[customField]["parentvalueid"].ToString().Split('_'))[1]),
                                    DB.NewDBParameter("@sortorder", fields[customField]["order"]), DB.NewDBParameter("@parentfieldid", (fields[customField]["parentid"].ToString().Split('_'))[1]));
                            }
                        }

                        else
                        {//existing fields
                            //update it if it was alread there.
                            var existingField =
                                existing.AsEnumerable()
                                .SingleOrDefault(row => row["tickettypecustomfieldid"].ToString() == fields[customField]["typefieldid"].ToString());

                            // A typefieldid that is not among this type's rows is skipped, so an
                            // entry cannot rewrite a row of another ticket type.
                            if (existingField != null)
                            {
                                //clear any possibly removed links 
                                DB.ExecuteNonQuery("DELETE FROM htblcustomfieldvaluelinks WHERE fieldid = @fieldid", DB.NewDBParameter("@fieldid", fields[customField]["typefieldid"]));

                                // Every column, including tickettypeid and fieldid, is rewritten
                                // from the submitted values; only the row's identity is kept.
                                DB.ExecuteNonQuery("UPDATE htbltickettypecustomfield SET tickettypeid = @p1,fieldid=@p2,orderindex=@p3,agentonly=@p4,requiredoncreation=@p5," +
                                                   "requiredonclosing=@p6,linked=@p7,collapsed=@p8 WHERE tickettypecustomfieldid = @fieldid",
                                    DB.NewDBParameter("@p1", typeid), DB.NewDBParameter("@p2", int.Parse(fields[customField]["id"].ToString())),
                                    DB.NewDBParameter("@p3", int.Parse(fields[customField]["order"].ToString())), DB.NewDBParameter("@p4", fields[customField]["agentsOnly"]),
                                    DB.NewDBParameter("@p5", fields[customField]["required"]), DB.NewDBParameter("@p6", fields[customField]["requiredOnClosing"]),
                                    DB.NewDBParameter("@p7", fields[customField]["linked"]), DB.NewDBParameter("@p8", fields[customField]["collapsed"]),
                                    DB.NewDBParameter("@fieldid", fields[customField]["typefieldid"].ToString()));

                                // All links of this row were deleted just above, so this insert
                                // leaves at most one link per request. An entry whose
                                // parentvalueid is null ends up with none.
                                if (fields[customField]["parentvalueid"] != null)
                                {
                                    int add;
                                    DB.ExecuteInsert(@"INSERT INTO [htblcustomfieldvaluelinks] (fieldid, fieldvalueid, sortorder, parentfieldid) VALUES (@fieldid, @fieldvalueid, @sortorder,@parentfieldid)", out add,
                                        DB.NewDBParameter("@fieldid", fields[customField]["typefieldid"]),
                                        DB.NewDBParameter("@fieldvalueid", (fields[customField]["parentvalueid"].ToString().Split('_'))[1]),
                                        DB.NewDBParameter("@sortorder", fields[customField]["order"]), DB.NewDBParameter("@parentfieldid", (fields[customField]["parentid"].ToString().Split('_'))[1]));
                                }
                            }
                        }
                    }
                }

                // The type name is read only for the log text.
                string name = (string)DB.ExecuteScalar("Select typename from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", typeid));

                //log the event

                LoggingController.InsertLogItem(1, "Altered custom fields of ticket type: " + name + ". (Ticket types)", User.Current());

                //return the ticket type list.
                context.Response.Write("<a title='Alter Custom Fields' href='#' class='btn typefields' style='margin: 0px 3px;  padding: 2px 8px;width: 129px'><img src='/images/customfields.png' style='margin-right: 5px;'>Alter Custom Fields</a>");
                // UpdateTicketType is called with the type id after all rows are saved and the
                // button markup for the client has been written.
                GARTATRO.Controllers.TicketTypeController.UpdateTicketType(typeid);
            }
            catch (Exception ex)
            {
                context.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Edits a ticket state
        /// </summary>
        private static void EditTicketState()
        {
            // The Page is taken from the current handler only to reach Response. The cast throws
            // if the handler is not a Page.
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // jsReturnObject is written at the end on both success and failure, so the client
            // always receives JSON from this method.
            JsReturnObject jsReturnObject = new JsReturnObject();

            try
            {
                int ticketstateid = int.Parse(context.Request["ticketstateid"]);
                // Each of description and statename falls back to value when its own field is
                // absent. A request that carries neither therefore sets both columns to the same
                // value.
                string description = context.Request["description"] ?? context.Request["value"];
                string statename = context.Request["statename"] ?? context.Request["value"];

                DB.ExecuteNonQuery("UPDATE htblticketstates SET statename=@p1, description=@p3 WHERE ticketstateid=@p2",
                                   DB.NewDBParameter("@p1", statename), DB.NewDBParameter("@p2", ticketstateid), DB.NewDBParameter("@p3", description));

                // On success AddedRows echoes the submitted value. On failure the catch echoes
                // originalvalue instead, so the client can show the value the cell should hold.
                jsReturnObject.AddedRows.Add(new[] { context.Request["value"] });

                // UpdateState runs after the database write, with the same id.
                StateController.UpdateState(ticketstateid);
                // Without statename the log title uses originalvalue, otherwise the submitted
                // statename. Both variants record originalvalue and value as before and after.
                if (context.Request["statename"] == null)
                {
                    LoggingController.InsertLogItem(1, "Altered ticket state: '" + context.Request["originalvalue"] + "'. (Ticket states)", context.Request["originalvalue"], context.Request["value"], User.Current());
                }
                else
                {
                    LoggingController.InsertLogItem(1, "Altered ticket state: '" + context.Request["statename"] + "'. (Ticket states)", context.Request["originalvalue"], context.Request["value"], User.Current());
                }
            }
            catch (Exception ex)
            {
                // The type check is exact: only CustomException itself, thrown in this class for
                // messages meant for the user, is kept out of the error file. Subclasses and all
                // other exceptions are logged there, and Emsg carries the message in every case.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }
            p.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Sets one state's color and answers with the plain text ok, or the exception message,
        /// instead of JSON.
        /// </summary>
        private static void EditStateColor()
        {
            HttpContext context = HttpContext.Current;
            Page p = (Page)HttpContext.Current.Handler;
            //the target ticket state id
            int ticketstateid = int.Parse(context.Request["id"]);
            //color in hex format
            string newcolor = context.Request["color"];

            // The id is parsed before this try, so a missing or non-numeric id throws out of the
            // method instead of being written as a message.
            try
            {
                // The old color is read before the update so the log can record both old and new
                // values.
                string oldcolor = (string)DB.ExecuteScalar("Select color from htblticketstates WHERE ticketstateid=@p2", DB.NewDBParameter("@p2", ticketstateid));

                DB.ExecuteNonQuery("UPDATE htblticketstates SET color=@p1 WHERE ticketstateid=@p2", DB.NewDBParameter("@p1", newcolor), DB.NewDBParameter("@p2", ticketstateid));
                // ok is written as soon as the update succeeds; UpdateState and logging come after
                // it.
                p.Response.Write("ok");

                StateController.UpdateState(ticketstateid);

                LoggingController.InsertLogItem(1, "Altered state color. (Ticket states)", oldcolor, newcolor, User.Current());
            }
            catch (Exception ex)
            {
                p.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Adds a new ticket state
        /// </summary>
        private static void AddTicketState()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string statename = context.Request["statename"];
            JsReturnObject jsReturnObject = new JsReturnObject();

            try
            {
                string color = context.Request["color"];
                string description = context.Request["description"];
                // Only the string on, as an HTML checkbox submits it, counts as checked. A missing
                // field gives 0.
                int trackaswork = context.Request["trackaswork"] == "on" ? 1 : 0;

                // Nothing is inserted unless statename is non-empty and the checksum matches
                // statename followed by description. When a check fails, the method still writes a
                // JsReturnObject with no rows and no error set.
                if (statename != "" && General.ValidChecksum(context.Request["chksm"], statename + description))
                {
                    // States are read before the insert, so the select list built below offers
                    // only states that existed before, never the new one.
                    DataTable ticketStates = DB.ExecuteDataset("SELECT * FROM htblticketstates ORDER BY sortorder ASC");

                    //get id for new ticketstate
                    int ticketstateid = 0;
                    // The new id is one past the current maximum: ids 1, 2 and 5 give 6. On an
                    // empty table MAX yields no number, TryParse fails and leaves 0, so the first
                    // state gets id 1.
                    int.TryParse(DB.ExecuteDataset("SELECT Max(ticketstateid) FROM htblticketstates").Rows[0][0].ToString(), out ticketstateid);
                    ticketstateid += 1;

                    int sortOrder = 0;
                    // Sort order is also the maximum plus one, placing the new state last. On an
                    // empty table the parse throws, the empty catch keeps 0, and the state gets
                    // sortorder 1.
                    try
                    {
                        sortOrder = int.Parse(DB.ExecuteScalar("SELECT MAX(sortorder) FROM htblticketstates").ToString());
                    }
                    catch { }

                    sortOrder++;

                    DB.ExecuteNonQuery("INSERT INTO htblticketstates(ticketstateid, statename, color, description, trackaswork, sortorder) VALUES(@p1,@p2,@p3,@p4,@p5,@p6)",
                     DB.NewDBParameter("@p1", ticketstateid), DB.NewDBParameter("@p2", statename), DB.NewDBParameter("@p3", color), DB.NewDBParameter("@p4", description),
                     DB.NewDBParameter("@p5", trackaswork), DB.NewDBParameter("@p6", sortOrder));

                    // The first option, value 0, stands for no state chosen; one option follows
                    // per earlier state, with its name HTML-encoded.
                    string amodal = "<select autocomplete=\"off\" name=\"differentstate\" title=\"differentstate\" style=\"width: 100%;\"><option value=\"0\">None selected...</option>";

                    foreach (DataRow dr in ticketStates.Rows)
                    {
                        amodal += "<option value=\"" + dr["ticketstateid"] + "\">" + HttpUtility.HtmlEncode(dr["statename"].ToString()) + "</option>";
                    }
                    amodal += "</select>";

                    // The cells follow the client grid's column order, ending with the sort order.
                    // The user-supplied name, color and description are HTML-encoded before going
                    // into markup.
                    string[] addedrow =
                        {ticketstateid.ToString(),
                         "<img alt=\"\" src=\"" + General.PathPrefix() + "images/Performanceinfo.png\"/>",
                         HttpUtility.HtmlEncode(statename),
                         "<input type=\"text\" data-type=\"statecolor\" data-id=\"" + ticketstateid + "\" class=\"colorSelect stylish\" style=\"background-color: " + HttpUtility.HtmlEncode(color) + "\"/>",
                         HttpUtility.HtmlEncode(description),
                         "<input type=\"radio\" name=\"statedefault\" class=\"statedefault\" title=\"statedefault\"/>",
                         "<input type=\"radio\" name=\"clientreplies\" class=\"clientreplies\" title=\"clientreplies\"/>",
                         "<input type=\"checkbox\" name=\"statework\" title=\"statework\" " + (trackaswork == 1 ? "checked=\"checked\"" : "") + "/>",
                         amodal,
                         "<a href=\"#\" class=\"down\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_down.png\" /></a><a href=\"#\" class=\"up\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_up.png\" /></a>",
                         "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"ticketstate\" data-id=\"" + ticketstateid + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>",
                         sortOrder.ToString()
                        };

                    jsReturnObject.AddedRows.Add(addedrow);

                    // UpdateState is called with the new id only after the insert has succeeded.
                    StateController.UpdateState(ticketstateid);

                    LoggingController.InsertLogItem(2, "Added ticket state: " + statename + ". (Ticket states)", statename, User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }

            // Clear drops anything already buffered, so the body holds only the JSON.
            p.Response.Clear();
            p.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Deletes a ticket state
        /// </summary>
        private static void DelTicketState()
        {
            Page p = (Page)HttpContext.Current.Handler;
            // id is the state to delete, and newid is the state that takes over its tickets,
            // template links, closing rule links and special rule actions. Both are parsed outside
            // the try, so bad input throws out of the method.
            int id = int.Parse(HttpContext.Current.Request["id"]);
            int newid = int.Parse(HttpContext.Current.Request["newid"]);

            //the result of this method call
            JsReturnObject jsReturnObject = new JsReturnObject();

            // These lists split the affected email templates and automatic closing rules into
            // those that block the delete and those whose link moves to newid.
            List<int> updateTemplateList = new List<int>();
            List<int> conflictedTemplateList = new List<int>();
            List<int> updateAutoCloseList = new List<int>();
            List<int> conflictedAutoCloseList = new List<int>();

            try
            {
                // The checks use cached data. Deleting is refused for the default state and for
                // any state that another state names as its ReplacementID.
                State state = StateController.GetCachedState(id);

                if (state.IsDefault)
                {
                    throw new CustomException("Cannot delete the default state.", "");
                }

                if (StateController.GetCachedStates().Any(x => x.Value.ReplacementID == id))
                {
                    throw new CustomException("Cannot delete the state which is set when a user replies.", "");
                }

                var oldTemplates = EmailTemplateController.GetCachedEmailTemplates();

                // These queries are deferred and run against the cached collections each time they
                // are enumerated.
                var templatesWithOldState = from x in oldTemplates
                                            where x.Value.TicketStates.Any(y => y.StateID == id)
                                            select x;

                var templateLinks = from x in oldTemplates
                                    where x.Value.TicketStates.Any(y => y.StateID == newid)
                                    select x;

                // A template conflicts when it is on the old state and a different template with
                // the same ReplyType is already on newid. For example, template 3 (reply type A)
                // on id and template 8 (reply type A) on newid make 3 a conflict; if 8 had reply
                // type B, template 3 would move instead.
                conflictedTemplateList = (from x in templatesWithOldState where templateLinks.Any(y => y.Value.ReplyType == x.Value.ReplyType && y.Value.TemplateID != x.Value.TemplateID) select x.Value.TemplateID).ToList();

                //get list of templates affected by the change but not in conflict
                if (!conflictedTemplateList.ListAny())
                {
                    // With no conflicts, templates on the old state move to newid unless they are
                    // already linked to it, which prevents a duplicate link row. A template on
                    // both states is left out here and only loses its old link below.
                    updateTemplateList = (from x in templatesWithOldState where templateLinks.All(y => y.Value.TemplateID != x.Value.TemplateID) select x.Value.TemplateID).ToList();
                }

                //same thing for auto-close
                var oldAutoClose = AutomaticClosingRuleController.GetCachedAutomaticClosingRules();
                var oldAutoCloseWithOldState = from x in oldAutoClose
                                               where x.Value.TicketStates.Any(y => y.StateID == id)
                                               select x;

                var autoCloseLinks = from x in oldAutoClose
                                     where x.Value.TicketStates.Any(y => y.StateID == newid)
                                     select x;

                // Closing rules have no reply type, so any rule on the old state conflicts as soon
                // as a different rule is already on newid.
                conflictedAutoCloseList = (from x in oldAutoCloseWithOldState where autoCloseLinks.Any(y => y.Value.AutoCloseID != x.Value.AutoCloseID) select x.Value.AutoCloseID).ToList();

                //get list of auto close rules affected by the change but not in conflict
                if (!conflictedAutoCloseList.ListAny())
                {
                    updateAutoCloseList = (from x in oldAutoCloseWithOldState where autoCloseLinks.All(y => y.Value.AutoCloseID != x.Value.AutoCloseID) select x.Value.AutoCloseID).ToList();
                }

                //throw exception if conflicts were found.
                if (conflictedTemplateList.ListAny() || conflictedAutoCloseList.ListAny())
                {
                    // The conflict ids go into ReturnValues before the throw, and the catch keeps
                    // them. The client therefore gets both the message and the templates and rules
                    // to fix.
                    jsReturnObject.ReturnValues["templateConflicts"] = conflictedTemplateList;
                    jsReturnObject.ReturnValues["autoCloseConflicts"] = conflictedAutoCloseList;

                    throw new CustomException("Some configuration conflicted while trying to change the ticket state. Please remove the ticket state you're trying to delete from this configuration first.", "");
                }

                //modify email templates
                foreach (int templateid in updateTemplateList)
                {
                    // New links are inserted before the old ones are deleted. The delete then
                    // removes every link to id, including those of templates that were left out
                    // above.
                    DB.ExecuteNonQuery("INSERT htblemailtemplatesticketstates (templateid, ticketstateid) VALUES (@templateid, @ticketstateid)",
                        DB.NewDBParameter("@templateid", templateid), DB.NewDBParameter("@ticketstateid", newid));
                }

                DB.ExecuteNonQuery("DELETE FROM htblemailtemplatesticketstates WHERE ticketstateid = @ticketstateid", DB.NewDBParameter("@ticketstateid", id));

                //same thing with auto close rules
                foreach (int autocloseid in updateAutoCloseList)
                {
                    DB.ExecuteNonQuery("INSERT htblautomaticcloseticketstates (autocloseid, ticketstateid) VALUES (@autocloseid, @ticketstateid)",
                        DB.NewDBParameter("@autocloseid", autocloseid), DB.NewDBParameter("@ticketstateid", newid));
                }

                DB.ExecuteNonQuery("DELETE FROM htblautomaticcloseticketstates WHERE ticketstateid = @ticketstateid", DB.NewDBParameter("@ticketstateid", id));

                //update special rules connected to this state.
                DB.ExecuteNonQuery("UPDATE htblspecialrulesactions SET typeid = @p1 WHERE type = 2 AND typeid = @p2",
                                   DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));

                //Update tickets (exit states in tickets contain non existent state id)
                DB.ExecuteNonQuery("UPDATE htblticket SET ticketstateid = @newid WHERE ticketstateid = @id",
                                   DB.NewDBParameter("@id", id), DB.NewDBParameter("@newid", newid));

                //Delete state
                DB.ExecuteNonQuery("DELETE FROM htblticketstates WHERE ticketstateid=@p1", DB.NewDBParameter("@p1", id));
                // The exclusion and filter rows tied to the state id are removed after the state
                // row itself.
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=4", DB.NewDBParameter("@p1", id));
                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilteritems WHERE type = 0 AND itemid = @p1", DB.NewDBParameter("@p1", id));

                // ToList fixes the set of affected templates before any UpdateEmailTemplate call.
                // Every template that was on the old state is then updated by key, including those
                // that only lost their link.
                foreach (var template in templatesWithOldState.ToList())
                {
                    //cache template again
                    EmailTemplateController.UpdateEmailTemplate(template.Key);
                }


                // Each closing rule that was on the old state is updated by key, in the same way
                // as the templates.
                foreach (var autoclose in oldAutoCloseWithOldState.ToList())
                {
                    //cache auto close rules again
                    AutomaticClosingRuleController.UpdateAutomaticClosingRule(autoclose.Key);
                }

                // Both ids are returned so the client knows which state was removed and which one
                // replaced it.
                jsReturnObject.ReturnValues["oldid"] = id;
                jsReturnObject.ReturnValues["newid"] = newid;

                //log the event
                LoggingController.InsertLogItem(3, "Deleted ticket state: '" + state.Name + "'. (Ticket states)", state.Name, User.Current());
                // state.Name was read from the cache before any change, so the log still has the
                // name; DeleteState with the old id is the last step.
                StateController.DeleteState(id);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
            }
            p.Response.Clear();
            p.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Edits ticket priority
        /// </summary>
        private static void EditPriority()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            JsReturnObject jsReturnObject = new JsReturnObject();

            try
            {
                // priority carries the priority id. The new name comes from name when present,
                // otherwise from value, as the comment below explains.
                int priorityid = int.Parse(context.Request["priority"]);
                //editableGrid uses name to look for the "value" attribute.
                //editables however use the element name as the value
                //so we use elementname as it is the most consistent method of using it.
                string priorityName = context.Request["name"] ?? context.Request["value"];

                DB.ExecuteNonQuery("UPDATE htblpriorities SET name=@p1 WHERE priority=@p2", DB.NewDBParameter("@p1", priorityName), DB.NewDBParameter("@p2", priorityid));

                // As with states, AddedRows echoes value on success and originalvalue on failure.
                jsReturnObject.AddedRows.Add(new[] { context.Request["value"] });

                GARTATRO.Controllers.PriorityController.UpdatePriority(priorityid);
                // UpdatePriority runs after the rename. The log title always uses originalvalue
                // and records originalvalue and value as before and after.
                LoggingController.InsertLogItem(1, "Altered ticket priority: '" + context.Request["originalvalue"] + "'. (Ticket priorities)", context.Request["originalvalue"], context.Request["value"], User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }

            p.Response.Write(jsReturnObject.GetJson());
        }
    }
}
