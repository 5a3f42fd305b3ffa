/*
 * Handles admin requests that edit ticket priorities, ticket custom fields and ticket template
 * names. Each private method reads its inputs from the current HttpContext request and writes its
 * answer to the current Page response. Most follow one path: parse and validate the request,
 * change rows through DB, refresh the matching cached controller entry, write a log item, then
 * return a JsReturnObject as JSON. EditPriorityColor and EditCustomFieldType instead write plain
 * "ok" or the exception message. Exceptions.CustomException carries messages meant for the user,
 * so catch blocks skip the error-log file for it but still report its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using GARTATRO.WS.Exclude;
using Newtonsoft;
using Newtonsoft.Json.Linq;
using GARTATRO.Controllers;
using ag.O;
using ag.O.Extensions;
using GARTATRO.Models;

namespace GARTATRO.CF
{
    public static partial class TicketContentActions
    {
        /// <summary>
        /// Sets the colour of one priority and answers with the plain text "ok" or the exception
        /// message, not JSON. The id is parsed before the try block, so a missing or non-numeric id
        /// throws out of the method instead of being written to the response.
        /// </summary>
        private static void EditPriorityColor ()
        {
            HttpContext respC = HttpContext.Current;
            Page respP = (Page) HttpContext.Current.Handler;
            int id = int.Parse (respC.Request["id"]);
            String color = respC.Request["color"];
            try
            {
                // The old colour is read before the update so the log item can record both the old
                // and the new value.
                var oldColor = (string) DB.ExecuteScalar ("select color from htblpriorities where priority=@p2", DB.NewDBParameter ("@p2", id));
                DB.ExecuteNonQuery ("UPDATE htblpriorities SET color=@p1 WHERE priority=@p2", DB.NewDBParameter ("@p1", color), DB.NewDBParameter ("@p2", id));
                respP.Response.Write ("ok");
                // Refreshes the cached priority only after the database row has changed, so the
                // cache reloads the new colour.
                PriorityController.UpdatePriority (id);
                LoggingController.InsertLogItem (1, "Altered ticket priority color. (Ticket priorities)", oldColor, color, User.Current ());
            }
            catch (Exception e)
            {
                respP.Response.Write (e.Message);
            }                     
        }

       
        /// <summary>
        /// Creates a priority from a posted name and colour and returns the new table row as JSON.
        /// The name must be non-empty and match the posted checksum. Otherwise nothing is inserted
        /// and the JSON comes back with no rows and no error.
        /// </summary>
        private static void AddPriority ()
        {
            Page respP = (Page) HttpContext.Current.Handler;
            HttpContext respC = HttpContext.Current;

            var jsReturnObj = new JsReturnObject();		

            try
            {
                string prior = respC.Request["priority"];
                string color = respC.Request["color"];
                if (prior != "" && General.ValidChecksum (respC.Request["chksm"],prior))
                {
                    int maxprior;
                    // The new priority id is one more than the current highest. On an empty table
                    // MAX returns NULL, its string is empty, TryParse leaves 0, and the first
                    // priority gets id 1. For example, ids 1, 2 and 5 give a new id of 6.
                    int.TryParse (DB.ExecuteDataset ("SELECT Max(priority) FROM htblpriorities").Rows[0][0].ToString (), out maxprior);
                    maxprior++;

                    // Names must be unique. A match raises a CustomException, which the catch
                    // turns into a user-facing error without writing to the error log.
                    if (DB.ExecuteDataset ("select name from htblpriorities where name=@name", DB.NewDBParameter ("name", prior)).Rows.Count > 0)
                    {
						throw new Exceptions.CustomException("There is already a value with name '" + prior + "'");
                    }
                    int maxSortOrder = 0;
                    // Any failure here, such as a NULL MAX on an empty table, is swallowed and
                    // leaves 0, so the new sort order becomes 1. Otherwise the priority goes to
                    // the end of the list.
                    try{
                      maxSortOrder = int.Parse(DB.ExecuteScalar("SELECT MAX(sortorder) FROM htblpriorities").ToString());
                        }catch{}
                  
                    maxSortOrder += 1;

                    DB.ExecuteNonQuery ("INSERT INTO htblpriorities(priority, name, color, sortorder) VALUES(@p1,@p2,@p3,@p4)", 
                        DB.NewDBParameter ("@p1", maxprior), DB.NewDBParameter ("@p2", prior), DB.NewDBParameter ("@p3", color), DB.NewDBParameter ("@p4", maxSortOrder));
                    // Cells of the new table row, in column order: id, bar image, HTML-encoded
                    // name, colour picker bound to the new id, down and up arrows, translation
                    // link and sort order. The user-supplied name and colour are HTML-encoded
                    // before they go into markup.
                    string[] rijen = { maxprior.ToString (), "<img alt=\"\" src=\"" + General.PathPrefix() + "images/bar.png\"/>",HttpUtility.HtmlEncode(prior), "<input type=\"text\" data-type=\"prioritycolor\" data-id=\"" + maxprior.ToString() + "\" class=\"colorSelect stylish\" style=\"background-color: " + HttpUtility.HtmlEncode(color) + "\"/>", "<a href=\"#\" class=\"down\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_down.png\" /></a><a href=\"#\" class=\"up\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_up.png\" /></a>","<a href=\"#\" class=\"alteritemlanguages\" data-type=\"priority\" data-id=\""+maxprior.ToString()+"\"><img alt=\"lang\" src=\"" + General.PathPrefix () + "images/translate.png\" /></a>", maxSortOrder.ToString() };
                    jsReturnObj.AddedRows.Add (rijen);
                    // The cache refresh runs after the insert so the cached priority list picks up
                    // the new row.
                    PriorityController.UpdatePriority (maxprior);
                    LoggingController.InsertLogItem (2, "Added ticket priority: '" + prior + "'. (Ticket priorities)", prior, User.Current ());
                }
            }
            catch(Exception ex)
            {
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}			
				jsReturnObj.Error = true;
				jsReturnObj.Emsg = ex.Message;
				// On failure the posted original value is sent back as the only row, so the page
				// can put back what was shown before the edit.
				jsReturnObj.AddedRows.Add(new String[]{respC.Request["originalvalue"]});
            }
            // Clears anything already buffered so that only the JSON object reaches the client.
            respP.Response.Clear ();
            respP.Response.Write (jsReturnObj.GetJson ());
        }

        /// <summary>
        /// Deletes priority id and moves everything that used it over to newid, then returns oldid
        /// and newid as JSON. Both ids are parsed outside the try block, so bad input throws out of
        /// the method.
        /// </summary>
        private static void DelPriority ()
        {
            HttpContext respC = HttpContext.Current;
            Page respP = (Page) HttpContext.Current.Handler;
            int id = int.Parse (respC.Request["id"]);
            int newid = int.Parse(respC.Request["newid"]);
			var jsReturnObj = new JsReturnObject();
            // Ids of e-mail templates that are linked to the old priority and still need a link to
            // the new one.
            List<int> operationalValues = new List<int>();

            //Templates that can't be shared with the old parameter
            List<int> templateConflicts = new List<int>();

            // The default priority is read from the setup table cached in Application state and
            // can never be deleted.
            try {
                //Prevent deleting default priority, or makes people pull their hair out.
                if (((DataTable) respC.Application["hdsetup"]).Rows[0]["defaultpriority"].ToString () == id.ToString ()) {
                    throw new Exceptions.CustomException ("Cannot delete the default priority.");
                }

                //Check email templates.
                string name = PriorityController.GetCachedPriority(id).Name;
                // Both template selections below are lazy LINQ queries over the cached templates.
                // They are not database reads, and they run again each time they are enumerated.
                Dictionary<int, EmailTemplate> allEmailTemplates = EmailTemplateController.GetCachedEmailTemplates ();
                // Templates that currently list the priority being deleted.
                var templatesWithId = allEmailTemplates.Where (x => x.Value.Priorities.Any (y=> y.PriorityID == id));

                //To prevent selecting them twice.
				var templateLinks = allEmailTemplates.Where (x => x.Value.Priorities.Any (y=> y.PriorityID == newid));

                // A conflict is a template on the old priority for which a different template with
                // the same ReplyType already uses the new priority. Moving it over would give that
                // reply type two templates for one priority. For example, template 5 (reply type
                // A) on priority 2 and template 7 (type A) on priority 3: deleting 2 into 3 yields
                // conflicts [5]. A template linked to both priorities matches itself by TemplateID
                // and is not a conflict.
                templateConflicts  = templatesWithId.Where (x => templateLinks.Any (y => y.Value.ReplyType == x.Value.ReplyType && y.Value.TemplateID != x.Value.TemplateID)).Select(z => z.Value.TemplateID).ToList();


                // With no conflicts, only templates not already linked to newid are kept. That way
                // the insert loop never adds a template and priority pair that already exists.
                if(!templateConflicts.ListAny()){
                 operationalValues = templatesWithId.Where (x => templateLinks.All (y => y.Value.TemplateID != x.Value.TemplateID)).Select (z => z.Value.TemplateID).ToList ();
                  }else{
                    // The conflicting template ids go back to the client in ReturnValues before
                    // the exception is thrown, so the page can list them.
                    jsReturnObj.ReturnValues["templateConflicts"] = templateConflicts; 
                     throw new Exceptions.CustomException ("One or more E-mail templates conflicted while trying to change the priority. Please remove the priority you're trying to delete from these E-mail templates first.");
                  }



                //Check email templates end.
                foreach (int tempId in operationalValues) {
                    // New links are added before the old ones are removed, so every affected
                    // template keeps at least one priority.
                    DB.ExecuteNonQuery ("INSERT htblemailtemplatespriorities (templateid, priority) VALUES (@templateid, @priority)", DB.NewDBParameter ("@templateid", tempId), DB.NewDBParameter ("@priority", newid));
                }

                // Removes every template link to the deleted priority, including links of
                // templates that were already on newid.
                DB.ExecuteNonQuery ("DELETE FROM htblemailtemplatespriorities WHERE priority = @priority", DB.NewDBParameter ("@priority", id));	

                //Check priorities in ticketslas
                foreach (DataRow row in DB.ExecuteDataset (@"SELECT slaid FROM htblslapriorities WHERE priority = @priority AND slaid NOT IN 
													(SELECT slaid FROM htblslapriorities WHERE priority = @newpriority)", DB.NewDBParameter ("@priority", id), DB.NewDBParameter ("@newpriority", newid)).Rows) {
                    // Same pattern for SLAs: only SLAs that have the old priority but not the new
                    // one get a new link, which avoids duplicate pairs. Then all old links are
                    // deleted.
                    DB.ExecuteNonQuery ("INSERT htblslapriorities (slaid, priority) VALUES (@slaid, @priority)", DB.NewDBParameter ("@slaid", row["slaid"]), DB.NewDBParameter ("@priority", newid));
                }
                DB.ExecuteNonQuery ("DELETE FROM htblslapriorities WHERE priority = @priority", DB.NewDBParameter ("@priority", id));	
				
				// Special-rule actions of type 3 refer to a priority through typeid and are
				// repointed to the new priority.
				DB.ExecuteNonQuery("UPDATE htblspecialrulesactions SET typeid = @p1 WHERE type = 3 AND typeid = @p2", DB.NewDBParameter("@p1", newid), DB.NewDBParameter("@p2", id));
                //Update tickets
                DB.ExecuteNonQuery ("UPDATE htblticket SET priority = @newid WHERE priority = @id", DB.NewDBParameter ("@id", id), DB.NewDBParameter ("@newid", newid));
                //Update history
                DB.ExecuteNonQuery ("UPDATE htblhistory SET priority = @p1 WHERE priority = @p2 AND typeid = 3", DB.NewDBParameter ("@p1", newid), DB.NewDBParameter ("@p2", id));
                //Delete priority
                DB.ExecuteNonQuery ("DELETE FROM htblpriorities WHERE priority=@p1", DB.NewDBParameter ("@p1", id));
                //Delete autoassignruleexclusions
                DB.ExecuteNonQuery ("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=5", DB.NewDBParameter ("@p1", id));
                //Delete filter restrictions
                DB.ExecuteNonQuery ("DELETE FROM htblcustomticketfilteritems WHERE type = 2 AND itemid = @p1", DB.NewDBParameter ("@p1", id));
                //Fill in return values.
                jsReturnObj.ReturnValues["oldid"] = id;
                // The client uses oldid and newid to swap the deleted priority for its replacement
                // in the page.
                jsReturnObj.ReturnValues["newid"] = newid;
                //Update cached email templates and priorities.
                foreach (KeyValuePair<int, EmailTemplate> kvp in templatesWithId.ToList ()) {
                    // ToList materialises the query from the cached templates first. Each template
                    // that used the old priority is then reloaded from the database with its new
                    // links.
                    EmailTemplateController.UpdateEmailTemplate (kvp.Key);
                }
                // The priority leaves the cache only after every database change has succeeded.
                PriorityController.DeletePriority (id);
				LoggingController.InsertLogItem(3, "Deleted ticket priority: '" + name + "'. (Ticket priorities)", name, User.Current());
	
            }
            catch (Exception ex) {
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}
				jsReturnObj.Error = true;
				jsReturnObj.Emsg = ex.Message;
            }
            respP.Response.Clear ();
            respP.Response.Write (jsReturnObj.GetJson ());
        }

        /// <summary>
        /// Changes one text column of a custom field, identified by fieldid, to the posted value.
        /// It returns the value as the only row, or the original value together with an error.
        /// </summary>
        private static void EditCustomField () {

            HttpContext respC = HttpContext.Current;
			JsReturnObject R;
            Page respP = (Page) HttpContext.Current.Handler;
			R = new JsReturnObject();

            try {
                int fieldid = int.Parse (respC.Request["fieldid"]);
                string field = "";
                if (respC.Request["name"] == null) {
                    field = "name";
                }
                else if (respC.Request["labeltext"] == null) {
                    field = "labeltext";
                }
                // The column name is put directly into the SQL text. The value and the id go in as
                // parameters.
                DB.ExecuteNonQuery ("UPDATE htblcustomfields SET " + field + "=@p1 WHERE fieldid=@p2", DB.NewDBParameter ("@p1", respC.Request["value"]), DB.NewDBParameter ("@p2", fieldid));
                HDCustomFieldController.UpdateCustomField (fieldid);
                // All ticket types are refreshed because the cached ticket types embed custom
                // field data.
                TicketTypeController.UpdateAllTicketTypes ();
                
				R.AddedRows.Add(new String[]{respC.Request["value"]});		
                if (respC.Request["name"] == null) {
                    // Which name goes into the log depends on whether the request carried a name
                    // parameter.
                    LoggingController.InsertLogItem(1, "Altered custom field: '" + respC.Request["originalvalue"] + "'. (Ticket custom fields)", User.Current());
                } else {
                    LoggingController.InsertLogItem(1, "Altered custom field: '" + respC.Request["name"] + "'. (Ticket custom fields)", User.Current());
                }
            }
            catch (Exception ex) {
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}
				R.Error = true;
				R.Emsg = ex.Message;
				// On failure the original value is returned so the inline editor can restore it.
				R.AddedRows.Add(new String[]{respC.Request["originalvalue"]});
            }
            respP.Response.Write (R.GetJson ());
        }

        /// <summary>
        /// Stores a new type id for a custom field and refreshes the field and ticket-type caches.
        /// It answers with the plain text "ok" or the exception message.
        /// </summary>
        private static void EditCustomFieldType () {

            HttpContext respC = HttpContext.Current;
            Page respP = (Page) HttpContext.Current.Handler;
            int fieldid = int.Parse (respC.Request["fieldid"]);
            string type = respC.Request["type"];
            try {
                DB.ExecuteNonQuery ("UPDATE htblcustomfields SET type=@p1 WHERE fieldid=@p2", DB.NewDBParameter ("@p1", type), DB.NewDBParameter ("@p2", fieldid));
                HDCustomFieldController.UpdateCustomField (fieldid);
                TicketTypeController.UpdateAllTicketTypes ();
                respP.Response.Write ("ok");
                LoggingController.InsertLogItem (1, "Altered 'Type' in ticket custom fields table. (Ticket custom fields)", User.Current ());
            }
            catch (Exception e) {
                respP.Response.Write (e.Message);
            }
        }

        /// <summary>
        /// Creates a custom field from the posted name, type, label and up to nroffields values
        /// (val1, val2, …). It inserts the field and its values and returns the HTML cells of the
        /// new table row as JSON.
        /// </summary>
        private static void AddCustomField ()
        {
            HttpContext HttpC = HttpContext.Current;
            Page HttpP = (Page) HttpContext.Current.Handler;

			// Despite its name, this holds the custom field type id parsed from the type
			// parameter.
			int maxValue;
			// Stays 0 until the field row is inserted. The catch block uses it to remove a partly
			// created field.
			int id = 0;
			string temp;
			var jsReturnObj = new JsReturnObject();	
			
            try {
                temp = HttpC.Request["name"];
                if (temp.Length > 500) {
					throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 500 characters)", Tr.TranslationEncoding.Html));
                }
                maxValue = int.Parse (HttpC.Request["type"]);

                string description = HttpC.Request["labeltext"];

                int aantalFields = int.Parse (HttpC.Request["nroffields"]);
                int show;
                // Only the presence of the show parameter matters, not its value: any posted value
                // means show in overview.
                if (HttpC.Request["show"] != null) {
                    show = 1;
                }
                else {
                    show = 0;
                }
				List<string> valuesList = new List<string>();
				int valueCount = 0;
				string concatValues = "";
				// Empty values are skipped. The rest are checked for length and case-insensitive
				// duplicates, so "Red" and "red" count as a duplicate. They are then collected and
				// concatenated for the checksum.
				for (int i = 1; i < aantalFields + 1; i++) {
					if (HttpC.Request["val" + i] != "") {
						if (HttpC.Request["val" + i].Length > 500)
						{
							throw new Exceptions.CustomException(Tr.Do("Please enter a shorter value.", Tr.TranslationEncoding.Html));
						}
						valueCount++;
						foreach (string tempval in valuesList)
						{		
							if (tempval.ToLowerInvariant() == HttpC.Request["val" + i].ToLowerInvariant())
							{
								throw new Exceptions.CustomException("A duplicate value was filled in.");
							}
						}
						valuesList.Add(HttpC.Request["val" + i]);
						concatValues += HttpC.Request["val" + i];
					}
				}	
				// Types 4, 5, 10 and 12 are the types that carry a value list. For them at least
				// one non-empty value is required. The same four types control whether the Show
				// values link appears below.
				if (maxValue == 4 || maxValue == 5 || maxValue == 10 || maxValue == 12) {
					if (valueCount == 0) {
						throw new Exceptions.CustomException("There were no values to add to the custom field");
					}
				}
				
				// A separate pass rejects any value containing a comma before anything is written
				// to the database.
				for (int i = 1; i < aantalFields + 1; i++) {
                    if (HttpC.Request["val" + i] != "" && HttpC.Request["val" + i].Contains(",")) {
                        throw new Exceptions.CustomException("Values cannot contain commas.");
                    }
                }

                // The checksum covers the name followed by the concatenated non-empty values. For
                // example, the name "Size" with values "S" and "M" is checked against "SizeSM".
                // With an empty name or a bad checksum nothing is inserted and no rows are
                // returned.
                if (temp != "" && General.ValidChecksum(HttpC.Request["chksm"], temp + concatValues) ) {

                   // New fields are always editable and shown in the summary. Overview visibility
                   // comes from the show flag.
                   DB.ExecuteInsert ("INSERT INTO htblcustomfields(name, type, labeltext, editable, showinoverview, showinsummary) VALUES(@p2,@p3,@p4,1,@p5,@p6)", out id,
                        DB.NewDBParameter ("@p2", temp), DB.NewDBParameter ("@p3", maxValue), DB.NewDBParameter ("@p4", description),
                        DB.NewDBParameter ("@p5", show), DB.NewDBParameter ("@p6", 1));

                    // Builds the values cell. Value-list types get a visible Show values link, and
                    // the other types get the No values needed text. Both sit above a hidden block
                    // that holds the values.
                    string fields = "<a href=\"#\" class=\"showdetails\" " + ((maxValue != 4 && maxValue != 5 && maxValue != 10 && maxValue != 12) ? "style=\"display: none;\"" : "") + "><img src=\"" + General.PathPrefix () + "images/expand.gif\" width=\"9\" height=\"9\" style=\"padding-top:1px\"/>&nbsp;Show values</a>";
                    fields += "<span class=\"shownovalues\" style=\"color: lightgrey; " + ((maxValue == 4 || maxValue == 5 || maxValue == 10 || maxValue == 12) ? "display: none;" : "") + "\">No values needed.</span>";
                    fields += "<div style=\"display: none;\"><a href=\"#\" class=\"btn addvalues\" data-fid=\"" + id + "\" style=\"margin-left: 5px; margin-top: 10px; margin-bottom: 5px;\"><img src=\"";
                    fields +=  General.PathPrefix () + "images/plus.png\" width=\"10\" height=\"10\" style=\"padding-top:2px;\"/>&nbsp;Values</a>";
                    
                    
                    int cust_val_id;
					// Every new field gets a "Filled In" value with white colours, whatever its
					// type.
					DB.ExecuteInsert ("INSERT htblcustomfieldvalues (fieldid, value, color,color2) VALUES(@p1,@p2,@p3,@p4)", out cust_val_id,
                        DB.NewDBParameter ("@p1", id), DB.NewDBParameter ("@p2", "Filled In"), DB.NewDBParameter ("@p3", "#ffffff"), DB.NewDBParameter("@p4","#ffffff"));
					// Type 3 also gets the two values "1" and "0".
					if(maxValue == 3){
						DB.ExecuteInsert("INSERT htblcustomfieldvalues (fieldid, value, color,color2) VALUES(@p1,@p2,@p3,@p4)", out cust_val_id,
                            DB.NewDBParameter ("@p1",id), DB.NewDBParameter ("@p2", "1"), DB.NewDBParameter ("@p3", "#ffffff"), DB.NewDBParameter ("@p4","#ffffff"));
						DB.ExecuteInsert ("INSERT htblcustomfieldvalues (fieldid, value, color,color2) VALUES(@p1,@p2,@p3,@p4)", out cust_val_id,
                            DB.NewDBParameter ("@p1",id), DB.NewDBParameter ("@p2", "0"), DB.NewDBParameter ("@p3", "#ffffff"), DB.NewDBParameter ("@p4","#ffffff"));
					}
                    for (int i = 1; i < aantalFields + 1; i++) {
						if (HttpC.Request["val" + i] != "") {
							// A value without a posted colour falls back to white.
							string c1 = !String.IsNullOrWhiteSpace(HttpC.Request["color" + i])? HttpC.Request["color" + i] : "#ffffff";
							string c2 = !String.IsNullOrWhiteSpace(HttpC.Request["color" + i])? HttpC.Request["color2" + i] : "#ffffff";
                            DB.ExecuteInsert ("INSERT htblcustomfieldvalues (fieldid, value, color,color2) VALUES(@p1,@p2,@p3,@p4)", out cust_val_id,
                                DB.NewDBParameter ("@p1", id), DB.NewDBParameter ("@p2", HttpC.Request["val" + i]), DB.NewDBParameter ("@p3", c1), DB.NewDBParameter ("@p4", c2));

                            // Each stored value gets a row tagged with its new fieldvalueid, so
                            // later edits and removals in the page can address it.
                            fields += @"<div style=""width: 100%;"" data-fvid=""" + cust_val_id + @"""><div class=""lijntje"">";
                            // The colour swatch is shown only for type 10. Its image name is
                            // color2 with the leading # removed.
                            fields += @"<div class=""customfieldcolorselect"" style=""" + (maxValue != 10 ? "display: none;" : "") + @"""><img alt="""" src=""" + General.PathPrefix () + @"images/dynamic/" + HttpUtility.HtmlEncode(HttpC.Request["color2" + i].Replace ("#", "")) + @".png"" width=""16"" height=""16""/></div>";
                            fields += @"<a href=""#"" style=""float: right; margin-right: 10px;"" class=""removevalue""><img src=""" + General.PathPrefix () + @"images/delete16.png"" /></a>";
                            fields += @"<span class=""grr editcustomvalue"" title=""" + HttpUtility.HtmlEncode(HttpC.Request["val" + i]) + @""">" + HttpUtility.HtmlEncode(HttpC.Request["val" + i]) + @"</span></div></div>";
                        }

                    }
                    fields += "</div>";
                    //Build the HTML sauce to replace the custom field type with.
                    DataTable ft = DB.ExecuteDataset ("SELECT * FROM tsysCustomFieldTypes ORDER BY typename ASC");
                    string fieldTypes = "<select class=\"customtypeselect\" title=\"type\" name=\"type\" style=\"font-size:11px;\"><optgroup>";
                    foreach (DataRow ftrow in ft.Rows) {
                        // Lists every field type sorted by name and preselects the type just
                        // created. The cast needs typeid to be an integer column.
                        fieldTypes += @"<option value=""" + ftrow["typeid"] + @"""" + (maxValue == (int) ftrow["typeid"] ? "selected=\"selected\"" : "") + ">" + ftrow["typename"] + @"</option>";
                    }
                    fieldTypes += "</select>";
                    HDCustomFieldController.UpdateCustomField (id);
                    TicketTypeController.UpdateAllTicketTypes ();
                    // Cells of the new table row: id, encoded name, encoded label, type select,
                    // "No", values block, translation link and delete link.
                    string[] rows = { id.ToString (), HttpUtility.HtmlEncode(temp), HttpUtility.HtmlEncode(description), fieldTypes, "No", fields, "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"customfield\" data-id=\"" + id + "\"><img alt=\"lang\" src=\"" + General.PathPrefix () + "images/translate.png\" /></a>", "<a href=\"#\" class=\"delcustomfield\"><img src=\"../../images/delete16.png\" /></a>" };
                    jsReturnObj.AddedRows.Add (rows);
                }
                LoggingController.InsertLogItem (2, "Added custom field: '" + temp + "'. (Ticket custom fields)", temp, User.Current ());
            }
            catch (Exception ex) {
                // Deletes the field row if the failure came after its insert. Before the insert,
                // id is still 0.
                DB.ExecuteNonQuery ("DELETE htblcustomfields WHERE fieldid = @fieldid", DB.NewDBParameter ("@fieldid", id));
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}
				jsReturnObj.Error = true;
				jsReturnObj.Emsg = ex.Message;
				jsReturnObj.AddedRows.Add(new String[]{HttpC.Request["originalvalue"]});
            }

            HttpP.Response.Clear ();
            HttpP.Response.Write (jsReturnObj.GetJson ());
        }

        /// <summary>
        /// Deletes a custom field, every ticket-type field that depends on it, and its filter
        /// restrictions, then returns JSON. The fieldid is parsed outside the try block.
        /// </summary>
        private static void DelCustomField () 
		{
            HttpContext HttpC = HttpContext.Current;
			int id;
			var jsReturnObj = new JsReturnObject();
			
            Page HttpP = (Page) HttpContext.Current.Handler;
            id = int.Parse (HttpC.Request["fieldid"]);
            try {
                // The name is read before any delete so the log item can still show it.
                var fieldName = (string) DB.ExecuteScalar ("select name from htblcustomfields where fieldid = @fieldid", DB.NewDBParameter ("@fieldid", id));

                // Finds ticket-type custom fields that are linked to one of this field's values
                // through the value-link table, meaning fields whose display hangs on a value of
                // this field. Each is removed together with its own dependants.
                foreach (DataRow row in DB.ExecuteDataset (@"SELECT htbltickettypecustomfield.tickettypecustomfieldid FROM htbltickettypecustomfield
                                    JOIN htblcustomfieldvaluelinks ON htblcustomfieldvaluelinks.fieldid = htbltickettypecustomfield.tickettypecustomfieldid
                                    JOIN htblcustomfieldvalues oN htblcustomfieldvalues.fieldvalueid = htblcustomfieldvaluelinks.fieldvalueid
                                    JOIN htblcustomfields ON htblcustomfields.fieldid = htblcustomfieldvalues.fieldid
                                    WHERE htblcustomfields.fieldid = @fieldid",
                    DB.NewDBParameter ("@fieldid", id)).Rows) {
                    DeleteRelatedCustomField ((int) row["tickettypecustomfieldid"]);
                }
                DB.ExecuteNonQuery ("DELETE FROM htblcustomfields WHERE fieldid=@p1", DB.NewDBParameter ("@p1", id));
                // Filter items of types 7 and 8 refer to custom fields through itemid.
                DB.ExecuteNonQuery ("DELETE FROM htblcustomticketfilteritems WHERE (type = 7 OR type = 8) AND itemid = @p1", DB.NewDBParameter ("@p1", id));
                HDCustomFieldController.DeleteCustomField (id);
                TicketTypeController.UpdateAllTicketTypes ();
                LoggingController.InsertLogItem (3, "Deleted custom field: " + fieldName + ". (Ticket custom fields)", fieldName, User.Current ());
            }
            catch (Exception ex) {
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}	
				jsReturnObj.Error = true;
				jsReturnObj.Emsg = ex.Message;			
			}
			
            HttpP.Response.Clear ();
            HttpP.Response.Write (jsReturnObj.GetJson ());
        }

		/// <summary>
		/// Removes one ticket-type custom field and, depth first, every ticket-type field linked to
		/// one of its values. Children are deleted through recursion before the field itself. For
		/// example, if A has a value linked to B and B has a value linked to C, the order is C, B,
		/// A.
		/// </summary>
		private static void DeleteRelatedCustomField(int typeFieldid)
		{
			foreach (DataRow row in DB.ExecuteDataset (@"SELECT childfield.tickettypecustomfieldid FROM htbltickettypecustomfield
                            JOIN htblcustomfields ON htblcustomfields.fieldid = htbltickettypecustomfield.fieldid
                            JOIN htblcustomfieldvalues oN htblcustomfieldvalues.fieldid = htblcustomfields.fieldid
                            JOIN htblcustomfieldvaluelinks ON htblcustomfieldvaluelinks.fieldvalueid = htblcustomfieldvalues.fieldvalueid
                            JOIN htbltickettypecustomfield childfield ON childfield.tickettypecustomfieldid = htblcustomfieldvaluelinks.fieldid
                            WHERE htbltickettypecustomfield.tickettypecustomfieldid = @typeFieldid",
								DB.NewDBParameter ("@typeFieldid", typeFieldid)).Rows) 
			{
				DeleteRelatedCustomField((int)row["tickettypecustomfieldid"]);
            }
			// Runs after the recursive loop, so each field is deleted only once all fields that
			// depend on it are gone.
			DB.ExecuteNonQuery ("DELETE FROM htbltickettypecustomfield WHERE tickettypecustomfieldid=@typeFieldid", DB.NewDBParameter ("@typeFieldid", typeFieldid));
		}



        /// <summary>
        /// Returns the part after the last '/': "img/a/b.png" gives "b.png", a path with no slash
        /// is returned whole, and a trailing slash gives an empty string.
        /// </summary>
        internal static string getFileName (string path) {
            return path.Split ('/').Last ();
        }
		
		
		/// <summary>
		/// Renames a ticket template. The trimmed name must be 1 to 100 characters and unique
		/// within the template's category. The method returns the posted value as the only row, or
		/// an error.
		/// </summary>
		private static void EditTemplate()
		{
            HttpContext respC = HttpContext.Current;	
			JsReturnObject jsReturnObj;
			Page respP = (Page) HttpContext.Current.Handler;	
			jsReturnObj = new JsReturnObject();
            int templateID = int.Parse(respC.Request["templateid"]);
            // The value is trimmed before validation, so a name of spaces only counts as empty.
            string value = respC.Request["value"].Trim();	

            try
            {	
                if(value.Length > 100)
                {
                    throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html));
                }
                if (string.IsNullOrEmpty(value))
                {
                    // A plain Exception, unlike the length check, so this message also goes to the
                    // error log file.
                    throw new Exception("Please enter a valid name.");
                }
                var categoryID = int.Parse(DB.ExecuteScalar("SELECT categoryid FROM htbltemplates WHERE templateid = @templateid", DB.NewDBParameter("@templateid", templateID)).ToString());
                // Looks for another template in the same category with the new name. The
                // template's own row is excluded, so saving an unchanged name passes.
                if (DB.ExecuteDataset("SELECT name FROM htbltemplates WHERE categoryid = @categoryid AND name = @name AND templateid <> @templateid", DB.NewDBParameter("@categoryid", categoryID), DB.NewDBParameter("@templateid", templateID), DB.NewDBParameter("@name", value)).Rows.Count > 0)
                {
                    throw new Exception("This template name is already used in this category.");
                }
				DB.ExecuteNonQuery("UPDATE htbltemplates SET name=@p1 WHERE templateid=@p2", DB.NewDBParameter("@p1", value), DB.NewDBParameter("@p2", templateID));
				// The untrimmed posted value is echoed back, while the trimmed value is the one
				// stored.
				jsReturnObj.AddedRows.Add(new String[]{respC.Request["value"]});
				LoggingController.InsertLogItem(1, "Altered ticket template: " + respC.Request["originalvalue"] + ". (Ticket templates)", respC.Request["originalvalue"], value, User.Current());
				// Refreshes the cached template after the update and the log item.
				TemplateController.UpdateTemplate(templateID);
			}	
			catch(Exception ex )
			{
				if (ex.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}
				jsReturnObj.Emsg = ex.Message;
				jsReturnObj.Error = true;
			}
			
			respP.Response.Write(jsReturnObj.GetJson());
		}
		
	}
}
