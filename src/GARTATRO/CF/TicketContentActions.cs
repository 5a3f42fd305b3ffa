/*
 * Serves the helpdesk configuration screen's requests for teams, ticket types, states, priorities,
 * custom fields, templates and sources. Load first runs the EditConfiguration permission check and
 * gathers the .png icon names. It then dispatches on the "action" request value to one handler.
 * Each handler reads its inputs from HttpContext.Current.Request and changes the htbl tables
 * through DB. Where shown, handlers refresh the team or ticket-type caches, write a log entry, and
 * write the result into the current page's Response, usually as JsReturnObject JSON. Results reach
 * the caller either in that response body or through Load's ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using ActiveQueryBuilder.Web.Server;
using HtmlAgilityPack;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;

namespace GARTATRO.CF
{
    public static partial class TicketContentActions 
    {
        /// <summary>
        /// Entry point for every configuration action. icons and returnList are always replaced
        /// with new lists, even when no action matches. DsCustomFields and CustomFieldTypes are
        /// assigned only for "getCustomFields", and returnList is filled only by the removal
        /// prechecks.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref List<string> icons, ref DataTable DsCustomFields, 
            ref DataTable CustomFieldTypes, ref List<object> returnList)
        {
            HttpContext currentContext = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            // Runs before any file or database work, so every action in the switch below comes
            // after this EditConfiguration check.
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            returnList = new List<object>();
            icons = new List<string>();
            // MapPath turns the app-relative folder into a physical path. The resulting list feeds
            // AddTicketType and AddTicketSource as well as the ref parameter.
            DirectoryInfo dir = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/helpdesk/icons"));
            foreach (FileInfo file in dir.GetFiles())
            {
                // The comparison is ordinal and case-sensitive, so a file named "x.PNG" is not
                // listed.
                if (file.Extension ==".png")
                {
                    icons.Add(file.Name);
                }
            }
            // A missing or unknown action matches no case, so nothing is dispatched and no
            // response body is written here.
            switch (currentContext.Request["action"])
            {
                case "tblteams":
                    EditTeam();
                    break;
                case "teamcolor":
                    EditTeamColor();
                    break;
                // Add actions run only on postback, so a plain request with this action does
                // nothing.
                case "addteam":
                    if (page.IsPostBack)
                        AddTeam();
                    break;
                // Removal uses two requests. The first (non-postback) one runs the precheck, which
                // fills returnList for the page to show. The postback then performs the delete.
                case "delteam":
                    if (page.IsPostBack)
                        DeleteTeam();
                    else
                        TeamRemovalPrecheck(ref returnList);
                    break;
                case "alterteamstypes":
                    if (page.IsPostBack)
                        AlterTeamTypes();
                    break;
                case "tbltickettypes":
                    EditTicketType();
                    break;
                case "SELECTtbltickettypes":
                    // Only the first present parameter is honoured, in the order listed. For
                    // example, a request carrying both "icon" and "defagent" only changes the
                    // icon. With none of them present, the default note type is edited.
                    if (currentContext.Request["icon"] != null)
                        EditTypeIcon();
                    else if (currentContext.Request["defagent"] != null)
                        EditDefaultAgent();
                    else if (currentContext.Request["showdifferenttype"] != null)
                        DifferentType();
                    else if (currentContext.Request["agentteam"] != null)
                        DifferentTeam();
                    else if (currentContext.Request["initialdescription"] != null)
                        InitialDescription();
                    else if (currentContext.Request["extraticketoptions"] != null)
                        ExtraTicketOptions();
                    else
                        EditDefaultNoteType();
                    break;
                case "addtickettype":
                    if (page.IsPostBack)
                        AddTicketType(icons);
                    break;
                case "deltickettype":
                    if (page.IsPostBack)
                        DelTicketType();
                    else
                        TypeRemovalPrecheck(ref returnList);
                    break;
                case "altertypecustomfields":
                    if (page.IsPostBack)
                        SaveTypeCustomFields();
                    break;
                case "CHKtbltickettypes":
                    TypeEnabling();
                    break;
                case "typeteamchange":
                    TypeTeamChange();
                    break;
                case "tblticketstates":
                    EditTicketState();
                    break;
                case "statecolor":
                    EditStateColor();
                    break;
                case "addticketstate":
                    if (page.IsPostBack)
                        AddTicketState();
                    break;
                case "delticketstate":
                    if (page.IsPostBack)
                        DelTicketState();
                    else
                        StateRemovalPrecheck(ref returnList);
                    break;
                case "CHKtblticketstates":
                    StateChks();
                    break;
                case "statesortchange":
                    StateSortChange();
                    break;
                case "SELECTtblticketstates":
                    DifferentState();
                    break;
                case "tblpriorities":
                    EditPriority();
                    break;
                case "prioritycolor":
                    EditPriorityColor();
                    break;
                case "addpriority":
                    if (page.IsPostBack)
                        AddPriority();
                    break;
                case "delpriority":
                    if (page.IsPostBack)
                        DelPriority();
                    else
                        PriorityRemovalPrecheck(ref returnList);
                    break;
                case "prioritysortchange":
                    PrioritySortChange();
                    break;
                // The only action that assigns the two custom-field tables returned through Load's
                // ref parameters.
                case "getCustomFields":
                    GetCustomFields(ref DsCustomFields, ref CustomFieldTypes);
                    break;
                case "tblcustomfields":
                    EditCustomField();
                    // Clears the cached custom field data after the edit so later reads load the
                    // changed definitions from the database.
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "SELECTtblcustomfields":
                    EditCustomFieldType();
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "addcustomfield":
                    if (page.IsPostBack)
                        AddCustomField();
                    break;
                case "delcustomfield":
                    DelCustomField();
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "addvalues":
                    if (page.IsPostBack)
                        AddValues();
                    break;
                case "removevalue":
                    RemoveValue();
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "removefieldlink":
                    RemoveFieldLink();
                    break;
                case "reordervaluelinks":
                    ReorderValueLinks();
                    break;
                case "setcustomfieldcolor":
                    SetCustomFieldColor();
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "CHKtblcustomfields":
                    ShowCustomField();
                    break;
                case "editcustomfieldvaluetxt":
                    EditCustomFieldValueTxt();
                    HDCustomFieldController.ResetCustomFieldsCache();
                    break;
                case "testcustomfieldusage":
                    TestCustomFieldUsage();
                    break;
                // Calls the same handler as "altertypecustomfields" but without the postback
                // requirement.
                case "savetypecustomfields":
                    SaveTypeCustomFields();
                    break;
                case "tbltemplates":
                    EditTemplate();
                    break;
                case "changetemplatetext":
                    if (page.IsPostBack)
                        ChangeTemplateText();
                    break;
                case "addtemplate":
                    if (page.IsPostBack)
                        AddTemplate();
                    break;
                case "deltemplate":
                    DeleteTemplate();
                    break;
                case "addtemplatecategory":
                    if (page.IsPostBack)
                        AddTemplateCategory();
                    break;
                case "editcategories":
                    EditCategories();
                    break;
                case "delCat":
                    DeleteCategory();
                    break;
                case "addticketsource":
                    if (page.IsPostBack)
                        AddTicketSource(icons);
                    break;
                case "delsource":
                    if (page.IsPostBack)
                        DelSource();
                    else
                        SourceRemovalPrecheck(ref returnList);
                    break;
                case "tblticketsources":
                    EditSource();
                    break;
                case "SELECTtblticketsources":
                    EditSourceIcon();
                    break;
                case "setdefsource":
                    SetDefSource();
                    break;
                case "selectchange":
                    SelectChange();
                    break;
            }
        }
        /// <summary>
        /// Loads the custom fields with their link counts, and the list of field types, into the
        /// caller's tables.
        /// </summary>
        private static void GetCustomFields(ref DataTable DsCustomFields, ref DataTable CustomFieldTypes)
        {
            DsCustomFields = HDCustomFieldController.LoadCustomFieldsWithLinkCount();
            CustomFieldTypes = HDCustomFieldController.LoadCustomFieldTypes();
        }

        /// <summary>
        /// Renames a team. The order is: update the row, echo the new name, refresh the cached
        /// team, then log the old and new names. On any exception, the original value is echoed
        /// instead so the client can put the old text back. A missing or non-numeric teamid makes
        /// int.Parse throw inside the try, so it is reported the same way.
        /// </summary>
        private static void EditTeam()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            var returnObject = new JsReturnObject();
            try
            {
                int teamid = int.Parse(context.Request["teamid"]);
                string value = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE htblteams SET teamname=@p1 WHERE teamid=@p2", DB.NewDBParameter("@p1", value),
                    DB.NewDBParameter("@p2", teamid));
                returnObject.AddedRows.Add(new[] {context.Request["value"]});
                GARTATRO.Controllers.TeamController.UpdateTeam(teamid);
                LoggingController.InsertLogItem(1,
                    "Altered helpdesk team: " + context.Request["originalvalue"] + ". (Helpdesk teams)",
                    context.Request["originalvalue"], value, User.Current());
            }
            catch (Exception f)
            {
                // Exact type comparison: a CustomException is only reported to the client, while
                // any other exception type, including a class derived from CustomException, is
                // also written to the error log file.
                if (f.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(f, "");
                returnObject.Error = true;
                returnObject.Emsg = f.Message;
                returnObject.AddedRows.Add(new[] {context.Request["originalvalue"]});
            }
            // Unlike the colour and add handlers, the response is not cleared first, so the JSON
            // is appended to whatever the response already holds.
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Changes a team's colour and returns the team name with the new colour. The id is parsed
        /// before the try, so a missing or non-numeric id throws out of this method instead of
        /// producing a JSON error.
        /// </summary>
        private static void EditTeamColor()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            var returnObject = new JsReturnObject();
            int teamid = int.Parse(context.Request["id"]);
            string color = context.Request["color"];
            try
            {
                // The old colour is read before the update so the log entry can record both the
                // previous and the new value.
                string color1 = (string)
                                DB.ExecuteScalar("Select color from htblteams where teamid=@p2",
                                                 DB.NewDBParameter("@p2", teamid));
                string teamname =
                    DB.ExecuteScalar("SELECT teamname FROM htblteams WHERE teamid = @p1",
                                     DB.NewDBParameter("@p1", teamid)).ToString();
                DB.ExecuteNonQuery("UPDATE htblteams SET color=@p1 WHERE teamid=@p2", DB.NewDBParameter("@p1", color),
                    DB.NewDBParameter("@p2", teamid));
                returnObject.AddedRows.Add(new[] {teamname, color});
                GARTATRO.Controllers.TeamController.UpdateTeam(teamid);
                LoggingController.InsertLogItem(1, "Altered color of helpdesk team : " + teamname + ". (Helpdesk teams)", color1, color, User.Current());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(e, "");
                returnObject.Error = true;
                returnObject.Emsg = e.Message;
            }

            // Clear discards anything already buffered for the page, so the body is only the JSON
            // object.
            page.Response.Clear();
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Creates a team and links it to the chosen ticket types. When the name is empty or fails
        /// ValidChecksum against the "chksm" parameter, nothing is inserted. The response then has
        /// no error flag and no added row. A missing "typeids" parameter makes Split throw, which
        /// the catch turns into an error response.
        /// </summary>
        private static void AddTeam()
        {
            string typeNames;
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            var returnObject = new JsReturnObject();
            try
            {
                string newvalue = context.Request["teamname"];
                string color = context.Request["color"];
                // typeids is a comma list. For example, "3,7" gives ["3","7"], while an empty
                // string gives [""], which the check below treats as no types selected.
                var typeids = context.Request["typeids"].Split(',');
                typeNames = "";

                if (newvalue != "" && General.ValidChecksum(context.Request["chksm"], newvalue))
                {

                    // ExecuteInsert returns the new team's id through the out parameter, and that
                    // id is used for the type links and the returned row.
                    DB.ExecuteInsert("INSERT INTO htblteams(teamname, color) VALUES(@p1,@p2)", out int newTeamid, DB.NewDBParameter("@p1", newvalue), DB.NewDBParameter("@p2", color));
                    if (typeids[0] != "")
                    {
                        foreach (string typeid in typeids)
                        {
                            // Looks up each type's name for the display text. Rows[0] throws when
                            // the id matches no ticket type, and that exception ends up in the
                            // catch.
                            string typeName =
                                DB.ExecuteDataset("SELECT typename FROM htbltickettypes WHERE tickettypeid=@p1",
                                                  DB.NewDBParameter("@p1", typeid)).Rows[0][0].ToString();

                            // Builds a comma-separated display list. For example, types named
                            // "Hardware" then "Software" give "Hardware, Software".
                            if (typeNames != "")
                                typeNames += ", ";
                            typeNames += typeName;

                            DB.ExecuteNonQuery("INSERT htbltickettypeteams (teamid,tickettypeid) VALUES (@p1,@p2)",
                                               DB.NewDBParameter("@p1", newTeamid),
                                               DB.NewDBParameter("@p2", typeid));
                        }
                    }
                    
                    // The returned row is: team name, new id, a colour input whose style is
                    // attribute-encoded, the linked type names, and a translate link for the new
                    // team.
                    returnObject.AddedRows.Add(new[]
                                       {
                                           newvalue, newTeamid.ToString(),
                                           "<input type=\"text\" data-type=\"teamcolor\" data-id=\"" + newTeamid +
                                           "\" class=\"colorSelect stylish\" style=\"background-color: " + HttpUtility.HtmlAttributeEncode(color) +
                                           "\"/>", typeNames,
                                           "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"agentteam\" data-id=\"" +
                                           newTeamid + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() +
                                           "images/translate.png\" /></a>"
                                       });

                      // Refreshes the cache only after the type links are inserted, so the cached
                      // team is built after its links exist.
                      GARTATRO.Controllers.TeamController.UpdateTeam(newTeamid);
                }
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof (CustomException))
                    ErrorLogging.LogToFile(e, "");
                returnObject.Error = true;
                returnObject.Emsg = e.Message;
                returnObject.AddedRows.Add(new[] {context.Request["originalvalue"]});
            }
            page.Response.Clear();
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes team "id" and moves its work to team "newid". It refuses while agents still
        /// belong to the team, or when it is the only team left. Both checks run before any change
        /// is made. Special-rule actions of type 4, ticket-type links and ticket assignments are
        /// all repointed to newid. Then the team row, its type-2 assignment exclusions and its
        /// type-3 filter items are removed, the team is dropped from the cache, and the deletion is
        /// logged.
        /// </summary>
        private static void DeleteTeam()
        {
            var returnObject = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            try
            {
                var id = int.Parse(context.Request["id"]);
                var newid = int.Parse(context.Request["newid"]);
                var result = DB.ExecuteDataset("SELECT agentid FROM htblagentteam WHERE teamid=@p1",
                                               DB.NewDBParameter("@p1", id));
                if (result.Rows.Count > 0)
                    throw new CustomException("This team still has some agents.", "");
                // Counts all teams. A count of 1 means the team being deleted is the last one.
                if (DB.ExecuteDataset("SELECT teamid FROM  htblteams").Rows.Count == 1)
                    throw new CustomException("Unable to delete the last agent team", "");
                DB.ExecuteNonQuery("UPDATE htblspecialrulesactions SET typeid = @p1 WHERE type = 4 AND typeid = @p2",
                                   DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));
                
                // Update Teams Cache
                var sourceTeam = TeamController.GetCachedTeam(id);
                var destinationTeam = TeamController.GetCachedTeam(newid);
                // Merges the source team's cached ticket types into the destination, keyed by
                // TicketTypeID. A type both teams already share is overwritten rather than
                // duplicated. This mirrors the link update that follows.
                foreach (var ticketType in sourceTeam.TicketTypes.Values)
                {
                    destinationTeam.TicketTypes[ticketType.TicketTypeID] = ticketType;
                }

                DB.ExecuteNonQuery("UPDATE htbltickettypeteams SET teamid = @newteamid WHERE teamid = @teamid",
                                   DB.NewDBParameter("@teamid", id), DB.NewDBParameter("@newteamid", newid));
                
                // Returns both ids so the client can move or remove the affected rows.
                returnObject.ReturnValues["oldid"] = id;
                returnObject.ReturnValues["newid"] = newid;

                DB.ExecuteNonQuery("UPDATE htblticketteam SET teamid = @newteamid WHERE teamid = @teamid",
                                   DB.NewDBParameter("@teamid", id), DB.NewDBParameter("@newteamid", newid));
                              
                DB.ExecuteNonQuery("DELETE FROM htblteams WHERE teamid=@p1", DB.NewDBParameter("@p1",id));
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=2",
                                               DB.NewDBParameter("@p1", id));
                DB.ExecuteNonQuery(
                    "DELETE FROM htblcustomticketfilteritems WHERE type = 3 AND itemid = @p1",
                    DB.NewDBParameter("@p1", id));
                GARTATRO.Controllers.TeamController.DeleteTeam(id);
                LoggingController.InsertLogItem(3, "Deleted helpdesk team: '" + context.Request["teamname"] + "'. (Helpdesk teams)",
                                    context.Request["teamname"], User.Current());
            }
            catch (Exception f)
            {
                if (f.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(f, "");
                returnObject.Error = true;
                returnObject.Emsg = f.Message;
                returnObject.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Replaces a team's full set of ticket types. All existing links and cached types are
        /// removed first, then each listed id is linked again. An empty or whitespace "typeids"
        /// leaves the team with no types. The id is parsed and the cached team fetched before the
        /// try, so failures there are not returned as JSON.
        /// </summary>
        private static void AlterTeamTypes()
        {
            string typeNames;
            var returnObject = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            int id = int.Parse(context.Request["id"]);
            typeNames = "";
            var sourceTeam = TeamController.GetCachedTeam(id);

            try
            {
                DB.ExecuteNonQuery("DELETE FROM htbltickettypeteams WHERE teamid=@p1", DB.NewDBParameter("@p1", id));
                // Clears the cached dictionary to match the deleted rows, so it can be refilled in
                // step with the inserts below.
                sourceTeam.TicketTypes.Clear();

                if (!string.IsNullOrWhiteSpace(context.Request["typeids"]))
                {
                    // Parses the comma list into ints. For example, "2,5" gives [2,5]. A
                    // non-numeric entry makes int.Parse throw FormatException, which the catch
                    // reports.
                    var teamTypeIds =
                        context.Request["typeids"].Split(',').Select(int.Parse).ToList();

                    foreach (int typeid in teamTypeIds)
                    {
                        // The cached ticket type object is what gets stored in the team's
                        // dictionary, while the name shown to the user comes from the database
                        // row.
                        var ticketType = TicketTypeController.GetCachedTicketType(typeid);
                        string typeName =
                            DB.ExecuteDataset("SELECT typename FROM htbltickettypes WHERE tickettypeid=@p1",
                                              DB.NewDBParameter("@p1", typeid)).Rows[0][0].ToString();

                        if (typeNames != "")
                            typeNames += ", ";
                        typeNames += typeName;

                        DB.ExecuteNonQuery("INSERT htbltickettypeteams (teamid,tickettypeid) VALUES (@p1,@p2)",
                                               DB.NewDBParameter("@p1", id),
                                               DB.NewDBParameter("@p2", typeid));
                        // Dictionary.Add throws ArgumentException on a repeated key. With "2,2",
                        // the second 2 ends in the catch.
                        sourceTeam.TicketTypes.Add(typeid, ticketType);
                    }
                }

                // Returns only the joined type names, which the client shows in the team's types
                // column.
                returnObject.AddedRows.Add(new[]
                                           {
                                               typeNames
                                           });
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof (CustomException))
                    ErrorLogging.LogToFile(e, "");
                returnObject.Error = true;
                returnObject.Emsg = e.Message;
                returnObject.AddedRows.Add(new[] {context.Request["originalvalue"]});
            }
            page.Response.Clear();
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Renames a ticket type in the same way EditTeam renames a team. It updates the row,
        /// echoes the new name, refreshes the cached ticket type and logs the change. On failure it
        /// echoes the original value so the client can restore it.
        /// </summary>
        private static void EditTicketType()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            var returnObject = new JsReturnObject();
            try
            {
                var tickettypeid = int.Parse(context.Request["tickettypeid"]);
                string value = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET typename=@p1 WHERE tickettypeid=@p2",
                                   DB.NewDBParameter("@p1", value), DB.NewDBParameter("@p2", tickettypeid));
                returnObject.AddedRows.Add(new[] {context.Request["value"]});
                GARTATRO.Controllers.TicketTypeController.UpdateTicketType(tickettypeid);
                LoggingController.InsertLogItem(1,
                                    "Altered ticket type name '" + context.Request["originalvalue"] + "'. (Ticket types)",
                                    context.Request["originalvalue"], context.Request["value"], User.Current());
            }
            catch (Exception f)
            {
                if (f.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(f, "");
                returnObject.Error = true;
                returnObject.Emsg = f.Message;
                returnObject.AddedRows.Add(new[] {context.Request["originalvalue"]});
            }
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Sets a ticket type's icon file name and answers with plain text instead of JSON. The
        /// response is "ok" on success, or the exception message on failure. The id is parsed
        /// before the try, so a bad id throws out of the method.
        /// </summary>
        private static void EditTypeIcon()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page) HttpContext.Current.Handler;
            var tickettypeid = int.Parse(context.Request["tickettypeid"]);
            string icon = context.Request["icon"];
            try
            {
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET icon=@p1 WHERE tickettypeid=@p2",
                                   DB.NewDBParameter("@p1", icon), DB.NewDBParameter("@p2", tickettypeid));
                GARTATRO.Controllers.TicketTypeController.UpdateTicketType(tickettypeid);
                // "ok" is written before the log entry, so if logging throws, the exception
                // message is appended after "ok" in the same response.
                page.Response.Write("ok");
                LoggingController.InsertLogItem(1, "Altered 'Icon' in ticket types table. (Ticket types)",
                                                User.Current());
            }
            catch (Exception f)
            {
                page.Response.Write(f.Message);
            }
        }
    }
}
