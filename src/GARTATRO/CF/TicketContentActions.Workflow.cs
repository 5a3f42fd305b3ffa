/*
 * Handles requests that edit helpdesk workflow settings: ticket state order and replacements,
 * ticket type flags, teams and note types, setup selects, custom field values, template categories
 * and ticket sources. Each handler reads its arguments from HttpContext.Current.Request and
 * changes the database. It then refreshes the matching cached controller entry and writes an audit
 * log item, in that order, so cache and log follow the committed change. Most handlers answer by
 * writing a JsReturnObject as JSON to the current Page's response, while DifferentState and
 * DifferentType answer errors with a plain-text HTTP 500. CustomException carries validation
 * messages and is reported without being written to the error log file.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace GARTATRO.CF {
	public static partial class TicketContentActions {

		#region "Tickets - Workflow - Edit Ticket States"

		/// <summary>
		/// Swaps the sort order of two ticket states: state 'id' takes 'sort2' and state 'oid'
		/// takes 'sort'. For example id=4, sort=1, oid=9, sort2=2 leaves state 4 at 2 and state 9
		/// at 1. Both updates run before the state cache is rebuilt, so the rebuilt cache reflects
		/// both rows.
		/// </summary>
		private static void StateSortChange(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			// Parsed before the try block, so a missing or non-numeric argument throws out of the
			// method instead of producing a JSON error reply.
			int state = int.Parse(c.Request["id"]);
			int oldstate = int.Parse(c.Request["oid"]);
			int sortid = int.Parse(c.Request["sort"]);
			int oldsortid = int.Parse(c.Request["sort2"]);

			try{
				DB.ExecuteDataset("UPDATE htblticketstates SET sortorder = @p1 WHERE ticketstateid = @p2", DB.NewDBParameter("@p1", oldsortid), DB.NewDBParameter("@p2", state));
				DB.ExecuteDataset("UPDATE htblticketstates SET sortorder = @p1 WHERE ticketstateid = @p2", DB.NewDBParameter("@p1", sortid), DB.NewDBParameter("@p2", oldstate));

				Controllers.StateController.UpdateAllStates();

				Controllers.LoggingController.InsertLogItem(1, "Altered positions of ticket states table elements. (Ticket states)", User.Current());

			}catch(Exception e){
				// Exact type check: a plain CustomException is only returned to the client, while
				// anything else, including subclasses of CustomException, is also logged to file.
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			// Written whether or not an error occurred; the client tells the cases apart by the
			// Error flag.
			p.Response.Write( jr.GetJson() );

		}

		#endregion
		#region "Tickets - Workflow - Edit Ticket types"

		/// <summary>
		/// Toggles one boolean column of a ticket type, exactly one per request: the first of
		/// ignoredefaultstate, timeworked, initialpriority and addccusers present in the request
		/// wins, and if none is present the 'enabled' argument is required. Each branch reads the
		/// old value before updating so the log item can record old and new state. The integer is
		/// stored as sent and becomes a bool only for the log, so 0 logs as false and any other
		/// number as true.
		/// </summary>
		private static void TypeEnabling(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			int id = int.Parse(c.Request["tickettypeid"]);

			try{

				// The type name is read only for the log messages.
				string name = (string)DB.ExecuteScalar("Select typename from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));

				if(c.Request["ignoredefaultstate"] != null){
					int ignoredefaultstate = int.Parse(c.Request["ignoredefaultstate"]);
					// The cast needs a non-null bit column; a null would throw and be reported as
					// an error.
					bool origdefaultstate = (bool)DB.ExecuteScalar("Select ignoredefaultstate from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
					DB.ExecuteNonQuery("UPDATE htbltickettypes SET ignoredefaultstate = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", ignoredefaultstate), DB.NewDBParameter("@p2", id));
					Controllers.LoggingController.InsertLogItem(1, "Altered 'Ignore default state' checkbox in ticket types table, row '" + name + "'.", origdefaultstate, Convert.ToBoolean(ignoredefaultstate), User.Current(), "checkbox");
				} else if(c.Request["timeworked"] != null){
					int timeworked = int.Parse(c.Request["timeworked"]);
					bool origtimeworked = (bool)DB.ExecuteScalar("Select timeworked from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
					DB.ExecuteNonQuery("UPDATE htbltickettypes SET timeworked = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", timeworked), DB.NewDBParameter("@p2", id));
					Controllers.LoggingController.InsertLogItem(1, "Altered 'Input worktime' checkbox in ticket types table, row '" + name + "'.", origtimeworked, Convert.ToBoolean(timeworked), User.Current(), "checkbox");
				} else if(c.Request["initialpriority"] != null){
					int initialpriority = int.Parse(c.Request["initialpriority"]);
					bool originitialpriority = (bool)DB.ExecuteScalar("Select initialpriority from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
					DB.ExecuteNonQuery("UPDATE htbltickettypes SET initialpriority = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", initialpriority), DB.NewDBParameter("@p2", id));
					Controllers.LoggingController.InsertLogItem(1, "Altered 'User sets initial priority' checkbox in ticket types table, row '" + name + "'.", originitialpriority, Convert.ToBoolean(initialpriority), User.Current(), "checkbox");
				} else if(c.Request["addccusers"] != null){
					int addccusers = int.Parse(c.Request["addccusers"]);
					bool origaddccusers = (bool)DB.ExecuteScalar("Select addccusers from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
					DB.ExecuteNonQuery("UPDATE htbltickettypes SET addccusers = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", addccusers), DB.NewDBParameter("@p2", id));
					Controllers.LoggingController.InsertLogItem(1, "Altered 'User may add CC users' checkbox in ticket types table, row '" + name + "'.", origaddccusers, Convert.ToBoolean(addccusers), User.Current(), "checkbox");
				} else {
					int enable = int.Parse(c.Request["enabled"]);
					bool origEnable = (bool)DB.ExecuteScalar("Select enabled from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
					DB.ExecuteNonQuery("UPDATE htbltickettypes SET enabled = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", enable), DB.NewDBParameter("@p2", id));
					Controllers.LoggingController.InsertLogItem(1, "Altered 'Enabled' checkbox in ticket types table, row '" + name + "'.", origEnable, Convert.ToBoolean(enable), User.Current(), "checkbox");
				}

				// Refreshes this ticket type's cached copy after whichever column changed.
				Controllers.TicketTypeController.UpdateTicketType(id);

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );

		}

		/// <summary>
		/// Writes the integer 'val' into the htblsetup column named by 'type'. The UPDATE has no
		/// WHERE clause, so every row of the table gets the value. Only the default ticket type and
		/// default priority columns have a log message; other columns change without a log item.
		/// </summary>
		private static void SelectChange(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			string field = c.Request["type"];
			int val = int.Parse(c.Request["val"]);

			try{
				// A column name cannot be a SQL parameter, so it is spliced into the statement;
				// this check limits it to letters, digits and underscores, and the brackets quote
				// it as an identifier. Null or any other value is rejected with a CustomException.
				if(field == null || !Regex.IsMatch(field, "^[A-Za-z0-9_]+$")){
					throw new Exceptions.CustomException("Invalid setting.");
				}
				DB.ExecuteNonQuery("UPDATE htblsetup SET [" + field + "]=@p1", DB.NewDBParameter("@p1", val));
				// Reloads the cached setup so later requests see the new value.
				General.UpdateHdSetup();

				switch (field)
				{
					case "defaulttickettype" :
						Controllers.LoggingController.InsertLogItem(1, "Altered 'Default ticket type'. (Ticket types)", User.Current());
						break;
					case "defaultpriority" :
						Controllers.LoggingController.InsertLogItem(1, "Altered 'Default priority'. (Ticket priorities)", User.Current());
						break;
				}

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );

		}

		/// <summary>
		/// Sets or clears the state that users see in place of this one (replacementid); 0 clears
		/// it by storing NULL. Two checks keep replacements one level deep: the chosen state must
		/// not itself show a different state, and this state must not already be shown instead of
		/// another state. For example, if state 7 shows state 3, then picking 7 as the replacement
		/// of 5 fails, and so does giving state 3 a replacement. Choosing the state itself skips
		/// both checks.
		/// </summary>
		private static void DifferentState(){

			HttpContext c = HttpContext.Current;
			Page p = (Page)HttpContext.Current.Handler ;

			int stateid = int.Parse(c.Request["ticketstateid"]);
			int differentstate = int.Parse(c.Request["differentstate"]);

			try{
				if(stateid != differentstate){
					if(differentstate != 0 && DB.ExecuteDataset("SELECT replacementid FROM htblticketstates WHERE ticketstateid = @p1 AND replacementid IS NOT NULL AND replacementid <> 0", DB.NewDBParameter("@p1", differentstate)).Rows.Count > 0){
						throw new Exceptions.CustomException("<b>" + Controllers.StateController.GetCachedState(differentstate).Name + "</b> shows a different state to users.");
					} else if(differentstate != 0 && DB.ExecuteDataset("SELECT ticketstateid FROM htblticketstates WHERE replacementid = @p1 AND ticketstateid <> @p1", DB.NewDBParameter("@p1", stateid)).Rows.Count > 0){
						throw new Exceptions.CustomException("<b>" + Controllers.StateController.GetCachedState(stateid).Name + "</b> is used to show to users instead of a different state.");
					}
				}

				// The cast to object lets the conditional mix DBNull and int.
				DB.ExecuteNonQuery("UPDATE htblticketstates SET replacementid=@p1 WHERE ticketstateid=@p2", DB.NewDBParameter("@p1", differentstate == 0 ? DBNull.Value : (object)differentstate), DB.NewDBParameter("@p2", stateid));
				Controllers.StateController.UpdateState(stateid);

				Controllers.LoggingController.InsertLogItem(1, "Altered 'Show different state to users' in ticket states table. (Ticket states)", User.Current());

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				// Errors go back as a 500 with the message as body; TrySkipIisCustomErrors keeps
				// IIS from replacing that body with its own error page. A success writes nothing.
				p.Response.TrySkipIisCustomErrors = true;
				p.Response.StatusCode = 500;
				p.Response.Write(e.Message);
			}

		}

		/// <summary>
		/// Stores the default note type of a ticket type and refreshes its cache; arguments are
		/// parsed before the try block, as in StateSortChange.
		/// </summary>
		private static void EditDefaultNoteType(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			int typeid = int.Parse(c.Request["tickettypeid"]);

			int notetype = int.Parse(c.Request["defnotetype"]);

			try{

				DB.ExecuteNonQuery("UPDATE htbltickettypes SET notetype = @p1 WHERE tickettypeid = @p2", DB.NewDBParameter("@p1", notetype), DB.NewDBParameter("@p2", typeid));
				Controllers.TicketTypeController.UpdateTicketType(typeid);
				Controllers.LoggingController.InsertLogItem(1, "Altered 'Default note type' in ticket types table. (Ticket types)", User.Current());

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );
		}

		#endregion
		
		#region "Edit Custom Fields"

		/// <summary>
		/// Renames one value of a custom field. The new text is checked against the cached values
		/// of field 'fid', then for length (at most 500) and for being non-blank. The field whose
		/// cache is refreshed is read from the database by 'fvid', not taken from 'fid'.
		/// </summary>
		private static void EditCustomFieldValueTxt(){

			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			HttpContext c = HttpContext.Current;
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				int fieldvalueid = int.Parse(c.Request["fvid"]);
				int i = 0;

				// A match only counts if it belongs to another value and case is ignored, so
				// re-saving the same value with changed letter case passes.
				foreach(Models.CustomFieldValue fv in Controllers.HDCustomFieldController.GetClonedCachedCustomFields()[int.Parse(c.Request["fid"])].Values.Values){
					if(fv.CustomFieldValueID != fieldvalueid && fv.Name.ToLowerInvariant() == c.Request["text"].ToLowerInvariant()){
						throw new Exceptions.CustomException("A duplicate value was filled in.");
					}
				}

				string txt = c.Request["text"];
				if(txt.Length > 500){
					throw new Exceptions.CustomException("Your input contains too many characters.");
				}
				if(txt.Trim() == ""){
					throw new Exceptions.CustomException("There was no value filled in");
				}

				// Gives the field whose cache must be refreshed; the cast needs the value id to
				// exist.
				i = (int)DB.ExecuteScalar("SELECT fieldid FROM htblcustomfieldvalues WHERE fieldvalueid = @p1", DB.NewDBParameter("@p1", fieldvalueid));
				// Parameters bind by name, so listing @p2 first still gives @p1 the text.
				DB.ExecuteNonQuery("UPDATE htblcustomfieldvalues SET [value] = @p1 WHERE fieldvalueid = @p2", DB.NewDBParameter("@p2", fieldvalueid), DB.NewDBParameter("@p1", txt));

				Controllers.HDCustomFieldController.UpdateCustomField(i);
				Controllers.TicketTypeController.UpdateAllTicketTypes();
				Controllers.LoggingController.InsertLogItem(1, "Altered a custom field value: " + txt + ". (Ticket custom fields)", User.Current());

			} catch(SqlException e){
				// SQL Server raises error 8152 when a value is too long for its column; it is
				// shown with the same message as the 500-character check. SqlExceptions are not
				// written to the error log file.
				if(e.Number == 8152){
					jr.Emsg = "Your input contains too many characters.";
				} else{
					jr.Emsg = e.Message;
				}
				jr.Error = true;

			} catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );
		}

		/// <summary>
		/// Returns two counts for custom field 'cfid' in ReturnValues as strings:
		/// relatedFieldsCount for rows linking its values to ticket-type custom fields, and
		/// relatedTicketCount for tickets that have the field.
		/// </summary>
		private static void TestCustomFieldUsage(){
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			HttpContext c = HttpContext.Current;
			Page p = (Page)c.Handler;
			
			try{
				int fieldid = int.Parse(c.Request["cfid"]);

				// Counts joined rows, so a ticket-type field linked to several values of this
				// field is counted once per value.
				int tmp = DB.ExecuteDataset(@"SELECT htbltickettypecustomfield.tickettypecustomfieldid FROM htbltickettypecustomfield
                                    JOIN htblcustomfieldvaluelinks ON htblcustomfieldvaluelinks.fieldid = htbltickettypecustomfield.tickettypecustomfieldid
                                    JOIN htblcustomfieldvalues oN htblcustomfieldvalues.fieldvalueid = htblcustomfieldvaluelinks.fieldvalueid
                                    JOIN htblcustomfields ON htblcustomfields.fieldid = htblcustomfieldvalues.fieldid
                                    WHERE htblcustomfields.fieldid = @fieldid", DB.NewDBParameter("@fieldid", fieldid)).Rows.Count;

				int tmp3 = (int)DB.ExecuteScalar("SELECT COUNT(ticketid) FROM htblticketcustomfield WHERE fieldid = @p1", DB.NewDBParameter("@p1", fieldid));

				jr.ReturnValues.Add("relatedFieldsCount", tmp.ToString());
				jr.ReturnValues.Add("relatedTicketCount", tmp3.ToString());
			} catch(Exception e){
				if (e.GetType() != typeof(Exceptions.CustomException))
				{
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;
			}

			p.Response.Write( jr.GetJson() );
		}

		#endregion

		#region "Tickets - Ticket Types - Workflow - Edit Ticket states"

		/// <summary>
		/// Same rules as DifferentState, applied to ticket types: 0 clears replacementid, the
		/// chosen type must not show another type itself, and this type must not already be shown
		/// in place of another type. The first check ignores a type whose replacementid points at
		/// itself, so such a type can still be chosen. Errors are returned as a plain-text 500.
		/// </summary>
		private static void DifferentType(){

			HttpContext c = HttpContext.Current;
			Page p = (Page)HttpContext.Current.Handler ;

			int typeid = int.Parse(c.Request["tickettypeid"]);
			int differenttype = int.Parse(c.Request["showdifferenttype"]);

			try{
				if(typeid != differenttype){
					if(differenttype != 0 && DB.ExecuteDataset("SELECT replacementid FROM htbltickettypes WHERE tickettypeid = @p1 AND replacementid IS NOT NULL AND replacementid <> 0 AND replacementid <> @p1", DB.NewDBParameter("@p1", differenttype)).Rows.Count > 0){
						throw new Exceptions.CustomException("<b>" + Controllers.TicketTypeController.GetCachedTicketType(differenttype).Name + "</b> shows a different type to users.");
					} else if(differenttype != 0 && DB.ExecuteDataset("SELECT tickettypeid FROM htbltickettypes WHERE replacementid = @p1 AND tickettypeid <> @p1", DB.NewDBParameter("@p1", typeid)).Rows.Count > 0){
						throw new Exceptions.CustomException("<b>" + Controllers.TicketTypeController.GetCachedTicketType(typeid).Name + "</b> is used to show to users instead of a different state.");
					}
				}

				DB.ExecuteNonQuery("UPDATE htbltickettypes SET replacementid=@p1 WHERE tickettypeid=@p2", DB.NewDBParameter("@p1", differenttype == 0 ? DBNull.Value : (object)differenttype), DB.NewDBParameter("@p2", typeid));
				Controllers.TicketTypeController.UpdateTicketType(typeid);

				Controllers.LoggingController.InsertLogItem(1, "Altered 'Show different type to users' in ticket types table. (Ticket types)", User.Current());

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				p.Response.TrySkipIisCustomErrors = true;
				p.Response.StatusCode = 500;
				p.Response.Write(e.Message);
			}

		}

		#endregion

		#region "Ticket Templates - Edit Main options"

		/// <summary>
		/// Adds a template category from the trimmed 'name'. Empty names and names the lookup query
		/// already finds are refused with a plain Exception, which is also logged to file; names
		/// over 100 characters get a translated CustomException. The reply carries one row of
		/// [name, new id].
		/// </summary>
		private static void AddTemplateCategory(){
			string name;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();

			HttpContext c = HttpContext.Current;
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				// A missing 'name' argument makes Trim throw, which is reported as an error.
				name = c.Request["name"].Trim();
				int inc = 0;

				if(String.IsNullOrEmpty(name)){
					throw new Exception("Please enter a valid name.");
				}
				if(name.Length > 100){
					throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html));
				}

				if(DB.ExecuteDataset("SELECT name FROM htbltemplatecategories WHERE name = @name", DB.NewDBParameter("@name", name)).Rows.Count > 0){
					throw new Exception("This name is already in use.");
				}

				// ExecuteInsert returns the new row's id through 'inc', used for the reply and the
				// cache refresh.
				DB.ExecuteInsert("INSERT htbltemplatecategories (name) VALUES (@p1)", out inc, DB.NewDBParameter("@p1", name));

				jr.AddedRows.Add(new string[]{name, inc.ToString()});

				Controllers.TemplateCategoryController.UpdateTemplateCaegory(inc);
				Controllers.LoggingController.InsertLogItem(2, "Added new ticket category: " + name + ". (Ticket templates)", name, User.Current());
			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Emsg = e.Message;
				jr.Error = true;
			}

			p.Response.Write( jr.GetJson() );

		}

		/// <summary>
		/// Renames template category 'categoryid' with the same checks as AddTemplateCategory,
		/// except that the duplicate lookup skips the category itself, so saving an unchanged name
		/// passes. Here the length check runs before the empty check.
		/// </summary>
		private static void EditCategories(){

			HttpContext c = HttpContext.Current;
			string name;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				int id = int.Parse(c.Request["categoryid"]);
				name = c.Request["value"].Trim();
				if(name.Length > 100){
					throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html));
				}
				if(String.IsNullOrEmpty(name)){
					throw new Exception("Please enter a valid name.");
				}

				if(DB.ExecuteDataset("SELECT categoryid FROM htbltemplatecategories WHERE name = @p1 AND categoryid <> @p2", DB.NewDBParameter("@p1", name), DB.NewDBParameter("@p2", id)).Rows.Count > 0){
					throw new Exception("This name is already in use.");
				}

				DB.ExecuteNonQuery("UPDATE htbltemplatecategories SET name=@p1 WHERE categoryid=@p2", DB.NewDBParameter("@p1", name), DB.NewDBParameter("@p2", id));
				// Echoes the raw, untrimmed request value, not the stored trimmed name.
				jr.AddedRows.Add(new string[]{ c.Request["value"] });

				Controllers.TemplateCategoryController.UpdateTemplateCaegory(id);
				// The old name comes from the client's 'originalvalue' argument, not from the
				// database.
				Controllers.LoggingController.InsertLogItem(1, "Altered ticket category: '" + c.Request["originalvalue"] + "'. (Ticket templates)", c.Request["originalvalue"], name, User.Current());
			} catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Emsg = e.Message;
				jr.Error = true;
			}

			p.Response.Write( jr.GetJson() );

		}

		/// <summary>
		/// Deletes a template category, refusing when templates still use it or when it is the only
		/// category left. The name is read first so it can still be logged after the delete.
		/// </summary>
		private static void DeleteCategory(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			int id = int.Parse(c.Request["categoryid"]);

			try{
				string name = (string)DB.ExecuteScalar("Select name from htbltemplatecategories where categoryid = @p1", DB.NewDBParameter("@p1", id));

				if(DB.ExecuteDataset("SELECT templateid FROM htbltemplates WHERE categoryid = @p1", DB.NewDBParameter("@p1", id)).Rows.Count > 0){
					throw new Exceptions.CustomException("This category still has some templates.");
				}
				if(DB.ExecuteDataset("SELECT categoryid FROM htbltemplatecategories").Rows.Count == 1){
					throw new Exceptions.CustomException("The last category cannot be deleted.");
				}

				DB.ExecuteNonQuery("DELETE FROM htbltemplatecategories WHERE categoryid = @p1", DB.NewDBParameter("@p1", id));
				Controllers.TemplateCategoryController.DeleteTemplateCategory(id);
				Controllers.LoggingController.InsertLogItem(3, "Deleted ticket category: '" + name + "'. (Ticket templates)", name, User.Current());

				// Response.Clear below discards buffered output, including this 'ok', before the
				// JSON is written.
				p.Response.Write("ok");

			} catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;
			}
			p.Response.Clear();
			p.Response.Write( jr.GetJson() );

		}

		#endregion


		#region "Tickets - Ticket types - Workflow - Assign Agent team"

		/// <summary>
		/// Replaces the team of a ticket type: the delete followed by the insert leaves one
		/// htbltickettypeteams row for the type, pointing at 'agentteam'. The two statements are
		/// separate calls, so a failed insert leaves the type with no team row.
		/// </summary>
		private static void DifferentTeam(){

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			int typeid = int.Parse(c.Request["tickettypeid"]);
			int agentteam = int.Parse(c.Request["agentteam"]);

			try{

				DB.ExecuteNonQuery("DELETE FROM htbltickettypeteams WHERE tickettypeid = @p1", DB.NewDBParameter("@p1", typeid));
				DB.ExecuteNonQuery("INSERT htbltickettypeteams (tickettypeid, teamid) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", typeid), DB.NewDBParameter("@p2", agentteam));
				Controllers.TicketTypeController.UpdateTicketType(typeid);
				Controllers.LoggingController.InsertLogItem(1, "Altered 'Agent team' in ticket types table. (Ticket types)", User.Current());

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );
		}

		/// <summary>
		/// Builds, per team, a comma-separated list of the ticket type names assigned to it and
		/// returns one [teamid, names] row per team. Rows of one team must come next to each other,
		/// since the text is flushed whenever the team id changes. For example rows (3,'Bug'),
		/// (3,'Change'), (5,NULL) give ['3','Bug, Change'] and ['5','']. The last team is flushed
		/// after the loop; with no teams at all that still adds ['0',''].
		/// </summary>
		private static void TypeTeamChange(){
			string newvalue;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				System.Data.DataTable teams =  DB.ExecuteDataset(@"SELECT htblteams.teamid, htbltickettypes.typename FROM htblteams LEFT OUTER JOIN
                                          htbltickettypeteams ON htblteams.teamid = htbltickettypeteams.teamid LEFT OUTER JOIN
                                          htbltickettypes ON htbltickettypeteams.tickettypeid = htbltickettypes.tickettypeid ORDER BY htblteams.teamname, htbltickettypes.typename");

				int lastid = 0;
				newvalue = "";

				foreach(System.Data.DataRow dr in teams.Rows){
					// lastid 0 marks the first row, which has nothing to flush yet.
					if(lastid != 0 && lastid != int.Parse(dr["teamid"].ToString())){
						jr.AddedRows.Add(new string[]{lastid.ToString(), newvalue});
						newvalue = "";
					}
					lastid = int.Parse(dr["teamid"].ToString());
					if(newvalue != ""){
						newvalue += ", ";
					}
					newvalue += dr["typename"].ToString();
				}

				Controllers.TeamController.UpdateAllTeams();

				jr.AddedRows.Add(new string[]{lastid.ToString(), newvalue});

			}catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;

			}

			p.Response.Write( jr.GetJson() );

		}

		#endregion



		#region "Ticket source"
		/// <summary>
		/// Adds a ticket source and returns one table row for it: [icon image, id, encoded name,
		/// icon select, encoded description, translation link]. 'icons' holds the icon file names
		/// offered in the row's select.
		/// </summary>
		private static void AddTicketSource(List<string> icons){
			int inc;
			string name, imgStr;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();

			HttpContext c = HttpContext.Current;
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				name = c.Request["name"];
				string img = c.Request["icon"];
				string description = c.Request["description"];
				inc = 0;

				// Only empty strings are rejected here; a missing argument is null and passes this
				// check.
				if (name != "" && img != "")
				{
					// The new id is computed here rather than by the insert: highest existing
					// sourceid plus one, raised to at least 51. E.g. highest 12 gives 51, highest
					// 60 gives 61.
					inc = int.Parse(DB.ExecuteScalar("SELECT TOP 1 sourceid FROM htblsource ORDER BY sourceid DESC").ToString()) + 1;
					if(inc < 51){
						inc = 51;
					}
					DB.ExecuteNonQuery("INSERT htblsource (sourceid, name, icon, description) VALUES (@p1,@p2,@p3,@p4)", DB.NewDBParameter("@p1", inc), DB.NewDBParameter("@p2", name), DB.NewDBParameter("@p3", img), DB.NewDBParameter("@p4", description));
				}
				else
				{
					throw new Exceptions.CustomException("Please enter a name and select an icon.");
				}

				imgStr = "<select name=\"sourceicon\" class=\"sourceicon\" title=\"sourceicon\"><option value=\"0\">None selected...</option>";
				foreach (string su in icons)
				{
					// Marks the icon just chosen as selected; each option shows its icon as a
					// background image.
					imgStr += "<option value=\"" + su + "\" " + (img == su ? "selected=\"selected\"" : "") + " style=\"background: url('" + General.PathPrefix() + "helpdesk/icons/" + su + "') left no-repeat; padding-left: 18px; padding-top: 1px; padding-bottom: 1px;\">"+su+"</option>";
				}
				imgStr += "</select>";

				// img sits inside a src attribute, so it is attribute-encoded.
				string iconImg = "<img alt=\"\" src=\"" + General.PathPrefix() + "helpdesk/icons/" + HttpUtility.HtmlAttributeEncode(img) + "\" width=\"16\" height=\"16\"/>";
				string applink = "<a href='#' class='alteritemlanguages' data-type='source' data-id='" + inc + "'><img alt='lang' src='" + General.PathPrefix() + "images/translate.png' width='16' height='16'/></a>";

				jr.AddedRows.Add(new string[]{iconImg, inc.ToString(), HttpUtility.HtmlEncode(name), imgStr, HttpUtility.HtmlEncode(description), applink});

				Controllers.HDSourceController.UpdateHDSource(inc);
				Controllers.LoggingController.InsertLogItem(2, "Added ticket source: '" + name + "'. (Ticket sources)", name, User.Current());

			} catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;
			}

			p.Response.Write( jr.GetJson() );

		}

		/// <summary>
		/// Deletes ticket source 'sid', moving its uses to source 'repl'. Replacement values 2 and
		/// 3 are refused, as is deleting the default source of the cached setup table. Each SLA
		/// linked to the old source but not yet to the replacement gets a link to the replacement,
		/// so no SLA is left without it and no duplicate link is made. Then old links are removed,
		/// tickets are re-pointed, filter items of type 6 naming the source are dropped, and the
		/// source row is deleted before its cache entry.
		/// </summary>
		private static void DelSource(){

			int id, repl;

			HttpContext c = HttpContext.Current;
			GARTATRO.WS.Exclude.JsReturnObject jr = new GARTATRO.WS.Exclude.JsReturnObject();
			Page p = (Page)HttpContext.Current.Handler ;

			try{
				id = int.Parse(c.Request["sid"]);
				repl = int.Parse(c.Request["repl"]);
				if(repl == 3 || repl == 2){
					throw new Exceptions.CustomException("Invalid replacement source.");
				}else if(((System.Data.DataTable)c.Application["hdsetup"]).Rows[0]["defaultsourceid"].ToString() == id.ToString()){
					throw new Exceptions.CustomException("Can't delete the default source.");
				}
				// The name is read from the cache before deletion, for the log.
				string name = Controllers.HDSourceController.GetCachedSource(id).Name;

				foreach(System.Data.DataRow dr in DB.ExecuteDataset("SELECT slaid FROM htblslasource WHERE sourceid = @sourceid AND slaid NOT IN " +
                                                                  "(SELECT slaid FROM htblslasource WHERE sourceid = @newsourceid)",
                                                                  DB.NewDBParameter("@sourceid", id),
                                                                  DB.NewDBParameter("@newsourceid", repl)).Rows){
					DB.ExecuteNonQuery("INSERT htblslasource (slaid, sourceid) VALUES (@slaid, @sourceid)", DB.NewDBParameter("@slaid", dr["slaid"]), DB.NewDBParameter("@sourceid", repl));
				}

				// Runs after the copy loop so links are dropped only once the replacement has
				// them.
				DB.ExecuteNonQuery("DELETE FROM htblslasource WHERE sourceid = @sourceid", DB.NewDBParameter("@sourceid", id));
				DB.ExecuteDataset("UPDATE htblticket SET sourceid = @p1 WHERE sourceid = @p2", DB.NewDBParameter("@p1", repl), DB.NewDBParameter("@p2", id));
				DB.ExecuteDataset("DELETE FROM htblcustomticketfilteritems WHERE type = 6 AND itemid = @p1", DB.NewDBParameter("@p1", id));
				// The source row goes last, after tickets, SLA links and filter items no longer
				// refer to it.
				DB.ExecuteNonQuery("DELETE FROM htblsource WHERE sourceid = @p1", DB.NewDBParameter("@p1", id));


				Controllers.HDSourceController.DeleteHDSource(id);
				Controllers.LoggingController.InsertLogItem(3, "Deleted ticket source: '" + name + "'. (Ticket sources)", name, User.Current());

			} catch(Exception e){
				if( e.GetType() != typeof(Exceptions.CustomException) ) {
					ErrorLogging.LogToFile(e);
				}
				jr.Error = true;
				jr.Emsg = e.Message;
			}

			p.Response.Write( jr.GetJson() );



		}

		#endregion

	}

}
