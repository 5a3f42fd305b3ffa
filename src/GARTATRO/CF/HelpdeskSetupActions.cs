/*
 * Handles the AJAX requests sent by the helpdesk configuration page. Load checks the
 * EditConfiguration permission, reads the "action" parameter and calls one private static handler
 * for each action. Each handler reads its inputs from HttpContext.Current.Request and changes
 * tables such as htblsetup, htbldeadlines, htblscheduletypes, htblsla with its link tables, or
 * htblbusinesshours. It usually writes an entry through LoggingController and refreshes state held
 * by the controller classes or the Application object. Most handlers answer by writing a
 * JsReturnObject as JSON, with AddedRows holding values or HTML cells for the page and Error/Emsg
 * holding failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Data;
using System.Web.Script.Serialization;
using System.IO;
using GARTATRO.Exceptions;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;
using GARTATRO.WS;

namespace GARTATRO.CF
{
    /// <summary>
    /// Holds no instance state: apart from the empty constructor, every member is static and works
    /// off HttpContext.Current. Between requests, the handlers share only the database and the
    /// Application-level or controller-held caches.
    /// </summary>
    public class HelpdeskSetupActions
    {
        public HelpdeskSetupActions()
        {

        }

        /// <summary>
        /// Entry point with the signature of a page event handler; sender and e are not read. The
        /// permission check runs before any action is looked at, so every handler below runs only
        /// after CheckRoleRedirect has returned.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            // The action name is matched case-sensitively, so "SELECTtbldeadlines" and
            // "selecttbldeadlines" are different requests.
            string action = context.Request["action"];

            // With no action parameter nothing is dispatched and nothing is written to the
            // response, so the page renders normally.
            if (action != null)
            switch (action)
            {
                case "editsetting": EditSetting(); break;
                case "SELECTtbldeadlines": SELECTtbldeadlines(); break;
                case "tbldeadlines": EditDeadline(); break;
                // Cases guarded by IsPostBack do nothing on a plain GET and write no response
                // body. The same holds for action names not listed and for the empty action.
                case "adddeadline": if (pg.IsPostBack)AddDeadline(); break;
                case "deletedeadline": DeleteDeadline(); break;
                case "addshownrelations": if (pg.IsPostBack)AddShownRelations(); break;
                case "deletedisplayrelation": DeleteDisplayedRelations(); break;
                case "hideallrelations": HideAllRelations(); break;
                case "deleteexclusion": DeleteExclusion(); break;
                case "addexclusion": if (pg.IsPostBack)AddExclusion(); break;
                case "addagentexclusion": if (pg.IsPostBack)AddAgentExclusion(); break;
                case "addscheduletype": if (pg.IsPostBack)AddScheduleType(); break;
                case "deletescheduletype": if (pg.IsPostBack)DeleteScheduleType(); break;
                case "tblscheduletypes": ChangeScheduleName(); break;
                case "scheduletypecolor": ChangeScheduleColor(); break;
                case "CHKtblscheduletypes": CHKtblscheduletypes(); break;
                case "setscheduletypedefault": SetScheduletypeDefault(); break;
                case "addsla": if (pg.IsPostBack)AddSLA(); break;
                case "deletesla": DeleteSLA(); break;
                case "tblslas": EditSLAName(); break;
                case "editslatimes": EditSLATimes(); break;
                case "editslatypes": EditSLATypes(); break;
                case "editslaprios": EditSLAPriorities(); break;
                case "editslasources": EditSLASources(); break;
                case "delslaclient": DelSLAClient(); break;
                case "addslaclient": AddSLAClient(); break;
                case "editslacompanies": EditSLACompanies(); break;
                case "editsladeps": EditSLADepartments(); break;
                case "SELECTtblslas": ChangeSLAHours(); break;
                case "slasort": SLASort(); break;
                case "setbusinesshours": SetBusinessHours(); break;
                case "CHKtblslas": SLAEnable(); break;
                case "editshortcut": EditShortcut(); break;
                case "deletedemotickets": DeleteDemoTickets(); break;
                // An empty action is accepted explicitly and does nothing, like an unknown one.
                case "": break;
            }
        }

        /// <summary>
        /// Saves one general setting chosen by the "field" parameter into the single-row table
        /// htblsetup or htblemailsetup. It logs the change, refreshes the cached setup and echoes
        /// the submitted JSON back in AddedRows. Request "type" 2 marks a checkbox and 1 with field
        /// ticketshover marks the hover radio buttons; every other request takes the generic text
        /// path.
        /// </summary>
        private static void EditSetting()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            try
            {
                string field = context.Request["field"];
                JavaScriptSerializer js = new JavaScriptSerializer();
                // "value" holds a JSON object keyed by field name. For example, field
                // "maxkbarticles" with value {"maxkbarticles":"25"} gives dict[field] = "25".
                var dict = js.Deserialize<Dictionary<string, string>>(context.Request["value"]);
                // The dictionary indexer throws KeyNotFoundException when the JSON lacks the
                // field. That happens before the name check, and the exception is caught below and
                // written to the error log.
                object value = dict[field];

                // The field name is concatenated into the SQL text of the queries below, so it
                // must consist only of word characters before any query runs.
                if (!Regex.IsMatch(field, @"^\w+$"))
                    throw new CustomException("Invalid field.", "");

                // For checkboxes the browser value "on" becomes true, and any other value becomes
                // false.
                if (context.Request["type"] == "2")
                    value = value.ToString() == "on";

                // When the raw string parses as an integer, the int replaces the string or bool
                // value; for "25" the column receives 25. TryParse leaves converted at 0 when
                // parsing fails, and the ticketshover branch uses converted directly.
                int converted;
                if (int.TryParse(dict[field], out converted))
                    value = converted;

                // Only these three fields live in htblemailsetup; every other field name is read
                // and written in htblsetup.
                string tbl = "htblsetup";
                if (field == "interfacelinks" || field == "interfacelinkhostname" || field == "allowkblinks")
                    tbl = "htblemailsetup";
                string description = context.Request["description"];
                
                // Logging
                if (context.Request["type"] == "2")/*checkbox*/
                {
                    // The old value is read before the update so the log entry can show old and
                    // new state.
                    bool prev = (bool)DB.ExecuteScalar("Select " + field + " from " + tbl, new IDbDataParameter[] { });
                    DB.ExecuteNonQuery("UPDATE " + tbl + " SET " + field + " = @p1", new IDbDataParameter[] { DB.NewDBParameter("@p1", value) });
                    LoggingController.InsertLogItem(1, "Altered '" + (description ?? field) + "' checkbox. (General)", prev, (bool)value, User.Current(), "checkbox"); /* checkbox logging */
                }
                else if (context.Request["type"] == "1" && context.Request["field"] == "ticketshover")
                {
                    // Both the stored and the new integer go through getRadioButtonText, so the
                    // log shows labels instead of 0, 1 or 2.
                    string oldValue = getRadioButtonText((int)DB.ExecuteScalar("Select " + field + " from " + tbl, new IDbDataParameter[] { }));
                    string newValue = getRadioButtonText(converted);

                    DB.ExecuteNonQuery("UPDATE " + tbl + " SET " + field + " = @p1", new IDbDataParameter[] { DB.NewDBParameter("@p1", value) });
                    LoggingController.InsertLogItem(1, "Altered 'Show on ticket hover (on 'All tickets' page)' radiobutton. (General)", oldValue, newValue, User.Current(), "radiobutton");
                }
                else
                {
                    // The previous value is kept untyped because the switch below casts it per
                    // field, to int for assigntype and to bool for kbattachmentstop.
                    var prev = DB.ExecuteScalar("Select " + field + " from " + tbl, new IDbDataParameter[] { });

                    // The folder password always goes to htblsetup whatever tbl holds. An empty
                    // value stores NULL. Any other value except the masked placeholder is encoded
                    // with the application's CredentialEncryption algorithm, and the current hash
                    // is stored next to it in attfolderkeyhash.
                    if (context.Request["field"] == "attfolderpass")
                    {
                        if (value.ToString() != "*****") //No password change
                        {
                            PasswordEncryption ce = ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                            var hash = ((CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash;

                            DB.ExecuteNonQuery("UPDATE htblsetup SET attfolderpass = @p1, attfolderkeyhash = @p2",
                                new IDbDataParameter[] {
                                    DB.NewDBParameter("@p1", value.ToString() == "" ? (object)DBNull.Value : ce.EncodePassword(value.ToString())),
                                    DB.NewDBParameter("@p2", hash),
                                 });
                        }
                    }
                    else
                        DB.ExecuteNonQuery("UPDATE " + tbl + " SET " + field + " = @p1", new IDbDataParameter[] { DB.NewDBParameter("@p1", value) });

                    // Only the fields listed here produce a log entry; other fields are saved
                    // silently. The password case logs no old or new value.
                    switch (field)
                    {
                        case "interfacelinkhostname": LoggingController.InsertLogItem(1, "Altered 'Hostname' text field. (General)", prev, value, User.Current()); break;
                        case "attachmentsfolder": LoggingController.InsertLogItem(1, "Altered 'Attachments folder' text field. (Use custom folder for attachments, General)", prev, value, User.Current()); break;
                        case "attfolderlogin": LoggingController.InsertLogItem(1, "Altered 'login' text field. (Use custom folder for attachments, General)", prev, value, User.Current()); break;
                        case "pasteventsdeletion": LoggingController.InsertLogItem(1, "Altered 'Delete past events after x days' text field. (Events)", prev, value, User.Current()); break;
                        case "assigntype": LoggingController.InsertLogItem(1, "Altered 'Assign tickets' combobox. (Auto assign)", GetTextValue((int)prev), GetTextValue((int)value), User.Current());break;
                        case "attfolderpass": LoggingController.InsertLogItem(1, "Altered 'custom folder password'. (General)", User.Current()); break;
                        case "disablehelpdesk": LoggingController.InsertLogItem(1, "Helpdesk menus " + (value.ToString() == "on" ? "disabled" : "enabled") + ". (General)", GetTextValue((int)prev), GetTextValue((int)value), User.Current());break;
                        case "kbattachmentstop": LoggingController.InsertLogItem(1, "Knowledgebase attachments location altered . (Knowledgebase options)", ((bool)prev ? 1 : 0), value, User.Current());break;
                        case "maxkbarticles": LoggingController.InsertLogItem(1, "Altered max shown knowledgebase articles. (Knowledgebase options)", prev, value, User.Current()); break;
                    }
                }

                // htblsetup changes and allowkblinks refresh the cached setup through
                // General.UpdateHdSetup. interfacelinks and interfacelinkhostname are written to
                // htblemailsetup without that refresh.
                if (tbl == "htblsetup" || field == "allowkblinks") //Update cached htblsetup
                    General.UpdateHdSetup();

                // The raw JSON string from the request is echoed unchanged, not the converted
                // value.
                jro.AddedRows.Add(new string[] { context.Request["value"] });

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                // CustomException carries a message meant for the user and is only returned to the
                // page. Every other exception type is also written to the error log. The
                // exact-type comparison means subclasses of CustomException are logged too.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }

            // The response is written whether or not the try block succeeded, so the page always
            // receives a JSON answer from this action.
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Turns an assign-type number into its label for log entries: 1 Manual, 2 Default agent, 3
        /// Round robin, 4 Load balancing. Any other number yields an empty string.
        /// </summary>
        private static string GetTextValue(int oldValue)
        {
            string field = "";
            switch (oldValue)
            {
                case 1: field = "Manual"; break;
                case 2: field = "Default agent"; break;
                case 3: field = "Round robin"; break;
                case 4: field = "Load balancing"; break;
            }
            return field;
        }

        /// <summary>
        /// Turns a ticket-hover setting into its label: 0 ticket description, 1 last public note, 2
        /// last internal note. Any other value returns an empty string.
        /// </summary>
        private static string getRadioButtonText(int intValue)
        {
            string retValue = "";
            if (intValue == 0)
                retValue = "Ticket description";
            if (intValue == 1)
                retValue = "Last public note";
            if (intValue == 2)
                retValue = "Last internal note";
            return retValue;
        }

        #region exceptions
        /// <summary>
        /// Deletes one row of htblassignexclusions by "exclusionid". For agent exclusions it first
        /// resolves the agent's user name so the log entry can name it.
        /// </summary>
        private static void DeleteExclusion()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                string agentname = "";
                int id = int.Parse(context.Request["exclusionid"]);
                // The stored type decides the logging: AddAgentExclusion writes type 1, and
                // AddExclusion writes types 2 to 5.
                int type = (int)DB.ExecuteScalar("Select type from htblassignexclusions where assignexclusionid = @assignexclusionid", new IDbDataParameter[]{DB.NewDBParameter("@assignexclusionid", id)});
                if(type == 1)
                {
                    // typeid holds an agentid for type 1. The name query maps that agentid to its
                    // userid through htblagents and reads the name from htblusers.
                    object agentid = DB.ExecuteScalar("Select typeid from htblassignexclusions where assignexclusionid = @assignexclusionid", new IDbDataParameter[]{DB.NewDBParameter("@assignexclusionid", id)});
                    agentname = (string)DB.ExecuteScalar("Select name from htblusers join htblagents a on a.userid = htblusers.userid where a.userid = (Select userid from htblagents where agentid = @agentid)", new IDbDataParameter[]{DB.NewDBParameter("@agentId", agentid)});
                }
                // The delete runs after the name lookup, because the row is needed to find the
                // agent.
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE assignexclusionid=@p1",new IDbDataParameter[] {DB.NewDBParameter("@p1", id) });
                // Only types 1 and 2 produce a log entry; exclusions of types 3 to 5 are deleted
                // without one.
                if(type == 1)
                    LoggingController.InsertLogItem(3, "Deleted agent exclusion '" + agentname + "'.", agentname, User.Current());
                else if(type == 2)
                    LoggingController.InsertLogItem(3, "Deleted exclusion.", User.Current());

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Adds an assignment exclusion for an agent team, ticket type, ticket state or ticket
        /// priority. It returns the new row so the page can append it to its exclusion table.
        /// </summary>
        private static void AddExclusion()
        {
            string type_text;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string[] retStrings;
            try
            {
                int itemId = int.Parse(context.Request["itemid"]);
                int selectedType = int.Parse(context.Request["selectedtype"]);
                type_text = "";
                string itemname = context.Request["itemname"];
                // selectedType picks the label sent back: 2 agent team, 3 ticket type, 4 ticket
                // state, 5 ticket priority. Any other number still inserts the row, with an empty
                // label.
                switch (selectedType)
                {
                    case 2:type_text = "Agent team";break;
                    case 3:type_text = "Ticket type";break;
                    case 4:type_text = "Ticket state";break;
                    case 5:type_text = "Ticket priority";break;
                }

                #region insert
                int newid = 0;
                // ExecuteInsert returns the new assignexclusionid through newid, and that id
                // becomes the first returned cell.
                DB.ExecuteInsert("INSERT INTO htblassignexclusions(type, typeid) VALUES(@p1,@p2)",out newid,
                    new IDbDataParameter[] {
                            DB.NewDBParameter("@p1", selectedType),
                            DB.NewDBParameter("@p2", itemId),
                    }
                );
                // Returned cells are id, type label and item name. The name is HTML-encoded
                // because the page inserts the cells as markup.
                retStrings = new string[] { newid.ToString(), type_text, HttpUtility.HtmlEncode(itemname) };
                jro.AddedRows.Add(retStrings);
                #endregion
                LoggingController.InsertLogItem(2, "Added new exclusion: " + itemname + ".", itemname, User.Current());

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Adds an agent exclusion. It always stores type 1 with the agentid in typeid, the pairing
        /// DeleteExclusion checks for when it resolves the agent's name.
        /// </summary>
        private static void AddAgentExclusion()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string[] retStrings;
            try
            {
                int agentid = int.Parse(context.Request["agentid"]);
                string agentname = context.Request["agentname"];

                #region insert
                int newid = 0;
                DB.ExecuteInsert("INSERT INTO htblassignexclusions(type, typeid) VALUES(@p1,@p2)",out newid,
                    new IDbDataParameter[] {
                           DB.NewDBParameter("@p1", 1),
                           DB.NewDBParameter("@p2", agentid),
                    }
                );
                // Returns two cells, the new id and the HTML-encoded agent name as sent by the
                // page.
                retStrings = new string[] { newid.ToString(), HttpUtility.HtmlEncode(agentname) };
                jro.AddedRows.Add(retStrings);
                #endregion
               LoggingController.InsertLogItem(2, "Added new agent exclusion: " + agentname + ".", agentname, User.Current());

               UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }
        #endregion

        #region scheduletype
        /// <summary>
        /// Creates an event type (htblscheduletypes row) from "name" and "color". It returns the
        /// HTML cells for its new table row.
        /// </summary>
        private static void AddScheduleType()
        {
            string name;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            int newid;
            string color;
            try
            {
                name = context.Request["name"];
                color = context.Request["color"];
                // New event types start with agentavailable = 1; CHKtblscheduletypes changes it
                // later.
                int agentvailable = 1;
                newid = 0;//default set to 0
                // An empty name or a checksum that General.ValidChecksum rejects skips the whole
                // insert. The response then has no error and no added rows.
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name))
                {
                    //check on existing types
                    if (DB.ExecuteDataset("SELECT typeid FROM htblscheduletypes WHERE name = @p1",
                        new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", name) }
                        ).Rows.Count > 0)
                    {
                        // Event type names must be unique, so an existing row with the same name
                        // aborts the insert with a user-facing message.
                        throw new CustomException("This name is already used.","");
                    }

                    // newid receives the generated typeid, which every returned cell and the cache
                    // refresh use.
                    DB.ExecuteInsert("INSERT INTO htblscheduletypes(name, color, agentavailable) VALUES(@p1,@p2,@p3)",out newid,
                        new IDbDataParameter[]{
                                        DB.NewDBParameter("@p1", name),
                                        DB.NewDBParameter("@p2", color),
                                        DB.NewDBParameter("@p3", agentvailable)}
                    );
                    LoggingController.InsertLogItem(2, "Added new Event Type: " + name + ". (Events)", name, User.Current());

                    // Cells are the encoded name, the id, a color input, a radio button for
                    // choosing the default type, and a link that opens translations for this type.
                    // Color is attribute-encoded because it lands inside a style attribute.
                    string[] retStrings = new string[]{
                        HttpUtility.HtmlEncode(name),
                        newid.ToString(),
                        "<input type=\"text\" data-id=\"" + newid + "\" class=\"schedulecolor stylish\" style=\"background-color: " + HttpUtility.HtmlAttributeEncode(color) + "\"/>",
                        "<input name=\"setscheduletypedefault\" class='setscheduletypedefault' title='default' rel='" + newid.ToString() + "'type='radio'>",
                        "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"scheduletype\" data-id=\"" + newid + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>"
                    };
                    jro.AddedRows.Add(retStrings);

                    // Passes the new typeid to EventTypeController so its copy of event types
                    // includes the new one.
                    EventTypeController.UpdateEventType(newid);
                }

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Deletes the event type "id" and moves every event of that type to the type given by
        /// "newid".
        /// </summary>
        private static void DeleteScheduleType()
        {
            int typeid;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            int defaultid;
            string typename;
            try
            {
                typeid = int.Parse(context.Request["id"]);
                defaultid = int.Parse(context.Request["newid"]);
                // The name for the log is looked up through EventTypeController's cached copy, by
                // defaultid.
                typename = EventTypeController.GetCachedEventType(defaultid).Name;

                // Events are reassigned before the type row is deleted, so no htblschedule row is
                // left referring to a removed typeid.
                DB.ExecuteNonQuery("UPDATE htblschedule SET typeid = @newtypeid WHERE typeid = @oldtypeid",
                    new IDbDataParameter[]{
                        DB.NewDBParameter("@newtypeid", defaultid),
                        DB.NewDBParameter("@oldtypeid", typeid)}
                );

                DB.ExecuteNonQuery("DELETE FROM htblscheduletypes WHERE typeid=@p1",
                    new IDbDataParameter[]{
                        DB.NewDBParameter("@p1", typeid) }
                );


                // After the database change, the cached events and cached event types are brought
                // in line: events move to defaultid, then the old type is dropped.
                EventController.AlterEventType(typeid, defaultid);
                EventTypeController.DeleteEventType(typeid);
                LoggingController.InsertLogItem(3, "Deleted Event Type: '" + typename + "'. (Events)", typename, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Renames an event type from an inline table edit. It returns the saved name, or the
        /// original name on failure so the cell can be reset.
        /// </summary>
        private static void ChangeScheduleName()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            int id;
            string name;
            try
            {
                id = int.Parse(context.Request["typeid"]);
                name = context.Request["value"];

                // The duplicate check excludes the type's own row, so saving an unchanged name
                // passes. A clash with another type raises a CustomException.
                if (DB.ExecuteDataset("SELECT typeid FROM htblscheduletypes WHERE name = @p1 AND typeid <> @p2",
                    new IDbDataParameter[]{
                        DB.NewDBParameter("@p1", name),
                        DB.NewDBParameter("@p2", id)}
                    ).Rows.Count > 0)
                {
                    throw new CustomException("This name is already used.","");
                }

                DB.ExecuteNonQuery("UPDATE htblscheduletypes SET name=@p1 WHERE typeid=@p2",
                    new IDbDataParameter[]{
                        DB.NewDBParameter("@p1", name),
                        DB.NewDBParameter("@p2", id) }
                );
                // The submitted value is returned as the cell's new content.
                jro.AddedRows.Add(new string[] { context.Request["value"] });

                EventTypeController.UpdateEventType(id);
                // The log takes old and new names from the request ("originalvalue" and "value"),
                // not from the database.
                LoggingController.InsertLogItem(1, "Altered 'Name' for a specific event type. (Events)", context.Request["originalvalue"], context.Request["value"], User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");
                jro.Error = true;
                jro.Emsg = ex.Message;
                // On any error the original value goes back in AddedRows so the page can restore
                // the cell.
                jro.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Sets an event type's color. It answers with the plain text "ok" or an exception message
        /// instead of JSON.
        /// </summary>
        private static void ChangeScheduleColor()
        {
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;

            // These parses run outside the try block, so a missing or non-numeric id is not turned
            // into a text reply here.
            int id = int.Parse(context.Request["id"]);
            string color = context.Request["color"];
            try
            {
                // The current color is read first so the log entry can show old and new colors.
                string curColor = (string)DB.ExecuteScalar("Select color from htblscheduletypes where typeid=@p2",
                    new IDbDataParameter[]{
                                    DB.NewDBParameter("@p2", id)
                                });
                DB.ExecuteNonQuery("UPDATE htblscheduletypes SET color=@p1 WHERE typeid=@p2",
                    new IDbDataParameter[]{
                                    DB.NewDBParameter("@p1", color),
                                    DB.NewDBParameter("@p2", id)
                                });
                // Passes the typeid to EventTypeController so its copy of the type carries the new
                // color.
                EventTypeController.UpdateEventType(id);

                pg.Response.Write("ok");
                LoggingController.InsertLogItem(1, "Altered color in Event type table. (Events)", curColor, color, User.Current());
            }
            catch (Exception ex)
            {
                // Only the message is written; exceptions here are not sent to the error log.
                pg.Response.Write(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Adds asset relation types to htblshownclientrelations. It returns, for each one, the
        /// icon, id and name from tsysAssetRelationTypes so the page can add the rows.
        /// </summary>
        private static void AddShownRelations()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;

            // "showthese" is a ';'-separated list of RelationTypeIDs; "3;7" adds two rows. The
            // split runs outside the try block.
            string[] values = context.Request["showthese"].Split(';');
            try
            {
                foreach (string v in values)
                {

                    // ExecuteDataset is used to run the INSERT, and its result is discarded.
                    DB.ExecuteDataset("INSERT htblshownclientrelations (RelationTypeID) VALUES (@p1)",
                        new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", v) }
                    );

                    // Rows[0] throws when the id has no relation type. The insert for that id and
                    // for earlier ids remains, because each statement is a separate call.
                    DataRow dr = DB.ExecuteDataset("SELECT RelationTypeID, RelationTypeIcon16 AS icon, Name FROM tsysAssetRelationTypes WHERE RelationTypeID = @p1",
                        new IDbDataParameter[]{
                                    DB.NewDBParameter("@p1", v) }
                    ).Rows[0];

                    // The icon file name from the database is placed under images/ in an img tag.
                    jro.AddedRows.Add(new string[] { "<img alt=\"\" src=\"" + General.PathPrefix() + "images/" + dr["icon"] + "\"/>", dr["RelationTypeID"].ToString(), dr["Name"].ToString() });
                }

                LoggingController.InsertLogItem(2, "Added relation in relations table. (User permissions)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Removes one relation type from the shown list by "relationtypeid" and logs the deletion.
        /// </summary>
        private static void DeleteDisplayedRelations()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            // Parsed outside the try block, so a missing or invalid id escapes this handler
            // instead of becoming a JSON error.
            int id = int.Parse(context.Request["relationtypeid"].ToString());
            try
            {
                DB.ExecuteNonQuery("DELETE FROM htblshownclientrelations WHERE RelationTypeID = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", id)
                }
                );
                LoggingController.InsertLogItem(3, "Deleted relation in relations table. (User permissions)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Empties htblshownclientrelations in one statement. Unlike DeleteDisplayedRelations, this
        /// writes no log entry.
        /// </summary>
        private static void HideAllRelations()
        {
            Page pg = (Page)HttpContext.Current.Handler;
            JsReturnObject jro = new JsReturnObject();
            try
            {
                DB.ExecuteNonQuery("DELETE FROM htblshownclientrelations");
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Toggles the "agent is available" flag of an event type. It has no try block and writes
        /// no response body; an exception here leaves this handler unhandled.
        /// </summary>
        private static void CHKtblscheduletypes()
        {
            HttpContext context = HttpContext.Current;

            int id = int.Parse(context.Request["typeid"]);
            int val = int.Parse(context.Request["agentavailable"]);

            // Old flag and type name are read before the update for the log entry.
            bool prev = (bool)DB.ExecuteScalar("Select agentavailable from htblscheduletypes where typeid = @typeid", new IDbDataParameter[] { DB.NewDBParameter("@typeid", id) });
            string row = (string)DB.ExecuteScalar("Select name from htblscheduletypes where typeid = @typeid", new IDbDataParameter[] { DB.NewDBParameter("@typeid", id) });
            DB.ExecuteNonQuery("UPDATE htblscheduletypes SET agentavailable=@p1 WHERE typeid=@p2",
                new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", val),
                                DB.NewDBParameter("@p2", id)
                });
            // Convert.ToBoolean maps 0 to false and any other integer to true, matching the bool
            // read back from the column.
            LoggingController.InsertLogItem(1, "Altered 'Agent is available' checkbox in Event Type table, row '" + row + "'.", prev, Convert.ToBoolean(val), User.Current(), "checkbox");
        }

        /// <summary>
        /// Handles a select change in the deadlines table. Without "icon" it saves a new time, and
        /// with "icon" it saves the chosen image.
        /// </summary>
        private static void SELECTtbldeadlines()
        {
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            JsReturnObject jro = new JsReturnObject();
            try
            {
                // The time is stored in minutes: "time" multiplied by the unit factor in
                // "deadlinetype" (1, 60 or 1440, as in AddDeadline's unit select). For example,
                // time 2 with unit 60 stores 120.
                if (context.Request["icon"] == null)//deadline
                {
                    DB.ExecuteNonQuery("UPDATE htbldeadlines SET [time] = @p1 WHERE deadlineid = @p2",
                        new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", int.Parse(context.Request["time"])*int.Parse(context.Request["deadlinetype"])),
                                DB.NewDBParameter("@p2", context.Request["deadlineid"])}
                    );
                }
                else
                {
                    // The icon value is stored as sent; AddDeadline offers only file names from
                    // the helpdesk/icons folder.
                    DB.ExecuteNonQuery("UPDATE htbldeadlines SET image = @p1 WHERE deadlineid = @p2",
                        new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", context.Request["icon"]),
                                DB.NewDBParameter("@p2", context.Request["deadlineid"])}
                    );
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Saves an inline edit of a deadline's time and description. The stored unit of the
        /// deadline decides how the new number is scaled to minutes.
        /// </summary>
        private static void EditDeadline()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            int time, deadlineid, prevtime;
            try
            {
                deadlineid = int.Parse(context.Request["deadlineid"]);
                // "time" and "description" each fall back to "value", so a request with only
                // "value" uses the same string for both; that string must then parse as an int.
                time = int.Parse(((context.Request["time"] ?? context.Request["value"])));

                string desc = context.Request["description"] ?? context.Request["value"];

                // The current time is read to work out which unit the row is displayed in.
                prevtime = int.Parse(DB.ExecuteScalar("SELECT [time] FROM htbldeadlines WHERE deadlineid = @p1",
                    new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", deadlineid) }
                ).ToString());

                // A stored multiple of 1440 is treated as days and a multiple of 60 as hours,
                // otherwise minutes. Stored 2880 with new value 3 saves 4320, stored 120 with 3
                // saves 180, and stored 45 with 3 saves 3. A stored 0 counts as days.
                if (prevtime % 1440 == 0)
                    time *= 1440;
                else if (prevtime % 60 == 0)
                    time *= 60;

                DB.ExecuteNonQuery("UPDATE htbldeadlines SET [time] = @p1, description = @p2 WHERE deadlineid = @p3",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", time),
                                DB.NewDBParameter("@p2", desc),
                                DB.NewDBParameter("@p3", deadlineid) }
                );
                // Echoes the submitted value for the cell; on error the original value is returned
                // instead.
                jro.AddedRows.Add(new string[] { context.Request["value"] });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
                jro.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Inserts a deadline from "time", "deadlinetype", "image" and "description". It returns
        /// HTML cells for the new table row, including the unit and icon selects.
        /// </summary>
        private static void AddDeadline()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            int time, deadlinetypeid;
            string image;
            string desc;
            try
            {
                time = int.Parse(context.Request["time"]);
                // The unscaled number is kept so the row shows it next to the unit select, for
                // example 2 with "hours" for a stored 120.
                int org_time = time;

                desc = context.Request["description"];
                deadlinetypeid = int.Parse(context.Request["deadlinetype"]);
                image = context.Request["image"];

                int newid = 0;
                // The database holds minutes: time × deadlinetypeid, where the unit select values
                // are 1, 60 and 1440.
                DB.ExecuteInsert("INSERT htbldeadlines (image, [time], description) VALUES (@p1,@p2,@p3)",out newid,
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", image),
                                DB.NewDBParameter("@p2", time * deadlinetypeid),
                                DB.NewDBParameter("@p3", desc) }
                );

                #region %tijd%
                // Rebuilds the unit select with the submitted unit selected; a deadlinetype other
                // than 1, 60 or 1440 leaves no option selected.
                string unittime = "<select name=\"deadlinetype\" title=\"deadlinetype\">";
                unittime += "<option value=\"1\"" + (deadlinetypeid == 1 ? "selected=\"selected\"" : "") + ">minutes</option>";
                unittime += "<option value=\"60\"" + (deadlinetypeid == 60 ? "selected=\"selected\"" : "") + ">hours</option>";
                unittime += "<option value=\"1440\"" + (deadlinetypeid == 1440 ? "selected=\"selected\"" : "") + ">days</option>";
                unittime += "</select>";
                #endregion
                #region deadline icon
                // The icon select lists every file in ~/helpdesk/icons and marks the one whose
                // name equals the file name TicketContentActions.getFileName returns for the
                // image.
                DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/helpdesk/icons"));
                FileInfo[] fis = di.GetFiles();
                string deadlineicon = "<select name=\"icon\" title=\"icon\" class=\"deadlineicon\">";
                foreach (FileInfo fi in fis)
                {
                    deadlineicon += "<option value=\"" + fi.Name + "\" " +
                        (TicketContentActions.getFileName(image) == fi.Name ? "selected=\"selected\"" : "") +
                        ">" + fi.Name + "</option>";
                }
                deadlineicon += "</select>";
                #endregion
                // Cells are icon image, encoded description, new id, unscaled time, unit select
                // and icon select.
                jro.AddedRows.Add(new string[] { 
                            "<img alt=\"\" src=\"" + General.PathPrefix() + "helpdesk/icons/" + HttpUtility.HtmlAttributeEncode(image) + "\"/>", HttpUtility.HtmlEncode(desc), 
                            newid.ToString(), org_time.ToString(), unittime, deadlineicon });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
                jro.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Deletes a deadline by "deadlineid". The raw request string is passed as the parameter,
        /// without parsing.
        /// </summary>
        private static void DeleteDeadline()
        {
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            JsReturnObject jro = new JsReturnObject();
            try
            {
                DB.ExecuteNonQuery("DELETE FROM htbldeadlines WHERE deadlineid = @p1",
                   new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", context.Request["deadlineid"]) }
                );
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        #region sla
        /// <summary>
        /// Creates an SLA with its response and resolve targets, business or calendar hours,
        /// enabled flag and sort position. It then fills the link tables for ticket types,
        /// priorities, sources, clients, companies and departments, and returns the HTML cells for
        /// the new SLA table row.
        /// </summary>
        private static void AddSLA()
        {
            HttpContext context = HttpContext.Current;

            string initial, resolved;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            string name = context.Request["name"];
            string hours = context.Request["hours"];
            // The day, hour and minute parses and the splits below run before the try block. A
            // missing or non-numeric field therefore escapes the handler instead of producing a
            // JSON error.
            int days1 = int.Parse(context.Request["days1"]);	// wait for 1 x h m s
            int days2 = int.Parse(context.Request["days2"]);	// resolve in 1 x h m s
            int hours1 = int.Parse(context.Request["hours1"]);
            int hours2 = int.Parse(context.Request["hours2"]);
            int minutes1 = int.Parse(context.Request["minutes1"]);
            int minutes2 = int.Parse(context.Request["minutes2"]);

            // tickettypes
            string[] types = context.Request["selectedslatypes"].Split(',');
            // Split on an empty string yields one empty element, which the loops below skip, so an
            // empty selection inserts no link rows.
            string[] prios = context.Request["selectedslapriorities"].Split(',');
            string[] sources = context.Request["selectedslasources"].Split(',');

            // clients
            string[] clients = context.Request["selectedslaclients"].Split(',');
            string[] companies = context.Request["selectedslacompanies"].Split(',');
            string[] deps = context.Request["selectedsladeps"].Split(',');

            // The checkbox counts as enabled only when its value is exactly "on".
            bool enabled = context.Request["enabled"] != null && context.Request["enabled"] == "on";
            try
            {
                // Durations are stored as offsets from 1900-01-01 00:00. For example, 1 day, 2
                // hours and 30 minutes become 1900-01-02 02:30.
                var dtinitial = DateTime.Parse("1900-01-01 00:00:00.000");
                dtinitial = dtinitial.AddDays(days1);
                dtinitial = dtinitial.AddHours(hours1);
                var initialdate = dtinitial.AddMinutes(minutes1);

                var dtresolved = DateTime.Parse("1900-01-01 00:00:00.000");
                dtresolved = dtresolved.AddDays(days2);
                dtresolved = dtresolved.AddHours(hours2);
                var resolveddate = dtresolved.AddMinutes(minutes2);

                // The initial response time must be strictly smaller than the resolve time: 4 h
                // against 1 d passes, while equal values fail.
                if (DateTime.Compare(initialdate, resolveddate) >= 0)
                    throw new CustomException("The initial response time needs to be smaller than the resolve time.","");

                int newid = 0;

                int order = 1;
                try {
                    // New SLAs go after the current highest sortorder. On an empty table MAX
                    // returns no number, the parse throws, and the empty catch keeps order at 1.
                    order = int.Parse(DB.ExecuteScalar("SELECT MAX(sortorder) FROM htblsla").ToString()) + 1;
                }
                catch { }

                // newid receives the new slaid, which every link-table insert and returned cell
                // uses.
                DB.ExecuteInsert("INSERT htblsla ([name], [initial], [resolved], [sortorder], [hours], [enabled]) VALUES (@p1,@p2,@p3,@p4,@p5,@p6)",out newid,
                    new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", name),
                            DB.NewDBParameter("@p2", initialdate),
                            DB.NewDBParameter("@p3", resolveddate),
                            DB.NewDBParameter("@p4", order),
                            DB.NewDBParameter("@p5", hours),
                            DB.NewDBParameter("@p6", enabled)}
                );
                LoggingController.InsertLogItem(2, "Added new SLA: '" + name + "'. (Service-level agreement)", name, User.Current());

                // Each link insert is a separate call. If one fails, the SLA row and the link rows
                // written so far remain, and the error is returned.
                foreach (string type in types)
                {
                    if (type != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslatickettypes (slaid, tickettypeid) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", type)}
                        );
                    }
                }

                foreach (string type in prios)
                {
                    if (type != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslapriorities (slaid, priority) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", type)}
                        );
                    }
                }

                foreach (string source in sources)
                {
                    if (source != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslasource (slaid, sourceid) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", source)}
                        );
                    }
                }

                foreach (string client in clients)
                {
                    if (client != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslausers (slaid, userid) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", client)}
                        );
                    }
                }

                // The company list carries keys, not names. Each key k is looked up again as
                // request field "slacompanies" + k, and that value is what gets stored.
                foreach (string company in companies)
                {
                    if (company != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslacompanies (slaid, company) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", context.Request["slacompanies" + company])}
                        );
                    }
                }

                // Departments use the same key lookup as companies, with request fields named
                // "sladeps" + key.
                foreach (string dep in deps)
                {
                    if (dep != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblsladepartments (slaid, department) VALUES (@p1,@p2)",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", newid),
                                DB.NewDBParameter("@p2", context.Request["sladeps" + dep])}
                        );
                    }
                }

                // Builds the initial-time editor: selects of 0–30 days, 0–23 hours and 0–59
                // minutes tagged with the new id, with the submitted numbers selected. A value
                // outside those ranges leaves its select with nothing marked.
                initial = "<div style=\"width: 225px;\"><select data-id=\"" + newid + "\" class=\"sladay1\">";
                for (int n = 0; n < 31; n++)
                    initial += "<option value=\"" + n + "\" " + (n == days1 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                initial += "</select><span style=\"float: left;\">days </span><select data-id=\"" + newid + "\" class=\"slahour1\">";
                for (int n = 0; n < 24; n++)
                    initial += "<option value=\"" + n + "\" " + (n == hours1 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                initial += "</select><span style=\"float: left;\">hours </span><select data-id=\"" + newid + "\" class=\"slaminute1\">";
                for (int n = 0; n < 60; n++)
                    initial += "<option value=\"" + n + "\" " + (n == minutes1 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                initial += "</select><span style=\"float: left;\">minutes</span></div>";

                // Builds the resolve-time editor with the same three selects as the initial one,
                // using the second set of values.
                resolved = "<div style=\"width: 225px;\"><select data-id=\"" + newid + "\" class=\"sladay2\">";
                for (int n = 0; n < 31; n++)
                    resolved += "<option value=\"" + n + "\" " + (n == days2 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                resolved += "</select><span style=\"float: left;\">days </span><select data-id=\"" + newid + "\" class=\"slahour2\">";
                for (int n = 0; n < 24; n++)
                    resolved += "<option value=\"" + n + "\" " + (n == hours2 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                resolved += "</select><span style=\"float: left;\">hours </span><select data-id=\"" + newid + "\" class=\"slaminute2\">";
                for (int n = 0; n < 60; n++)
                    resolved += "<option value=\"" + n + "\" " + (n == minutes2 ? "selected=\"selected\"" : "") + ">" + n + "</option>";
                resolved += "</select><span style=\"float: left;\">minutes</span></div>";

                // The hours column uses "0" for calendar hours and "1" for business hours;
                // ChangeSLAHours later stores whichever value the page sends.
                string h = "<select name=\"hours\" title=\"hours\">";
                h += "<option value=\"0\" " + (hours == "0" ? "selected=\"selected\"" : "") + ">Calendar hours</option>";
                h += "<option value=\"1\" " + (hours == "1" ? "selected=\"selected\"" : "") + ">Business hours</option></select>";

                // Cells are encoded name, id, hours select, initial editor, resolve editor, a
                // "Show targets" toggle with its hidden list, up/down sort arrows and the enabled
                // checkbox.
                string[] retValues = new string[] { HttpUtility.HtmlEncode(name), newid.ToString(), h, initial, resolved, "<a href=\"#\" data-id=\"" + newid.ToString() + "\" class=\"slatargets btn\" style=\"height: 13px; font-size: 11px; padding: 2px 4px;\"><img width=\"9\" height=\"9\" src=\"" + General.PathPrefix() + "images/expand.gif\" style=\"padding-top:2px;\"/>&nbsp;Show targets</a><div class=\"slatargetslist\" style=\"display: none;\"></div>", "<a href=\"#\" class=\"down\" style=\"float: left;\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_down.png\" /></a><a href=\"#\" class=\"up\" style=\"float: left;\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_up.png\" /></a>", "<input type=\"checkbox\" name=\"slaenable\" title=\"slaenable\" " + (enabled ? "checked=\"checked\"" : "") + "/>" };
                jro.AddedRows.Add(retValues);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Deletes an SLA row by "slaid", which is passed as the raw request string.
        /// </summary>
        private static void DeleteSLA()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            object name;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                // The name is fetched before the delete because the log entry needs it and the row
                // is gone afterwards.
                name = DB.ExecuteScalar("Select name from htblsla where slaid = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", context.Request["slaid"]) }
                );
                DB.ExecuteNonQuery("DELETE FROM htblsla WHERE slaid = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", context.Request["slaid"]) }
                );
                LoggingController.InsertLogItem(3, "Deleted SLA: '" + name + "'.", name, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Renames an SLA from an inline edit. Names are not checked for duplicates here, unlike
        /// event type names.
        /// </summary>
        private static void EditSLAName()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int id = int.Parse(context.Request["slaid"]);
                DB.ExecuteNonQuery("UPDATE htblsla SET name=@p1 WHERE slaid=@p2",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", context.Request["value"]),
                                DB.NewDBParameter("@p2", id) }
                );
                // Returns the new value for the cell, or the original value when the update
                // failed.
                jro.AddedRows.Add(new string[] { context.Request["value"] });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
                jro.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Updates an SLA's initial and resolve durations from the day, hour and minute selects. If
        /// the new pair is invalid, it returns the stored values so the page can reset the selects.
        /// </summary>
        private static void EditSLATimes()
        {
            HttpContext context = HttpContext.Current;

            DateTime initial;
            TimeSpan t;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int id = int.Parse(context.Request["id"]);
                int day1 = int.Parse(context.Request["day1"]);
                int day2 = int.Parse(context.Request["day2"]);
                int hour1 = int.Parse(context.Request["hour1"]);
                int hour2 = int.Parse(context.Request["hour2"]);
                int min1 = int.Parse(context.Request["minute1"]);
                int min2 = int.Parse(context.Request["minute2"]);

                // Both durations use the 1900-01-01 offset format written by AddSLA. The same
                // variable is reused as the base for the resolve value.
                initial = DateTime.Parse("1900-01-01 00:00:00.000");
                initial = initial.AddDays(day1);
                initial = initial.AddHours(hour1);
                var initialdate = initial.AddMinutes(min1);

                initial = DateTime.Parse("1900-01-01 00:00:00.000");
                initial = initial.AddDays(day2);
                initial = initial.AddHours(hour2);
                var resolveddate = initial.AddMinutes(min2);

                // When initial is not smaller than resolved, nothing is saved, and the currently
                // stored durations are loaded to reset the UI.
                if (DateTime.Compare(initialdate, resolveddate) >= 0)
                {
                    // get current values to update user interface
                    System.Data.DataRow dr = DB.ExecuteDataset("SELECT * FROM htblsla where slaid = @slaid",
                        new IDbDataParameter[]{
                            DB.NewDBParameter("@slaid", id)}
                    ).Rows[0];

                    // Subtracting the base date gives a TimeSpan whose Days, Hours (0–23) and
                    // Minutes (0–59) match the three selects. A stored 1900-01-02 03:15 yields 1,
                    // 3, 15.
                    t = (DateTime)dr["initial"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    day1 = t.Days;
                    t = (DateTime)dr["initial"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    hour1 = t.Hours;
                    t = (DateTime)dr["initial"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    min1 = t.Minutes;

                    t = (DateTime)dr["resolved"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    day2 = t.Days;
                    t = (DateTime)dr["resolved"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    hour2 = t.Hours;
                    t = (DateTime)dr["resolved"] - DateTime.Parse("1900-01-01 00:00:00.000");
                    min2 = t.Minutes;

                    // The six values are added before the throw. The catch block only sets Error
                    // and Emsg, so the page receives both the stored values and the message.
                    jro.AddedRows.Add(new string[] { day1.ToString(), hour1.ToString(), min1.ToString(), day2.ToString(), hour2.ToString(), min2.ToString() });
                    throw new CustomException("The initial response time needs to be smaller than the resolve time.","");
                }
                // The name is read only for the log entry after the update.
                string name = (string)DB.ExecuteScalar("Select name from htblsla where slaid = @slaid", new IDbDataParameter[] { DB.NewDBParameter("@slaid", id) });
                DB.ExecuteNonQuery("UPDATE htblsla SET [initial]=@p1, [resolved]=@p2 WHERE slaid=@p3",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", initialdate),
                                DB.NewDBParameter("@p2", resolveddate),
                                DB.NewDBParameter("@p3", id)}
                );
                LoggingController.InsertLogItem(1, "Altered SLA '" + name + "'. (Service-level agreement)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Replaces all ticket types of one SLA with the comma-separated list in "types". Existing
        /// rows are deleted first, then each id is inserted.
        /// </summary>
        private static void EditSLATypes()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int id = int.Parse(context.Request["id"]);
                string[] types = context.Request["types"].Split(',');
                DB.ExecuteNonQuery("DELETE FROM htblslatickettypes WHERE slaid = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", id) }
                );
                foreach (string type in types)
                {
                    // Empty entries and "0" are skipped, so "3,0,5" inserts 3 and 5, and "0" alone
                    // clears the list.
                    if (type != "" && type != "0")
                    {
                        DB.ExecuteNonQuery("INSERT htblslatickettypes (tickettypeid, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", type),
                            DB.NewDBParameter("@p2", id)
                        });
                    }
                }
                LoggingController.InsertLogItem(1, "Altered 'SLA ticket types'  in 'SLA-table'. (Service-level agreement)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Replaces all priorities of one SLA with the list in "prios", using the same
        /// delete-then-insert approach and the same skipping of "" and "0" as EditSLATypes.
        /// </summary>
        private static void EditSLAPriorities()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int id = int.Parse(context.Request["id"]);
                string[] prios = context.Request["prios"].Split(',');
                DB.ExecuteNonQuery("DELETE FROM htblslapriorities WHERE slaid = @p1",
                    new IDbDataParameter[]{
                                    DB.NewDBParameter("@p1", id)}
                );

                foreach (string type in prios)
                {
                    if (type != "" && type != "0")
                    {
                        DB.ExecuteNonQuery("INSERT htblslapriorities (priority, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                             DB.NewDBParameter("@p1", type), 
                             DB.NewDBParameter("@p2", id)
                        });
                    }
                }
                LoggingController.InsertLogItem(1, "Altered 'SLA ticket priorities' in 'SLA-table'. (Service-level agreement)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Replaces all ticket sources of one SLA with the list in "srcs", following the same rules
        /// as EditSLATypes.
        /// </summary>
        private static void EditSLASources()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int id = int.Parse(context.Request["id"]);

                string[] sources = context.Request["srcs"].Split(',');
                DB.ExecuteNonQuery("DELETE FROM htblslasource WHERE slaid = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", id)}
                );

                foreach (string source in sources)
                {
                    if (source != "" && source != "0")
                    {
                        DB.ExecuteNonQuery("INSERT htblslasource (sourceid, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", source),
                            DB.NewDBParameter("@p2", id)}
                        );
                    }
                }
                LoggingController.InsertLogItem(1, "Altered 'SLA Ticket sources' in 'SLA-table' (Service-level agreement).", User.Current());

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Removes one client (userid "uid") from SLA "id". Both are parsed as integers inside the
        /// try block.
        /// </summary>
        private static void DelSLAClient()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int sid = int.Parse(context.Request["id"]);
                int uid = int.Parse(context.Request["uid"]);
                DB.ExecuteNonQuery("DELETE FROM htblslausers WHERE slaid = @p1 AND userid = @p2", new IDbDataParameter[]{
                          DB.NewDBParameter("@p1", sid),
                          DB.NewDBParameter("@p2", uid)}
                );
                LoggingController.InsertLogItem(3, "Deleted SLA-user.", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Links one client (userid "uid") to SLA "id". There is no check for an existing identical
        /// link before the insert.
        /// </summary>
        private static void AddSLAClient()
        {
            JsReturnObject jro = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int sid = int.Parse(context.Request["id"]);
                int uid = int.Parse(context.Request["uid"]);
                DB.ExecuteNonQuery("INSERT htblslausers (userid, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", uid),
                            DB.NewDBParameter("@p2", sid)}
                );
                LoggingController.InsertLogItem(2, "Added new SLA-user.", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Replaces the companies of SLA "id" with request fields companies[1] to
        /// companies[teller]. All existing rows are deleted first.
        /// </summary>
        private static void EditSLACompanies()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int teller, sid;
                sid = int.Parse(context.Request["id"]);
                // "teller" is the number of indexed company fields the page sent.
                teller = int.Parse(context.Request["teller"]);
                DB.ExecuteNonQuery("DELETE FROM htblslacompanies WHERE slaid = @p1", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", sid)}
                );

                // With teller 3 the loop reads companies[1], companies[2] and companies[3];
                // missing or empty ones are skipped. teller 0 only deletes.
                for (int n = 1; n < teller + 1; n++)
                {
                    if (context.Request["companies[" + n.ToString() + "]"] != null && context.Request["companies[" + n.ToString() + "]"] != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblslacompanies (company, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", context.Request["companies[" + n.ToString() + "]"]),
                            DB.NewDBParameter("@p2", sid)}
                        );
                    }
                }

                LoggingController.InsertLogItem(1, "Altered 'SLA-company' (Service-level agreement).", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Replaces the departments of SLA "id" with deps[1] to deps[teller], using the same
        /// delete-then-insert loop as EditSLACompanies.
        /// </summary>
        private static void EditSLADepartments()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                int teller, sid;
                sid = int.Parse(context.Request["id"]);
                teller = int.Parse(context.Request["teller"]);
                DB.ExecuteNonQuery("DELETE FROM htblsladepartments WHERE slaid = @p1", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", sid)}
                );

                for (int n = 1; n < teller + 1; n++)
                {
                    if (context.Request["deps[" + n.ToString() + "]"] != null && context.Request["deps[" + n.ToString() + "]"] != "")
                    {
                        DB.ExecuteNonQuery("INSERT htblsladepartments (department, slaid) VALUES (@p1,@p2)", new IDbDataParameter[]{
                            DB.NewDBParameter("@p1", context.Request["deps[" + n.ToString() + "]"]),
                            DB.NewDBParameter("@p2", sid)}
                        );
                    }
                }

                LoggingController.InsertLogItem(1, "Altered 'SLA-department' (Service-level agreement).", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Stores the "hours" value of an SLA as sent: "0" calendar or "1" business hours in the
        /// select AddSLA builds.
        /// </summary>
        private static void ChangeSLAHours()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                int id = int.Parse(context.Request["slaid"]);
                DB.ExecuteNonQuery("UPDATE htblsla SET [hours] = @p1 WHERE slaid = @p2",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", context.Request["hours"]),
                                DB.NewDBParameter("@p2", id)}
                );
                LoggingController.InsertLogItem(1, "Altered 'hours'. (Service-level agreement)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Saves a new SLA order. "ids" lists slaids in display order, and each gets its 1-based
        /// position.
        /// </summary>
        private static void SLASort()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                string[] ids = context.Request["ids"].Split(',');
                int order = 1;
                // For "7,3,9", SLA 7 gets 1, SLA 3 gets 2 and SLA 9 gets 3. SLAs not in the list
                // keep their old sortorder.
                foreach (string id in ids)
                {
                    DB.ExecuteNonQuery("UPDATE htblsla SET sortorder = @p1 WHERE slaid = @p2",
                        new IDbDataParameter[]{
                                    DB.NewDBParameter("@p1", order),
                                    DB.NewDBParameter("@p2", id)}
                    );
                    order++;
                }
                LoggingController.InsertLogItem(1, "Altered SLA position. (Service-level agreement)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }
        #endregion

        /// <summary>
        /// Saves the week's business hours and not-a-workday flags into htblbusinesshours. It logs
        /// each changed day flag, then reloads the Application-level "businesshours" row used
        /// elsewhere.
        /// </summary>
        private static void SetBusinessHours()
        {
            HttpContext context = HttpContext.Current;
            bool samerow;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;

            // Start and end times per day arrive as hours[business<day>] and
            // hours[business<day>2].
            string monStart = context.Request["hours[businessmon]"];
            string monEnd = context.Request["hours[businessmon2]"];
            string tueStart = context.Request["hours[businesstue]"];
            string tueEnd = context.Request["hours[businesstue2]"];
            string wedStart = context.Request["hours[businesswed]"];
            string wedEnd = context.Request["hours[businesswed2]"];
            string thuStart = context.Request["hours[businessthu]"];
            string thuEnd = context.Request["hours[businessthu2]"];
            string friStart = context.Request["hours[businessfri]"];
            string friEnd = context.Request["hours[businessfri2]"];
            string satStart = context.Request["hours[businesssat]"];
            string satEnd = context.Request["hours[businesssat2]"];
            string sunStart = context.Request["hours[businesssun]"];
            string sunEnd = context.Request["hours[businesssun2]"];

            // A day counts as not a workday only when its flag is exactly "1"; a missing field
            // means it is a workday.
            bool monNot = context.Request["hours[noworkmon]"] == "1";
            bool tueNot = context.Request["hours[noworktue]"] == "1";
            bool wedNot = context.Request["hours[noworkwed]"] == "1";
            bool thuNot = context.Request["hours[noworkthu]"] == "1";
            bool friNot = context.Request["hours[noworkfri]"] == "1";
            bool satNot = context.Request["hours[noworksat]"] == "1";
            bool sunNot = context.Request["hours[noworksun]"] == "1";

            try
            {
                // samerow records whether any day flag changed. When one did, the generic
                // "Business hours table" log entry is skipped because per-day entries already
                // exist.
                samerow = false;

                // All fourteen times must pass IsValidTime before anything is read or written. A
                // missing field makes Regex.IsMatch throw on null, which is caught and logged as
                // an error.
                if (!IsValidTime(monStart) || !IsValidTime(monEnd) || !IsValidTime(tueStart) ||
                !IsValidTime(tueEnd) || !IsValidTime(wedStart) || !IsValidTime(wedEnd) ||
                !IsValidTime(thuStart) || !IsValidTime(thuEnd) || !IsValidTime(friStart) ||
                !IsValidTime(friEnd) || !IsValidTime(satStart) || !IsValidTime(satEnd) ||
                !IsValidTime(sunStart) || !IsValidTime(sunEnd))
                    throw new CustomException("Please enter a correct time format.","");

                #region logging
                // Each stored flag is compared with the submitted one, and a checkbox log entry is
                // written only for days that changed.
                bool monday = (bool)DB.ExecuteScalar("Select monnot from htblbusinesshours");
                if (monday != monNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Monday'. (Business hours)", monday, monNot, User.Current(), "checkbox");
                    samerow = true;
                }
                bool tuesday = (bool)DB.ExecuteScalar("Select tuenot from htblbusinesshours");
                if (tuesday != tueNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Tuesday'. (Business hours)", tuesday, tueNot, User.Current(), "checkbox");
                    samerow = true;
                }

                bool wednesday = (bool)DB.ExecuteScalar("Select wednot from htblbusinesshours");
                if (wednesday != wedNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Wednesday'. (Business hours)", wednesday, wedNot, User.Current(), "checkbox");
                    samerow = true;
                }

                bool thursday = (bool)DB.ExecuteScalar("Select thunot from htblbusinesshours");
                if (thursday != thuNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Thursday'. (Business hours)", thursday, thuNot, User.Current(), "checkbox");
                    samerow = true;
                }

                bool friday = (bool)DB.ExecuteScalar("Select frinot from htblbusinesshours");
                if (friday != friNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Friday'. (Business hours)", friday, friNot, User.Current(), "checkbox");
                    samerow = true;
                }

                bool saturday = (bool)DB.ExecuteScalar("Select satnot from htblbusinesshours");
                if (saturday != satNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Saturday'. (Business hours)", saturday, satNot, User.Current(), "checkbox");
                    samerow = true;
                }

                bool sunday = (bool)DB.ExecuteScalar("Select sunnot from htblbusinesshours");
                if (sunday != sunNot)
                {
                    LoggingController.InsertLogItem(1, "Altered 'Not a workday' checkbox in Business hours table, row 'Sunday'. (Business hours)", sunday, sunNot, User.Current(), "checkbox");
                    samerow = true;
                }
                #endregion

                // The UPDATE has no WHERE clause, so every row of htblbusinesshours gets the same
                // values; the code reads this table as a single row.
                DB.ExecuteNonQuery(@"UPDATE htblbusinesshours SET mon=@p1,mon2=@p2,tue=@p3,tue2=@p4,wed=@p5,wed2=@p6,thu=@p7,thu2=@p8,fri=@p9,fri2=@p10,sat=@p11,sat2=@p12,sun=@p13,sun2=@p14,
                                    monnot=@p15,tuenot=@p16,wednot=@p17,thunot=@p18,frinot=@p19,satnot=@p20,sunnot=@p21",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", monStart),
                                DB.NewDBParameter("@p2", monEnd),
                                DB.NewDBParameter("@p3", tueStart),
                                DB.NewDBParameter("@p4", tueEnd),
                                DB.NewDBParameter("@p5", wedStart),
                                DB.NewDBParameter("@p6", wedEnd),
                                DB.NewDBParameter("@p7", thuStart),
                                DB.NewDBParameter("@p8", thuEnd),
                                DB.NewDBParameter("@p9", friStart),
                                DB.NewDBParameter("@p10", friEnd),
                                DB.NewDBParameter("@p11", satStart),
                                DB.NewDBParameter("@p12", satEnd),
                                DB.NewDBParameter("@p13", sunStart),
                                DB.NewDBParameter("@p14", sunEnd),
                                DB.NewDBParameter("@p15", monNot),
                                DB.NewDBParameter("@p16", tueNot),
                                DB.NewDBParameter("@p17", wedNot),
                                DB.NewDBParameter("@p18", thuNot),
                                DB.NewDBParameter("@p19", friNot),
                                DB.NewDBParameter("@p20", satNot),
                                DB.NewDBParameter("@p21", sunNot) }
                );
                // The cached row reports a day as not a workday whenever start equals end,
                // whatever its flag says. For example, mon = mon2 = "08:00" yields monnot 'True'.
                context.Application["businesshours"] = DB.ExecuteDataset(@"SELECT [mon],[mon2],[tue],[tue2],[wed],[wed2],[thu],[thu2],[fri],[fri2],[sat],[sat2],[sun],[sun2],
                                                                    CASE WHEN [mon] = [mon2] THEN 'True' ELSE [monnot] END AS [monnot],
                                                                    CASE WHEN [tue] = [tue2] THEN 'True' ELSE [tuenot] END AS [tuenot],
                                                                    CASE WHEN [wed] = [wed2] THEN 'True' ELSE [wednot] END AS [wednot],
                                                                    CASE WHEN [thu] = [thu2] THEN 'True' ELSE [thunot] END AS [thunot],
                                                                    CASE WHEN [fri] = [fri2] THEN 'True' ELSE [frinot] END AS [frinot],
                                                                    CASE WHEN [sat] = [sat2] THEN 'True' ELSE [satnot] END AS [satnot],
                                                                    CASE WHEN [sun] = [sun2] THEN 'True' ELSE [sunnot] END AS [sunnot]
                                                                    FROM [htblbusinesshours]").Rows[0];
                // Written only when no day flag changed, so a save that only altered times still
                // leaves one log entry.
                if(!samerow)
                    LoggingController.InsertLogItem(1, "Altered 'Business hours table'. (Business hours)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Accepts times as hours:minutes with 0–23 hours and 0–59 minutes, each in one or two
        /// digits. "9:30", "09:05" and "23:59" match, while "24:00", "12:60" and "9.30" do not.
        /// </summary>
        static bool IsValidTime(string thetime)
        {
            Regex checktime = new Regex(@"^([0-9]|0[0-9]|1?[0-9]|2[0-3]):[0-5]?[0-9]$");
            return checktime.IsMatch(thetime);
        }

        /// <summary>
        /// Sets the enabled flag of SLA "slaid" from "slaenable" (an integer) and logs the checkbox
        /// change with the SLA's name.
        /// </summary>
        private static void SLAEnable()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            try
            {
                // The old flag and the name are read before the update for the log entry.
                bool prev = (bool)DB.ExecuteScalar("Select enabled from htblsla where slaid = @slaid", new IDbDataParameter[] { DB.NewDBParameter("@slaid", context.Request["slaid"]) });
                string row = (string)DB.ExecuteScalar("Select name from htblsla where slaid = @slaid", new IDbDataParameter[] { DB.NewDBParameter("@slaid", context.Request["slaid"]) });
                DB.ExecuteNonQuery("UPDATE htblsla SET [enabled] = @p1 WHERE slaid = @p2",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", int.Parse(context.Request["slaenable"])),
                                DB.NewDBParameter("@p2", context.Request["slaid"])}
                );
                // Any nonzero "slaenable" is logged as true, matching how the database column is
                // read back.
                LoggingController.InsertLogItem(1, "Altered 'Enabled' checkbox in SLA-table, row '" + row + "'. (Service level agreement)", prev, Convert.ToBoolean(int.Parse(context.Request["slaenable"])), User.Current(), "checkbox");
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Changes the key of one helpdesk keyboard shortcut. "code" is stored as an integer and
        /// "key" as text, and the shortcut controller is told about the change.
        /// </summary>
        private static void EditShortcut()
        {
            int keyid;
            HttpContext context = HttpContext.Current;
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            string key;
            try
            {
                keyid = int.Parse(context.Request["id"]);
                int code = int.Parse(context.Request["code"]);
                key = context.Request["key"];

                // The previous key and the shortcut's effect text are read before the update; the
                // log uses the effect as the shortcut's name.
                string prevResult = (string)DB.ExecuteScalar("Select [key] from htblshortcuts where [keyid] = @keyid", new IDbDataParameter[] { DB.NewDBParameter("@keyid", keyid) });
                string effect = (string)DB.ExecuteScalar("Select effect from htblshortcuts where [keyid] = @keyid", new IDbDataParameter[] { DB.NewDBParameter("@keyid", keyid) });
                DB.ExecuteNonQuery("UPDATE htblshortcuts SET [code] = @p1, [key] = @p2 WHERE [keyid] = @p3",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", code),
                                DB.NewDBParameter("@p2", key),
                                DB.NewDBParameter("@p3", keyid)}
                );

                // Passes the keyid to HDShortcutController so its copy of the shortcut reflects
                // the new key.
                HDShortcutController.UpdateHDShortcut(keyid);
                LoggingController.InsertLogItem(1, "Altered '" + effect + "' shortcut in shortcuts table. (General)", prevResult, key, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Makes event type "id" the single default by clearing the default flag on every type and
        /// then setting it on one.
        /// </summary>
        private static void SetScheduletypeDefault()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            int typeid;
            try
            {
                typeid = int.Parse(context.Request["id"]);
                // The name of the current default is read first for the log; when no type is
                // default this is null.
                string prev = (string)DB.ExecuteScalar("Select name from htblscheduletypes where [default] = 1");
                string newval = (string)DB.ExecuteScalar("Select name from htblscheduletypes where typeid = @typeid",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@typeid", typeid) }
                 );

                // Clearing first keeps at most one default. If the id matches no row, no type is
                // left marked as default.
                DB.ExecuteNonQuery("UPDATE htblscheduletypes SET [default] = 0");
                DB.ExecuteNonQuery("UPDATE htblscheduletypes SET [default] = 1 WHERE typeid = @p1",
                    new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", typeid) }
                );

                // Only the new default is passed to EventTypeController; the type that lost the
                // flag is not.
                EventTypeController.UpdateEventType(typeid);
                LoggingController.InsertLogItem(1, "Altered 'Default' radiobutton in Event Type table.", prev, newval, User.Current(), "radiobutton");
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }

        /// <summary>
        /// Removes demo data: tickets 1 to 22, tickets from users whose name contains "(DEMO)",
        /// those users and their agents, notes and schedules. It then removes matching entries from
        /// the in-memory caches and resets the Application "ticketmozaiek" dictionary.
        /// </summary>
        private static void DeleteDemoTickets()
        {
            JsReturnObject jro = new JsReturnObject();
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                // A user without the EditConfiguration role gets an empty response with no error,
                // and nothing is deleted.
                if (User.Current().IsInRole(Permission.EditConfiguration))
                {
                    // The ticket ids are collected first, because their history rows and
                    // search-index entries must be removed before the tickets themselves are
                    // deleted.
                    DataTable dt = DB.ExecuteDataset(@"SELECT ticketid FROM htblticket WHERE ticketid BETWEEN 1 AND 22 
                                                            OR fromuserid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");

                    foreach (DataRow dr in dt.Rows)
                    {
                        // History rows of each collected ticket are deleted one ticket at a time
                        // before the ticket delete below.
                        DB.ExecuteNonQuery("DELETE FROM htblhistory WHERE ticketid = @p1",
                            new IDbDataParameter[]{
                                DB.NewDBParameter("@p1", dr["ticketid"])}
                        );

                        // Remove data in Lucene database
                        TicketSearch.PushRecordsToDelete(new int[] { (int)dr["ticketid"] });
                    }

                    // Removes schedules assigned to demo agents and schedules linked to tickets 20
                    // or 22. It runs while the demo users still exist, because the agent lookup
                    // joins htblusers by name.
                    DB.ExecuteNonQuery("DELETE FROM htblschedule WHERE scheduleid in (SELECT scheduleid FROM htblscheduleagents WHERE agentid in (SELECT agentid FROM htblagents JOIN htblusers ON htblusers.userid = htblagents.userid WHERE htblusers.name LIKE '%(DEMO)%')) OR scheduleid IN (SELECT scheduleid FROM htblschedule WHERE ticketid = 22 OR ticketid = 20)");
                    // Uses the same selection as the query above, so exactly the tickets whose
                    // history was just cleared are deleted.
                    DB.ExecuteNonQuery(@"DELETE FROM htblticket WHERE ticketid BETWEEN 1 AND 22 
                                                            OR fromuserid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    // References to demo agents and users in the remaining tickets, ticket types
                    // and history are set to NULL before the agent and user rows are deleted.
                    // These subqueries find the demo accounts by name, so they must run while
                    // htblusers still holds those rows.
                    DB.ExecuteNonQuery("UPDATE htblticket SET agentid = NULL WHERE agentid IN (SELECT htblagents.agentid FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE htblusers.name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("UPDATE htbltickettypes SET agentid = NULL WHERE agentid IN (SELECT htblagents.agentid FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE htblusers.name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("UPDATE htblhistory SET agentid = NULL WHERE agentid IN (SELECT htblagents.agentid FROM htblagents WHERE htblagents.userid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%'))");
                    DB.ExecuteNonQuery("UPDATE htblhistory SET agentid2 = NULL WHERE agentid2 IN (SELECT htblagents.agentid FROM htblagents WHERE htblagents.userid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%'))");
                    DB.ExecuteNonQuery("UPDATE htblhistory SET userid = NULL WHERE userid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("UPDATE htblhistory SET userid2 = NULL WHERE userid2 IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("UPDATE htblhistory SET userid3 = NULL WHERE userid3 IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    // Notes, then agents, then users are deleted in that order. htblusers goes
                    // last because the earlier statements select their rows through it.
                    DB.ExecuteNonQuery("DELETE FROM htblnotes WHERE userid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("DELETE FROM htblagents WHERE userid IN (SELECT userid FROM htblusers WHERE name LIKE '%(DEMO)%')");
                    DB.ExecuteNonQuery("DELETE FROM htblusers WHERE name LIKE '%(DEMO)%'");

                    // Matching events are only flagged as deleted in the event cache; the database
                    // schedules were removed above.
                    foreach (Event e in EventController.GetCachedEvents().Values.Where(ev => ev.Title.Contains("(DEMO)")).ToList())
                        e.Deleted = true;

                    // ToList copies the matches first, so deleting agents and clients does not
                    // change the collection being enumerated.
                    foreach (Agent a in AgentController.GetCachedAgents().Values.Where(agent => agent.Client.Name.Contains("(DEMO)")).ToList())
                        AgentController.DeleteAgent(a.AgentID);

                    foreach (Client c in ClientController.GetCachedClients().Values.Where(user => user.Name.Contains("(DEMO)")).ToList())
                        ClientController.DeleteClient(c.UserID);

                    // The reset happens under the Application-level lock object
                    // "lock_ticketmozaiek", so the replacement does not interleave with other code
                    // that takes the same lock.
                    lock (context.Application["lock_ticketmozaiek"])
                        context.Application["ticketmozaiek"] = new Dictionary<int, string[]>();
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex, "");

                jro.Error = true;
                jro.Emsg = ex.Message;
            }
            pg.Response.Write(jro.GetJson());
        }
    }
}
