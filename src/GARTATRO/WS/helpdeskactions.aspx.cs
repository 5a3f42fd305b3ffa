/*
 * Runs the ticket actions posted to the help desk actions page and answers each one as JSON built
 * in a JsReturnObject. Load reads Request "action", checks website access and, for the actions
 * that change tickets, users or templates, the current user's permission, then calls one private
 * handler. Each handler reads its own request fields, changes the tables, writes ticket history
 * through HistoryController and log items through LoggingController, drops cached notifications
 * where tickets change, and writes its answer to the page's Response. Most handlers catch their
 * errors into Error and Emsg. GetTicketTypeIcon, GetUserImageVersion and GetNewEmailMessageID are
 * not reached through Load.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using DDay.iCal;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;

namespace GARTATRO.WS
{
    public partial class HelpdeskActions
    {
        /// <summary>
        /// Entry point of helpdesk/HelpdeskActions.aspx (helpdesk_HelpdeskActions): runs the ticket action that
        /// Request "action" names and writes its JSON answer. The actions that change tickets, users or templates
        /// need the right to do so.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            // The current handler is the page serving this request; every handler writes its
            // answer to this page's Response.
            var page = (System.Web.UI.Page)HttpContext.Current.Handler;
            // Runs before the switch, so it applies to every action, including those that carry no
            // role check of their own.
            General.CheckWebsiteAccess();

            // A missing or unknown action matches no case, so no handler runs and Load writes
            // nothing.
            switch (page.Request["action"])
            {
                // The permission each action needs is checked here, before its handler runs; only
                // SubscribeSelf checks a further permission inside its handler.
                case "transferfromuser": User.Current().CheckRoleRedirect(Permission.AlterClient); TransferFromUser(); break;
                case "subscribeself": SubscribeSelf(); break;
                case "deletetickets": User.Current().CheckRoleRedirect(Permission.PerformTicketActions); DeleteTickets(); break;
                case "settimeworked": User.Current().CheckRoleRedirect(Permission.PerformTicketActions); SetTimeWorked(); break;
                case "selectcustomfields": SelectCustomFields(); break;
                // The role check runs on every request, but the template is only saved on a
                // postback, so a plain GET writes nothing.
                case "edittemplate": User.Current().CheckRoleRedirect(Permission.EditConfiguration); if (page.IsPostBack) EditTemplate(); break;
                case "deletetemplate": User.Current().CheckRoleRedirect(Permission.EditConfiguration); DeleteTemplate(); break;
                // geticalendar, removesubscriptions, assignnewticket and selectcustomfields have
                // no role check here, only the website access check above.
                case "geticalendar": GetICalendar(); break;
                case "removesubscriptions": RemoveSubscriptions(); break;
                case "assignnewticket": AssignNewTicket(); break;
            }
        }


        #region function TransferFromUser

        /// <summary>
        /// Moves everything tied to user "clientid" onto user "id": the tickets that user sent, the
        /// three user columns of the history, notes, the last-note user and the ticket-user
        /// relations. It then adds one UserTransfer history entry per moved ticket and one log item
        /// naming both users.
        /// </summary>
        private static void TransferFromUser()
        {            
            int toId, fromId;
            JsReturnObject ret;
            var page = ((System.Web.UI.Page)System.Web.HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;

            ret = new JsReturnObject();
            try
            {      
                //Fetch input
                fromId = int.Parse(context.Request["clientid"]);
                // Both names are read before anything changes, so the log item can name the source
                // and target users.
                var fromName = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid",
                    DB.NewDBParameter("@userid", fromId)));
                toId = int.Parse(context.Request["id"]);
                var toName = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid",
                    DB.NewDBParameter("@userid", toId)));
                // The ticket list must be read before the UPDATE below, because afterwards
                // fromuserid no longer matches fromId and the per-ticket history entries could not
                // be found.
                var tickets = DB.ExecuteDataset("SELECT ticketid FROM htblticket WHERE fromuserid = @p1", DB.NewDBParameter("@p1", fromId));

                //Do transfer
                DB.ExecuteNonQuery("UPDATE htblticket SET fromuserid = @p1 WHERE fromuserid = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                // Each history column is moved by its own statement, since a history row can name
                // the user in any of userid, userid2 or userid3.
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid = @p1 WHERE userid = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid2 = @p1 WHERE userid2 = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid3 = @p1 WHERE userid3 = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                DB.ExecuteNonQuery("UPDATE htblnotes SET userid = @p1 WHERE userid = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                DB.ExecuteNonQuery("UPDATE htblticket SET userid_lastnote = @p1 WHERE userid_lastnote = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));
                DB.ExecuteNonQuery("UPDATE htblticketuserrelation SET userid = @p1 WHERE userid = @p2", DB.NewDBParameter("@p1", toId), DB.NewDBParameter("@p2", fromId));

                foreach (DataRow ticket in tickets.Rows)
                {
                    // In the transfer history, UserID2 holds the user who receives the data and
                    // UserID3 the user it came from.
                    var parameters = new Dictionary<HistoryItem, object>
                {
                    {HistoryItem.UserID2, toId},
                    {HistoryItem.UserID3, fromId},
                };
                    HistoryController.InsertHistory(HistoryType.UserTransfer, (Int32)(ticket["ticketid"] ?? 0), parameters);
                }

                LoggingController.InsertLogItem(LogType.Edit, "Copied user information from user '" + fromName + "' to user '" + toName + "'. (Users)");
            }
            catch (Exception e)
            {
                // CustomException messages are meant for the user and are not logged; other
                // exceptions go to the error log file. Both kinds end up in Emsg.
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e);
                }
                ret.Error = true;
                ret.Emsg = e.Message;
                // On failure, the answer carries the target user id back as its single row.
                ret.AddedRows.Add(new[] { context.Request["id"] });
            }

            // Clear discards anything already buffered, so the JSON is the whole body.
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
        }

        #endregion

        /// <summary>
        /// Returns the icon path for a ticket's type. Agents get the icon of the ticket's own type.
        /// Other users get the icon of the type named by replacementid when that type exists, else
        /// the type's own icon. For example, for a ticket of type 3 whose replacementid is 5, an
        /// agent gets type 3's icon and any other user gets type 5's. Any failure, including a
        /// ticket id with no row (Rows[0] throws), returns images/layout.png.
        /// </summary>
        public static string GetTicketTypeIcon(int id)
        {
            try
            {
                if (User.Current().IsAgent())
                {
                    return "helpdesk/icons/" + DB.ExecuteDataset(@"SELECT icon FROM htbltickettypes INNER JOIN htblticket ON htblticket.tickettypeid = htbltickettypes.tickettypeid WHERE htblticket.ticketid = @p1", true, DB.NewDBParameter("@p1", id)).Rows[0][0];
                }
                return "helpdesk/icons/" + DB.ExecuteDataset(@"SELECT CASE WHEN replacement.tickettypeid IS NOT NULL THEN replacement.icon ELSE htbltickettypes.icon END as typeid 
                                                                    FROM htbltickettypes
                                                                    INNER JOIN htblticket ON htblticket.tickettypeid = htbltickettypes.tickettypeid
                                                                    LEFT JOIN htbltickettypes replacement ON replacement.tickettypeid = htbltickettypes.replacementid
                                                                    WHERE htblticket.ticketid = @typeid", true, DB.NewDBParameter("@typeid", id)).Rows[0][0];
            }
            catch
            {
                return "images/layout.png";
            }
        }

        /// <summary>
        /// Subscribes the current agent, as type 1, to every ticket listed in "ticks". The
        /// permission and every ticket's edit rights are checked before the first write, so one
        /// refused ticket leaves all of them unchanged.
        /// </summary>
        private static void SubscribeSelf()
        {
            int agentId;
            bool change;
            const int subscriberType = 1; //1: Subscriber

            var page = ((System.Web.UI.Page)System.Web.HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;
            var ret = new JsReturnObject();
            try
            {
                agentId = User.Current().AgentID;

                // The ids are split on '|' with empty parts kept, so "3||4" gives an empty part,
                // int.Parse throws, and the catch answers with an error before anything is
                // written.
                var ticketIds = context.Request["ticks"].Split('|').Select(int.Parse).ToList();

                // This throws inside the try, so a refusal becomes an error answer rather than a
                // redirect.
                if (!User.Current().IsInRole(Permission.AlterSubscribers))
                {
                    throw new CustomException("You have no permission to alter subscribers.", "");
                }

                // Gathers every ticket without edit rights so that the error lists all of them.
                // For example, tickets 4 and 7 give "#4, #7" once TrimEnd removes the trailing ",
                // ".
                var sb = new StringBuilder();
                var hasEditRights = true;
                foreach (var ticketid in ticketIds)
                {
                    if (!TicketController.HasEditRights(ticketid))
                    {
                        sb.Append("#" + ticketid + ", ");
                        hasEditRights = false;
                    }
                }
                if (!hasEditRights)
                {
                    throw new CustomException("You have no edit rights to ticket: " + sb.ToString().TrimEnd(',', ' '));
                }

                foreach (var ticketId in ticketIds)
                {
                    change = false;
                    // Only the first row for a ticket and agent pair is used.
                    var dT = DB.ExecuteDataset(@"SELECT subscriberid, ticketid, [type] FROM htblticketsubscribers WHERE ticketid = @p1 AND agentid = @p2",
                        DB.NewDBParameter("@p1", ticketId), DB.NewDBParameter("@p2", agentId));

                    //Nieuwe toevoegen
                    if (dT.Rows.Count == 0)
                    {
                        // When the agent has no row for the ticket yet, a new one is inserted and
                        // recorded as SubscriberAdded history.
                        DB.ExecuteNonQuery("INSERT htblticketsubscribers (ticketid, agentid, [type]) VALUES (@p1, @p2, @p3)",
                            DB.NewDBParameter("@p1", ticketId), DB.NewDBParameter("@p2", agentId), DB.NewDBParameter("@p3", subscriberType));
                        var parameters = new Dictionary<HistoryItem, object>
                    {
                        {HistoryItem.AgentID2, agentId},
                        {HistoryItem.Type, subscriberType}
                    };
                        HistoryController.InsertHistory(HistoryType.SubscriberAdded, ticketId, parameters);
                        change = true;
                    }
                    //Updaten als degene die aangepast moet worden, nu anders is
                    else if (subscriberType != int.Parse(dT.Rows[0]["type"].ToString()))
                    {
                        // An existing row of another type is switched to the subscriber type and
                        // recorded the same way. A row that is already a subscriber is left alone,
                        // and change stays false.
                        DB.ExecuteNonQuery("UPDATE htblticketsubscribers SET [type] = @p1 WHERE subscriberid = @p2",
                            DB.NewDBParameter("@p1", subscriberType), DB.NewDBParameter("@p2", dT.Rows[0]["subscriberid"]));
                        var parameters = new Dictionary<HistoryItem, object>
                    {
                        {HistoryItem.AgentID2, agentId},
                        {HistoryItem.Type, subscriberType}
                    };
                        HistoryController.InsertHistory(HistoryType.SubscriberAdded, (Int32)(dT.Rows[0]["ticketid"] ?? 0), parameters);
                        change = true;
                    }
                    // The agent's cached notification for the ticket is dropped only when a row
                    // was inserted or changed.
                    if (change)
                    {
                        User.Current().Cache.RemoveNotificationByTicketid(ticketId);
                    }
                }
            }
            catch (Exception e)
            {
                // Every error is logged here, including the CustomException permission and
                // edit-rights refusals.
                ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
            }
            page.Response.Write(ret.GetJson());
        }

        #region function DeleteTickets

        /// <summary>
        /// Deletes each ticket in "ids" and logs it with its subject. Its notifications are removed
        /// from the current user's cache and from every cached web user, including
        /// unassigned-ticket notifications. Afterwards the search index is given the whole list of
        /// deleted ids.
        /// </summary>
        private static void DeleteTickets()
        {
            var ret = new JsReturnObject();
            var page = ((System.Web.UI.Page)System.Web.HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;

            try
            {
                // Empty parts are dropped, so "5|6|" deletes tickets 5 and 6. Any non-numeric part
                // throws before any ticket is deleted.
                var ticketids = context.Request["ids"].Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                foreach (var ticketid in ticketids)
                {
                    // The subject is read before the DELETE so the log item can still name it. An
                    // id with no ticket makes ExecuteScalar give null, and ToString throws. The
                    // loop then stops, and tickets earlier in the list stay deleted.
                    var subj = DB.ExecuteScalar("SELECT subject FROM htblticket WHERE ticketid = @ticketid", DB.NewDBParameter("@ticketid", ticketid)).ToString();
                    DB.ExecuteNonQuery("DELETE FROM htblticket WHERE ticketid = @p1", DB.NewDBParameter("@p1", ticketid));
                    LoggingController.InsertLogItem(LogType.ItemDelete, "Deleted ticket #" + ticketid + ": " + subj + ".", ticketid);
                    // The cache of web users is read again for each ticket, and each user's
                    // notifications for that ticket are removed.
                    var users = (ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers);
                    User.Current().Cache.RemoveNotificationByTicketid(ticketid);
                    foreach (var webUser in users.Values)
                    {
                        webUser.Cache.RemoveNotificationByTicketid(ticketid);
                        webUser.Cache.RemoveUnassignedNotification(ticketid);
                    }
                }
                // This is reached only when every ticket in the list was handled without an
                // exception.
                TicketSearch.PushRecordsToDelete(ticketids.ToArray());
            }
            catch (Exception e)
            {
                ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
            }

            page.Response.Write(ret.GetJson());
        }

        #endregion

        #region function SetTimeWorked

        /// <summary>
        /// Werkelijkheidsuren bijwerken in htblnotes
        /// </summary>
        private static void SetTimeWorked()
        {            
            // "nid" names the note that gets the time and "id" the ticket that the history entry
            // is written to.
            var context = System.Web.HttpContext.Current;
            string addrows;
            var ret = new JsReturnObject();
            int noteid, days, hours, minutes, ticketid;
            var page = ((System.Web.UI.Page)System.Web.HttpContext.Current.Handler);

            try
            {
                noteid = int.Parse(context.Request["nid"]);
                ticketid = int.Parse(context.Request["id"]);

                // When "remove" is "remove1", the time and its user are set to NULL but
                // timeworkeddate is still stamped. A TimeWorkedRemoved history entry is written,
                // and the answer's one empty row tells the client to blank its display.
                if (context.Request["remove"] != null && context.Request["remove"] == "remove1")
                {
                    DB.ExecuteNonQuery(@"UPDATE htblnotes SET timeworked = @p1, timeworkeduserid = @p3, timeworkeddate = GETDATE() WHERE noteid = @p2",
                        DB.NewDBParameter("@p1", DBNull.Value), DB.NewDBParameter("@p2", noteid), DB.NewDBParameter("@p3", DBNull.Value));
                    var parameters = new Dictionary<HistoryItem, object>
                {
                    {HistoryItem.Action, ""},
                    {HistoryItem.NoteID, noteid},
                    {HistoryItem.Status, 1},
                };
                    HistoryController.InsertHistory(HistoryType.TimeWorkedRemoved, ticketid, parameters);
                    ret.AddedRows.Add(new[] { "" });
                }
                else
                {
                    // The stored value is in minutes, days × 1440 + hours × 60 + minutes. For
                    // example, 1 day, 2 hours and 30 minutes gives 1440 + 120 + 30 = 1590. The
                    // parts are not range-checked, so 25 hours is stored as 1500 minutes.
                    days = int.Parse(context.Request["days"]);
                    hours = int.Parse(context.Request["hours"]);
                    minutes = int.Parse(context.Request["minutes"]);
                    addrows = "";
                    //'Uren printen
                    if (days != 0)
                    {
                        // Only parts that are not zero are shown. For example, 0 days, 2 hours and
                        // 0 minutes shows just "2 hours" (translated, joined with &nbsp;). With
                        // all three at zero the text is empty, while 0 is still stored.
                        addrows = addrows + days + "&nbsp;" + Tr.Do("days", Tr.TranslationEncoding.Html) + "&nbsp;";
                    }
                    if (hours != 0)
                    {
                        addrows = addrows + hours + "&nbsp;" + Tr.Do("hours", Tr.TranslationEncoding.Html) + "&nbsp;";
                    }
                    if (minutes != 0)
                    {
                        addrows = addrows + minutes + "&nbsp;" + Tr.Do("minutes", Tr.TranslationEncoding.Html) + "&nbsp;";
                    }

                    // The note records the current user as the one who entered the time. The date
                    // comes from the database server's GETDATE().
                    DB.ExecuteNonQuery(@"UPDATE htblnotes SET timeworked = @p1, timeworkeduserid = @p3, timeworkeddate = GETDATE() WHERE noteid = @p2",
                        DB.NewDBParameter("@p1", Convert.ToInt32(days * 24 * 60 + hours * 60 + minutes)), DB.NewDBParameter("@p2", noteid), DB.NewDBParameter("@p3", User.Current().UserID));
                    // The history entry carries the same minute total in its Action field.
                    var parameters = new Dictionary<HistoryItem, object>
                {
                    {HistoryItem.Action, Convert.ToInt32(days * 24 * 60 + hours * 60 + minutes)},
                    {HistoryItem.NoteID, noteid},
                    {HistoryItem.Status, 1},
                };
                    HistoryController.InsertHistory(HistoryType.TimeWorkedEdited, ticketid, parameters);
                    // The answer row is ready-made HTML for the note: a translated label, the time
                    // parts, the current user's display name, and the database date in that user's
                    // format.
                    ret.AddedRows.Add(new[] { "<b>&nbsp;" + Tr.Do("Worked on", Tr.TranslationEncoding.Html) + ":&nbsp;</b><span>" + addrows + "</span><span style=\"color: #888;\">(" + User.Current().Displayname + "&nbsp;-&nbsp;" + DB.GetDBDate().ToString(User.Current().DateTimeFormat) + ")</span>" });

                }
            }
            catch (Exception e)
            {
                ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
            }

            page.Response.Write(ret.GetJson());
        }        

        #endregion

        #region function SelectCustomFields

        /// <summary>
        /// Stores nothing; it echoes "selectedcustomfields" back as the answer's only row, which is
        /// null when the field is absent.
        /// </summary>
        private static void SelectCustomFields()
        {
            var ret = new JsReturnObject();
            var page = ((System.Web.UI.Page)System.Web.HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;

            try
            {
                ret.AddedRows.Add(new[] { context.Request["selectedcustomfields"] });
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e);
                }
                ret.Error = true;
                ret.Emsg = e.Message;
            }

            page.Response.Write(ret.GetJson());
        }

        #endregion

        #region function DeleteTemplate

        /// <summary>
        /// Removes a template's row, its files on disk and its entry in TemplateController, then
        /// logs the removal by name.
        /// </summary>
        private static void DeleteTemplate()
        {
            HttpContext context = HttpContext.Current;
            int templateid;
            var page = ((System.Web.UI.Page)HttpContext.Current.Handler);

            // Parsed outside the try, so a missing or non-numeric "tempid" throws out of the
            // handler instead of giving a JSON error.
            templateid = int.Parse(context.Request["tempid"]);

            JsReturnObject ret = new JsReturnObject();
            try
            {
                // The name is read before the delete so the log item can still show it.
                var name = (string)DB.ExecuteScalar(@"SELECT name FROM htbltemplates WHERE templateid=@p1", DB.NewDBParameter("@p1", templateid));

                DB.ExecuteDataset(@"DELETE FROM htbltemplates WHERE templateid=@p1", DB.NewDBParameter("@p1", templateid));

                if (Directory.Exists(FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles)))
                {
                    var di = new DirectoryInfo(FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles));

                    // A template's files are those named "<id>_*" or "_<id>_*". For template 7
                    // that matches "7_a.pdf" and "_7_b.png" but not "17_a.pdf", because the
                    // pattern is matched from the start of the name.
                    foreach (var f in di.GetFiles(templateid + "_*").Concat(di.GetFiles("_" + templateid + "_*")))
                    {
                        f.Delete();
                    }
                }

                TemplateController.DeleteTemplate(templateid);

                page.Response.Write("ok");
                LoggingController.InsertLogItem(LogType.ItemDelete, "Deleted ticket template: '" + name + "'. (Ticket templates)", name);
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e);
                }
                ret.Error = true;
                ret.Emsg = e.Message;
            }

            // Clear drops whatever was written earlier in the response, so the body is the
            // JsReturnObject JSON whether the delete succeeded or failed.
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
        }

        #endregion

        #region function EditTemplate

        /// <summary>
        /// Saves a template's text, name and category, deletes the files the client removed, and
        /// stores the uploaded files and inline attachments as "&lt;id&gt;_&lt;name&gt;". It then
        /// rewrites the text's images through ParseNonNoteImages and answers with the name, the
        /// category and whether any file was written.
        /// </summary>
        private static void EditTemplate()
        {
            HttpContext context = HttpContext.Current;
            var page = ((System.Web.UI.Page)HttpContext.Current.Handler);

            var ret = new JsReturnObject();
            // "id" and "templatecategory" are parsed outside the try, so a bad value throws out of
            // the handler instead of giving a JSON error.
            var templateid = int.Parse(context.Request["id"]);
            var text = context.Request["templatetext"];
            var name = context.Request["name"];
            var categoryid = int.Parse(context.Request["templatecategory"]);
            var hasAttachments = false;
            var files = context.Request.Files;

            try
            {
                // An empty name skips all of the work and answers with an empty success.
                if (name != "")
                {
                    // Names longer than 100 characters are refused. For example, a 101-character
                    // name fails with the translated message.
                    if (name.Length > 100)
                    {
                        throw new CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html), "");
                    }

                    //Check the extensions of the uploaded files
                    for (var i = 0; i < files.Count; i++)
                    {
                        // File inputs left empty arrive with an empty FileName and are skipped.
                        // Every extension is checked before anything is written, so a refused one
                        // leaves the row and the files untouched.
                        if (files[i].FileName != "")
                        {
                            var extension = Path.GetExtension(files[i].FileName).ToLower();
                            if (!General.AllowedExtensions.Contains(extension))
                            {
                                throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                            }
                        }
                    }

                    //Check the extensions of the inline attachments
                    var inlineCount = int.Parse(context.Request["inlineattachmentste"]);
                    // Inline attachments are numbered from 1 to the count in
                    // "inlineattachmentste". A name with no extension passes this check.
                    for (var i = 1; i <= inlineCount; i++)
                    {
                        var extension = Path.GetExtension(context.Request["inlineattachmentname" + i]);
                        if (!string.IsNullOrWhiteSpace(extension) && !General.AllowedExtensions.Contains(extension))
                        {
                            throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                        }
                    }

                    // This first update stores the text as posted. The text is stored again
                    // further down after its images are parsed.
                    DB.ExecuteNonQuery("UPDATE htbltemplates SET text=@p1, name=@p2, categoryid=@p4 WHERE templateid=@p3",
                        DB.NewDBParameter("@p1", text), DB.NewDBParameter("@p2", name), DB.NewDBParameter("@p3", templateid), DB.NewDBParameter("@p4", categoryid));

                    //Remove files
                    foreach (var fileToDelete in context.Request["filestodelete"].Split(new[] { "|||" }, StringSplitOptions.None))
                    {
                        // Each name is taken relative to helpdesk/templatefiles under the site
                        // root and deleted only if its full path stays inside that folder. For
                        // example, "../x.config" resolves outside the folder and is left alone. A
                        // failed delete is ignored and the next name is tried.
                        if (fileToDelete != "")
                        {
                            try
                            {
                                var pathToDelete = context.Server.MapPath("~/") + General.PathCombine("helpdesk", "templatefiles", fileToDelete);
                                if (IsPathInFolder(context.Server.MapPath("~/") + General.PathCombine("helpdesk", "templatefiles"), pathToDelete))
                                {
                                    File.Delete(pathToDelete);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    var folder = FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles);
                    // The folder is created when missing, so that the saves below have a place to
                    // write.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    //Save uploaded files
                    for (var i = 0; i < files.Count; i++)
                    {
                        if (files[i].FileName != "")
                        {
                            // Some clients send the full Windows path, so only the part after the
                            // last backslash is kept. For example, "C:\docs\a.pdf" becomes "a.pdf"
                            // and is stored as "7_a.pdf" for template 7.
                            var fileName = files[i].FileName.IndexOf('\\') > -1
                                ? files[i].FileName.Substring(files[i].FileName.LastIndexOf('\\') + 1)
                                : files[i].FileName;
                            var storedName = templateid + "_" + fileName;
                            var savePath = context.Server.MapPath("~/helpdesk/") + General.PathCombine("templatefiles", storedName);
                            // A name that would resolve outside templatefiles is skipped without
                            // an error, and hasAttachments is not set for it.
                            if (!IsPathInFolder(context.Server.MapPath("~/helpdesk/") + "templatefiles", savePath))
                            {
                                continue;
                            }
                            files[i].SaveAs(savePath);
                            hasAttachments = true;
                        }
                    }

                    //Save inline attachments
                    for (var i = 1; i <= inlineCount; i++)
                    {
                        var data = context.Request["inlineattachment" + i];
                        // The value is a data URL, and the payload starts 7 characters after
                        // "base64" (the word and the comma that follows it). A value without that
                        // marker, or with it at position 0, is skipped.
                        var base64Index = (data ?? "").IndexOf("base64");
                        if (data != null && base64Index > 0)
                        {
                            var bytes = Convert.FromBase64String(data.Substring(base64Index + 7));
                            var storedName = templateid + "_" + context.Request["inlineattachmentname" + i];
                            if (!IsPathInFolder(folder, folder + storedName))
                            {
                                continue;
                            }
                            try
                            {
                                // CreateNew fails when the file already exists. That failure is
                                // swallowed, so an existing inline attachment keeps its old
                                // content and does not set hasAttachments.
                                using (var stream = new FileStream(folder + storedName, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                                {
                                    stream.Write(bytes, 0, bytes.Length);
                                    hasAttachments = true;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // ParseNonNoteImages can rewrite the text through ref. The UPDATE below stores
                    // that rewritten text over the text saved earlier.
                    GlobalActions.ParseNonNoteImages(ref text, TextType.Template, templateid);
                    var oldName = (string)DB.ExecuteScalar("select name from htbltemplates where templateid = @p2", DB.NewDBParameter("@p2", templateid));
                    DB.ExecuteNonQuery("UPDATE htbltemplates SET text = @p1 WHERE templateid = @p2", DB.NewDBParameter("@p1", text), DB.NewDBParameter("@p2", templateid));
                    LoggingController.InsertLogItem(LogType.Edit, "Altered ticket template: " + oldName + ". (Ticket templates)", oldName, name);
                    TemplateController.UpdateTemplate(templateid);
                    // The third value is "True" or "False" and is "True" only when a file was
                    // written in this request.
                    ret.AddedRows.Add(new[] { name, categoryid.ToString(), hasAttachments.ToString() });
                }
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e);
                }
                ret.Emsg = e.Message;
                ret.Error = true;
            }

            page.Response.Write(ret.GetJson());
        }

        /// <summary>
        /// Tells whether a path resolves to somewhere inside folder. A trailing separator is added
        /// to the folder, so "templatefiles2\a" is not taken as inside "templatefiles". The
        /// comparison ignores case. For example, "...\templatefiles\..\x" resolves to
        /// "...\helpdesk\x" and gives false. An empty folder means the current directory.
        /// </summary>
        private static bool IsPathInFolder(string folder, string path)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        #endregion


        #region GetICalendar

        private static void GetICalendar()
        {
            var page = ((System.Web.UI.Page)HttpContext.Current.Handler);              

            // "fid" is parsed outside the JSON error handling, so a bad value throws out of the
            // handler.
            page.Response.Write(GetICalendarData(int.Parse(HttpContext.Current.Request["fid"])).GetJson());
        }

        /// <summary>
        /// Loads the iCalendar file that htblfiles names by uid from the help desk files folder and
        /// turns every event of every calendar in it into one row. Each row holds the start and end
        /// in the current user's format, then the summary, description, location, priority and
        /// attendees.
        /// </summary>
        internal static JsReturnObject GetICalendarData(int fileid)
        {
            string atts;
            var context = HttpContext.Current;

            IEvent ev;            

            var ret = new JsReturnObject();
             
            try
            {
                int i;
                IList<IAttendee> attendees;
                // A fileid with no row makes ExecuteScalar give null, and ToString throws. The
                // catch turns this into an error answer.
                var iCal = iCalendar.LoadFromFile((FolderMethods.GetPath(LSFolder.HelpdeskFiles) + DB.ExecuteScalar("SELECT uid FROM htblfiles WHERE fileid = @p1", DB.NewDBParameter("@p1", fileid)).ToString()));
                for (var j = 0; j < iCal.Count; j++)
                {
                    for (i = 0; i < iCal[j].Events.Count; i++)
                    {
                        ev = iCal[j].Events[i];                                       
                        attendees = ev.Attendees;
                        atts = "";
                        for (var k = 0; k < attendees.Count; k++)
                        {
                            if (atts != "")
                            {
                                atts += ", ";
                            }
                            // Each attendee is written as "name---uri---RSVP" and attendees are
                            // joined by ", ", for example "name1---uri1---True,
                            // name2---uri2---False".
                            atts = atts + attendees[k].AssociatedObject.Name + "---" + attendees[k].Value.AbsoluteUri + "---" + attendees[k].RSVP.ToString();
                        }
                        ret.AddedRows.Add(new[] { ev.Start.ToString(User.Current().DateTimeFormat), ev.End.ToString(User.Current().DateTimeFormat), ev.Summary, ev.Description, ev.Location, ev.Priority.ToString(), atts });
                    }
                }
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e);
                }
                ret.Error = true;
                ret.Emsg = e.Message;
            }

            return ret;
        }        

        #endregion

        #region RemoveSubscriptions

        /// <summary>
        /// Removes the current agent's subscription from each ticket in "ids" and writes
        /// Subscriberremoved history. Tickets the agent is not subscribed to are skipped without an
        /// error.
        /// </summary>
        private static void RemoveSubscriptions()
        {
            JsReturnObject ret;
            int agentid;
            DataTable dT;

            var page = ((System.Web.UI.Page)HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;

            ret = new JsReturnObject();
            try
            {
                // The ids are split on '|' with empty parts kept, so an empty part makes int.Parse
                // throw before anything is removed.
                var ticketids = context.Request["ids"].Split('|').Select(int.Parse).ToList();
                agentid = User.Current().AgentID;
                foreach (var ticketid in ticketids)
                {
                    dT = DB.ExecuteDataset("SELECT subscriberid FROM htblticketsubscribers WHERE agentid = @p1 AND ticketid = @p2", DB.NewDBParameter("@p1", agentid), DB.NewDBParameter("@p2", ticketid));
                    if (dT.Rows.Count != 0)
                    {
                        DB.ExecuteNonQuery("DELETE FROM htblticketsubscribers WHERE subscriberid = @p1", DB.NewDBParameter("@p1", dT.Rows[0][0]));
                        // Both agent fields hold the current agent, because agents only remove
                        // their own subscriptions here.
                        var parameters = new Dictionary<HistoryItem, object>
                    {
                        {HistoryItem.AgentID, User.Current().AgentID},
                        {HistoryItem.AgentID2, agentid},
                        {HistoryItem.Status, 1},
                    };
                        HistoryController.InsertHistory(HistoryType.Subscriberremoved, ticketid, parameters);
                        User.Current().Cache.RemoveNotificationByTicketid(ticketid);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
            }
            page.Response.Write(ret.GetJson());
        }

        #endregion

        #region AssignNewTicket

        /// <summary>
        /// For each agent id in the comma-separated "agentid", returns a row of agent id, name,
        /// user name, user domain and user id, read through the agent's user.
        /// </summary>
        private static void AssignNewTicket()
        {
            JsReturnObject ret;
            DataRow dr;
            
            var page = ((System.Web.UI.Page)HttpContext.Current.Handler);
            var context = System.Web.HttpContext.Current;

            ret = new JsReturnObject();
            try
            {
                var agentids = context.Request["agentid"].Split(',').Select(int.Parse).ToList();                
                foreach (var agentid in agentids)
                {
                    // An agent id with no row makes Rows[0] throw, and the catch marks the whole
                    // answer as an error.
                    dr = DB.ExecuteDataset(@"SELECT htblusers.name, htblusers.username, htblusers.userdomain, htblusers.userid
                                                    FROM  htblagents 
                                                    JOIN htblusers ON htblagents.userid = htblusers.userid
                                                    WHERE (htblagents.agentid = @p1)", DB.NewDBParameter("@p1", agentid)).Rows[0];
                    // A NULL name, user name or domain makes the string cast throw, which is
                    // handled the same way.
                    ret.AddedRows.Add(new[] { agentid.ToString(), (string)dr["name"], (string)dr["username"], (string)dr["userdomain"], dr["userid"].ToString() });
                }
            }
            catch (Exception e)
            {
                ErrorLogging.LogToFile(e);
                ret.Error = true;
                ret.Emsg = e.Message;
            }
            page.Response.Write(ret.GetJson());
        }

        #endregion      
        
        #region GetUserImageVersion

        /// <summary>
        /// Versienummer van avatar afbeelding opvragen
        /// </summary>
        public static string GetUserImageVersion(string userid, string userdomain, string username)
        {
            string strRet = "";
            try
            {
                var context = System.Web.HttpContext.Current;
                // The first call only creates the empty dictionary and returns "", even when names
                // are given.
                if (context.Application["UserThumbnailVersions"] == null)
                {                    
                    context.Application["UserThumbnailVersions"] = new Dictionary<string, int>();
                }
                else if (userdomain != "" && username != "")
                {
                    var versions = (Dictionary<string, int>)context.Application["UserThumbnailVersions"];
                    var key = userdomain + "\\" + username;

                    if (versions.ContainsKey(key))
                    {
                        strRet = "&imageversion=" + versions[key];
                    }                    
                }
                else
                {
                    var versions = (Dictionary<string, int>)context.Application["UserThumbnailVersions"];
                    if (versions.ContainsKey(userid))
                    {
                        strRet = "&imageversion=" + versions[userid];
                    }                    
                }

            }
            catch (Exception e)
            {
                ErrorLogging.LogToFile(e);
            }

            return strRet;
        }

        #endregion      

        #region function GetNewEmailMessageID

        /// <summary>
        /// Deze functie geeft een nieuwe GUID terug voor uniek ticketmailberichtid-gegeven
        /// </summary>
        /// <returns>Een nieuwe GUID voor emailid in ralvorix gegevens</returns>
        public static string GetNewEmailMessageID()
        {
            // The ID is "<guid>@<host>". The host is the FQDN of the first asset that matches a
            // scanning server flagged mailserver = 1. When there is no such server, its FQDN is
            // empty, or the query fails, a second GUID is used as the host part.
            string ret = Guid.NewGuid().ToString() + "@";

            try
            {
                DataTable dt = DB.ExecuteDataset("SELECT tblAssets.FQDN FROM tsysASServers INNER JOIN tblAssets ON tsysASServers.Servername = tblAssets.AssetName WHERE mailserver = 1");

                if (dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != "")
                {
                    ret += dt.Rows[0][0].ToString();
                }
                else
                {
                    ret += Guid.NewGuid().ToString();
                }
            }
            catch (System.Exception e)
            {
                ErrorLogging.LogToFile(e);
                ret += Guid.NewGuid().ToString();
            }

            return ret;
        }

        #endregion
    }
}
