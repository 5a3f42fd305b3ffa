/*
 * Handles admin form posts for ticket templates, ticket type default agents, custom field values
 * and their nested links, ticket state flags and priority order. Each handler reads its inputs
 * from the current HTTP request and writes to the database through parameterised DB calls. After a
 * successful change it refreshes the matching controller cache and writes an audit log entry. Most
 * handlers answer with a JsReturnObject serialised as JSON on the current Page's response. In that
 * reply, CustomException messages go back to the user without file logging, while every other
 * exception is also written to the error log.
 */
namespace GARTATRO.CF
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using GARTATRO.Controllers;
    using GARTATRO.Enums;
    using GARTATRO.Exceptions;
    using GARTATRO.WS.Exclude;
    using GARTATRO.WS;
    using System.Web;
    using System.Web.UI;
    using System.Linq;
    using GARTATRO.Models;
    using System.Runtime.Caching;
    #endregion

    public static partial class TicketContentActions
    {
        #region Templates

        /// <summary>
        /// Change the text of a ticket template.
        /// </summary>
        private static void ChangeTemplateText()
        {
            HttpContext context = HttpContext.Current;
            int templateid;
            string name;
            int i;
            JsReturnObject jsro = new JsReturnObject();
            bool globalTemplate;
            HttpFileCollection uploadedFiles;
            string extension;
            string text;
            string oldName;
            int categoryId;

            Page objTs = (Page)HttpContext.Current.Handler;

            // These int.Parse calls sit outside the try, so a missing or non-numeric id or
            // category escapes this handler instead of becoming a JSON error reply.
            templateid = int.Parse(context.Request["id"]);
            text = context.Request["templatetext"];
            name = context.Request["name"];
            categoryId = int.Parse(context.Request["templatecategory"]);
            globalTemplate = false;
            // The same posted file collection is checked here and handed to SaveTextAttachments
            // further down.
            uploadedFiles = context.Request.Files;

            try
            {
                // Unlike AddTemplate, the name is not trimmed first, so surrounding spaces count
                // toward the 100-character limit.
                if (name.Length > 100)
                {
                    throw new CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html), "");
                }

                // All extension checks run before any database or file write, so one rejected file
                // leaves the template untouched. GetExtension keeps the dot and the result is
                // lower-cased, e.g. "Report.PDF" becomes ".pdf". Entries with an empty FileName,
                // such as empty file inputs, are skipped.
                for (i = 0; i < uploadedFiles.Count; i++)
                {
                    if(uploadedFiles[i].FileName != "")
                    {
                        extension = Path.GetExtension(uploadedFiles[i].FileName).ToLower();
                        if(!General.AllowedExtensions.Contains(extension))
                        {
                            throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                        }
                    }
                }

                // Inline attachments arrive as inlineattachmentname1 through
                // inlineattachmentnameN, where N is inlineattachments; with N = 2, two names are
                // checked. A name without an extension yields an empty string and passes the
                // check.
                for (i = 1; i <= int.Parse(context.Request["inlineattachments"]); i++)
                {
                    extension = System.IO.Path.GetExtension(context.Request["inlineattachmentname" + i]);
                    if(!string.IsNullOrWhiteSpace(extension) && !General.AllowedExtensions.Contains(extension))
                    {
                        throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                    }
                }

                // With an empty name nothing is written, and the reply carries neither an error
                // nor a row.
                if (name != "")
                {
                    // This first write stores the text as posted; the text is written again after
                    // inline images have been parsed.
                    DB.ExecuteNonQuery("UPDATE htbltemplates SET text=@p1, name=@p2, categoryid=@p4 WHERE templateid=@p3",
                                    DB.NewDBParameter("@p1", text),
                                    DB.NewDBParameter("@p2", name),
                                    DB.NewDBParameter("@p3", templateid),
                                    DB.NewDBParameter("@p4", categoryId));

                    // Remove attachments and remove old inline images
                    string templateFolder = Path.GetFullPath(Path.Combine(context.Server.MapPath("~/"), "helpdesk", "templatefiles")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The list is split on "|||", e.g. "a.png|||b.pdf" gives two names, and a
                    // trailing separator gives an empty entry that is skipped. GetFullPath
                    // collapses any ".." segments, and a file is only deleted if its resolved path
                    // still starts with the template folder. Because that folder string ends in a
                    // separator, a sibling folder such as "templatefiles2" does not match.
                    foreach (string file in context.Request["filestodelete"].Split(new[] { "|||" }, StringSplitOptions.None))
                    {
                        if (file != "")
                        {
                            // Errors are swallowed per file, so a missing or locked file does not
                            // stop the other deletions or the rest of the save.
                            try
                            {
                                string filePath = Path.GetFullPath(context.Server.MapPath("~/") + General.PathCombine("helpdesk", "templatefiles", file));
                                if (filePath.StartsWith(templateFolder, StringComparison.OrdinalIgnoreCase))
                                {
                                    System.IO.File.Delete(filePath);
                                }
                            }
                            catch (System.Exception) { }
                        }
                    }

                    // SaveTextAttachments receives the posted files and the inline attachment
                    // count, keyed by TextAttachments, and stores them under this template id.
                    var attachments = new Dictionary<TextAttachments, object>();
                    attachments.Add(TextAttachments.FileCollection, context.Request.Files);
                    attachments.Add(TextAttachments.Inline, int.Parse(context.Request["inlineattachments"]));
                    GlobalActions.SaveTextAttachments(TextType.Template, attachments, templateid);

                    // ParseNonNoteImages can rewrite text through ref using the template id, which
                    // is why the text is stored again afterwards.
                    GlobalActions.ParseNonNoteImages(ref text, TextType.Template, templateid);
                    oldName = (string)DB.ExecuteScalar("select name from htbltemplates where templateid = @p2",
                                DB.NewDBParameter("@p2", templateid));

                    DB.ExecuteNonQuery("UPDATE htbltemplates SET text = @p1 WHERE templateid = @p2",
                                        DB.NewDBParameter("@p1", text),
                                        DB.NewDBParameter("@p2", templateid));

                    // In this file, the first argument matches the action: 1 for alterations, 2
                    // for additions and 3 for deletions.
                    LoggingController.InsertLogItem(1, "Altered ticket template: " + oldName + ". (Ticket templates)", oldName, name, User.Current());

                    // globalTemplate is never set to true here, so bool.ToString always puts
                    // "False" in the third column.
                    jsro.AddedRows.Add(new string[] { name, categoryId.ToString(), globalTemplate.ToString() });
                    // The cache is refreshed only after every database write, so it picks up the
                    // final parsed text.
                    TemplateController.UpdateTemplate(templateid);
                }
            }
            catch (Exception ex)
            {
                // This is an exact type comparison, so a subclass of CustomException is still
                // written to the error log.
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Emsg = ex.Message;
                jsro.Error = true;
            }
            // The JSON is written on both the success and the error path.
            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Add a new ticket template.
        /// </summary>
        private static void AddTemplate()
        {
            HttpContext context = HttpContext.Current;
            string name;
            int i;
            JsReturnObject jsro = new JsReturnObject();
            HttpFileCollection uploadedFiles;
            int templateid;
            string text;
            int categoryid;
            bool globalTemplate;
            string extension;

            Page objTs = (Page)HttpContext.Current.Handler;

            text = context.Request["templatetext"];
            // The name is trimmed first, so "  Intro " is length-checked and duplicate-checked as
            // "Intro"; a missing name field fails here, outside the try.
            name = context.Request["name"].Trim();
            categoryid = int.Parse(context.Request["cid"]);
            globalTemplate = false;
            
            try
            {
                if (name.Length > 100)
                {
                    throw new CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Html), "");
                }

                // If the name is empty or the chksm value does not validate against it, nothing is
                // done and the reply is an empty, error-free JSON object.
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name))
                {
                    // Names only have to be unique within a category, so the same name can exist
                    // in another category. This plain Exception is not a CustomException, so it is
                    // logged to file while its message still reaches the client.
                    if (DB.ExecuteDataset("SELECT name FROM htbltemplates WHERE name = @name AND categoryid = @categoryid",
                        DB.NewDBParameter("@name", name), DB.NewDBParameter("@categoryid", categoryid)).Rows.Count > 0)
                    {
                        throw new Exception("This template name is already used in this category.");
                    }

                    // The extension checks run after the duplicate check and before the insert, so
                    // no row exists until every check passes.
                    uploadedFiles = context.Request.Files;
                    for (i = 0; i < uploadedFiles.Count; i++)
                    {
                        if (uploadedFiles[i].FileName != "")
                        {
                            extension = Path.GetExtension(uploadedFiles[i].FileName).ToLower();
                            if (!General.AllowedExtensions.Contains(extension))
                            {
                                throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                            }
                        }
                    }

                    for (i = 1; i <= int.Parse(context.Request["inlineattachments"]); i++)
                    {
                        extension = System.IO.Path.GetExtension(context.Request["inlineattachmentname" + i]);
                        if (!string.IsNullOrWhiteSpace(extension) && !General.AllowedExtensions.Contains(extension))
                        {
                            throw new CustomException("Extension '" + extension + "' is not allowed as attachment.", "");
                        }
                    }


                    // The row is inserted first because the attachments and inline images need the
                    // new template id to be stored.
                    DB.ExecuteInsert("INSERT htbltemplates (name,text,categoryid) VALUES(@p1,@p2,@p3)", out templateid,
                                        DB.NewDBParameter("@p1", name),
                                        DB.NewDBParameter("@p2", text),
                                        DB.NewDBParameter("@p3", categoryid));

                    var attachments = new Dictionary<TextAttachments, object>();
                    attachments.Add(TextAttachments.FileCollection, context.Request.Files);
                    attachments.Add(TextAttachments.Inline, int.Parse(context.Request["inlineattachments"]));
                    GlobalActions.SaveTextAttachments(TextType.Template, attachments, templateid);

                    //Check if there are any inline images that should be saved
                    GlobalActions.ParseNonNoteImages(ref text, TextType.Template, templateid);
                    // This second write stores the text as rewritten by ParseNonNoteImages for the
                    // now-known template id.
                    DB.ExecuteNonQuery("UPDATE htbltemplates SET text = @p1 WHERE templateid = @p2",
                                        DB.NewDBParameter("@p1", text),
                                        DB.NewDBParameter("@p2", templateid));

                    LoggingController.InsertLogItem(2, "Added new ticket template: '" + name + "'. (Ticket templates)", name, User.Current());

                    // The cache entry is built only after both the insert and the text update, so
                    // it holds the final text.
                    TemplateController.UpdateTemplate(templateid);

                    // This row layout differs from ChangeTemplateText: template id, name, "0" for
                    // non-global, then two empty columns.
                    jsro.AddedRows.Add(new string[] { templateid.ToString(), name, (globalTemplate ? "1" : "0"), "", "" });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Emsg = ex.Message;
                jsro.Error = true;
            }
            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Delete a ticket template.
        /// </summary>
        private static void DeleteTemplate()
        {
            HttpContext context = HttpContext.Current;
            int templateid;

            Page objTs = (Page)HttpContext.Current.Handler;
            // templateid is parsed outside the try, so a bad value escapes the handler.
            templateid = int.Parse(context.Request["templateid"]);
            JsReturnObject jsro = new JsReturnObject();
            
            try
            {
                // The name is read before the delete because the row is gone afterwards and the
                // log entry needs it.
                string name = (string)DB.ExecuteScalar("select name from htbltemplates where templateid=@p1", DB.NewDBParameter("@p1", templateid));
                DB.ExecuteDataset("DELETE FROM htbltemplates WHERE templateid=@p1", DB.NewDBParameter("@p1", templateid));

                // File cleanup is skipped entirely when the template files folder does not exist.
                if (Directory.Exists(FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles)))
                {
                    DirectoryInfo diTemp = new DirectoryInfo(FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles));

                    // A template's files are stored as "<id>_<name>" (attachments) and
                    // "_<id>_<name>" (its images), so deleting template 1 leaves files of
                    // templates 11 or 21.
                    FileInfo[] templateFiles = diTemp.GetFiles(templateid + "_*").Concat(diTemp.GetFiles("_" + templateid + "_*")).ToArray();

                    foreach (FileInfo templatefile in templateFiles)
                    {
                        // A failing Delete ends the loop and jumps to the catch, with the database
                        // row already removed.
                        templatefile.Delete();
                    }
                }

                // The template is dropped from the controller only after the row and its files are
                // gone.
                TemplateController.DeleteTemplate(templateid);

                // This "ok" is discarded by the Response.Clear call after the try, so the client
                // only ever sees the JSON.
                objTs.Response.Write("ok");
                LoggingController.InsertLogItem(3, "Deleted ticket template: '" + name + "'. (Ticket templates)", name, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }
            // Clear empties the buffered output, so both paths end in a single JSON object, with
            // Error false on success.
            objTs.Response.Clear();
            objTs.Response.Write(jsro.GetJson());
        }
        #endregion

        #region Ticket types default agent
        /// <summary>
        /// Edit ticket type default agent.
        /// </summary>
        private static void EditDefaultAgent()
        {
            HttpContext context = HttpContext.Current;
            Page objTs = (Page)HttpContext.Current.Handler;

            int tickettypeid = int.Parse(context.Request["tickettypeid"]);
            // A defagent of 0 means the ticket type has no default agent.
            int defagentid = int.Parse(context.Request["defagent"]);

            try
            {
                // 0 is stored as NULL and any other id as is, e.g. defagent=0 clears the column
                // and defagent=12 stores 12.
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET agentid = @p1 WHERE tickettypeid = @p2",
                    DB.NewDBParameter("@p1", (defagentid != 0 ? (object)defagentid : DBNull.Value)),
                    DB.NewDBParameter("@p2", tickettypeid));

                objTs.Response.Write("ok");
                LoggingController.InsertLogItem(1, "Altered 'Default agent' in ticket types table. (Ticket types)", User.Current());

                // Only the edited ticket type is refreshed in the cache.
                TicketTypeController.UpdateTicketType(tickettypeid);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, failures here return HTTP 500 with the plain message,
                // nothing is logged to file, and no JSON is sent.
                objTs.Response.StatusCode = 500;
                objTs.Response.Write(ex.Message);
            }
        }
        #endregion

        #region A lot...

        /// <summary>
        /// Add custom field values
        /// </summary>
        private static void AddValues()
        {
            HttpContext context = HttpContext.Current;
            int i;
            int k;
            JsReturnObject jsro = new JsReturnObject();

            string[] values;
            int id;
            int nrOfFields;
            bool commaDelimited;

            Page objTs = (Page)HttpContext.Current.Handler;

            // nroffields is the number of val/color/color2 input groups posted when the
            // comma-delimited mode is off.
            nrOfFields = int.Parse(context.Request["nroffields"]);
            id = int.Parse(context.Request["id"]);
            // An HTML checkbox posts "on" when ticked and nothing when unticked, so any other
            // value selects list mode.
            commaDelimited = context.Request["commadelimited"] == "on";
            // The cloned cached values of this custom field are only read, as the existing names
            // for the duplicate checks; this lookup sits outside the try.
            var cachedCustomFields = HDCustomFieldController.GetClonedCachedCustomFields()[id].Values;

            try
            {
                if (commaDelimited)
                {
                    // Values are not trimmed, so "a, b" yields "a" and " b".
                    values = context.Request["delimitedfieldinput"].Split(',');
                    var valuesList = new List<string>();

                    int validCount = 0;
                    // Every check finishes before the first insert, so a batch that fails
                    // validation inserts nothing.
                    foreach (string value in values)
                    {
                        if (value != "")
                        {
                            // The 500-character limit is only applied in comma-delimited mode.
                            if (value.Length > 500)
                            {
                                throw new CustomException(Tr.Do("One of your values is too long. (Maximum 500 characters)", Tr.TranslationEncoding.Html), "");
                            }
                            validCount++;

                            // Duplicates within the batch are compared case-insensitively, so
                            // "Red,red" is rejected.
                            foreach (var existingString in valuesList)
                            {
                                if (existingString.ToLowerInvariant() == value.ToLowerInvariant())
                                {
                                    throw new CustomException("A duplicate value was filled in.", "");
                                }
                            }

                            valuesList.Add(value);

                            // Existing values of the field are also compared case-insensitively,
                            // so "BLUE" is rejected if "Blue" already exists.
                            foreach (var existingValue in cachedCustomFields.Values)
                            {
                                if (existingValue.Name.ToLowerInvariant() == value.ToLowerInvariant())
                                {
                                    throw new CustomException("A duplicate value was filled in.", "");
                                }
                            }
                        }
                    }

                    foreach (string value in values)
                    {
                        if (value != "" && value.Contains(","))
                        {
                            throw new CustomException("Values cannot contain commas.", "");
                        }
                    }

                    // Each non-empty value is inserted without colours, and its new id and raw
                    // text go back as a row.
                    foreach (string value in values)
                    {
                        if (value != "")
                        {
                            int fieldvalueid;
                            DB.ExecuteInsert("INSERT htblcustomfieldvalues (fieldid, value) VALUES(@p1,@p2)", out fieldvalueid,
                                                DB.NewDBParameter("@p1", id),
                                                DB.NewDBParameter("@p2", value));

                            jsro.AddedRows.Add(new string[] { fieldvalueid.ToString(), value });
                        }
                    }

                    // validCount is 0 only when every piece is empty, e.g. ",," gives three empty
                    // strings. Since inserts skip empty values, nothing has been inserted when
                    // this throws.
                    if (validCount == 0)
                    {
                        throw new CustomException("There were no values to add to the custom field", "");
                    }
                }
                else
                {
                    int validCount = 0;

                    var valuesList = new List<string>();
                    // List mode reads val1 through valN; with nroffields=3, it reads val1, val2
                    // and val3, skipping any that are empty.
                    for (i = 1; i < nrOfFields + 1; i++)
                    {
                        if (context.Request["val" + i] != "")
                        {
                            validCount++;
                            foreach (var existingString in valuesList)
                            {
                                // Unlike the delimited mode, these comparisons are case-sensitive,
                                // so "Red" and "red" can both be added.
                                if (existingString == context.Request["val" + i])
                                {
                                    throw new CustomException("A duplicate value was filled in.", "");
                                }
                            }

                            valuesList.Add(context.Request["val" + i]);

                            foreach (var existingValue in cachedCustomFields.Values)
                            {
                                if (existingValue.Name == context.Request["val" + i])
                                {
                                    throw new CustomException("A duplicate value was filled in.", "");
                                }
                            }
                        }
                    }

                    // Inserts run in a second pass, after the first loop has validated the whole
                    // set.
                    for (k = 1; k < nrOfFields + 1; k++)
                    {
                        if (context.Request["val" + k] != "")
                        {
                            int fieldvalueid;
                            DB.ExecuteInsert("INSERT htblcustomfieldvalues (fieldid, value, color,color2) VALUES(@p1,@p2,@p3,@p4)", out fieldvalueid,
                                                DB.NewDBParameter("@p1", id),
                                                DB.NewDBParameter("@p2", context.Request["val" + k]),
                                                DB.NewDBParameter("@p3", context.Request["color" + k]),
                                                DB.NewDBParameter("@p4", context.Request["color2" + k]));

                            // The value and both colours are HTML-encoded before being echoed back
                            // to the client.
                            jsro.AddedRows.Add(new string[] { fieldvalueid.ToString(), HttpUtility.HtmlEncode(context.Request["val" + k]), HttpUtility.HtmlEncode(context.Request["color" + k]), HttpUtility.HtmlEncode(context.Request["color2" + k])});
                        }
                    }

                    if (validCount == 0)
                    {
                        throw new CustomException("There were no values to add to the customfield", "");
                    }
                }

                // The custom field cache entry is refreshed first, then all ticket types.
                HDCustomFieldController.UpdateCustomField(id);
                TicketTypeController.UpdateAllTicketTypes();
                // The field name is only fetched for the audit log text.
                string name = (string)DB.ExecuteScalar("select name from htblcustomfields where fieldid=@id",DB.NewDBParameter("@id",context.Request["id"]));
                LoggingController.InsertLogItem(2, "Added values for custom field: " + name + ". (Ticket custom fields)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }

            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Remove custom field value
        /// </summary>
        private static void RemoveValue()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject jsro = new JsReturnObject();

            int id;
            int fieldid;

            Page objTs = (Page)HttpContext.Current.Handler;

            id = int.Parse(context.Request["id"]);
            fieldid = 0;

            try
            {
                // A value referenced by any nesting link cannot be deleted; the link has to be
                // removed first.
                if (DB.ExecuteDataset("SELECT fieldvalueid FROM htblcustomfieldvaluelinks WHERE fieldvalueid = @p1",
                    DB.NewDBParameter("@p1", id)).Rows.Count > 0)
                {
                    throw new CustomException("This value is being used to nest custom fields for one or more ticket types.", "");
                }

                // The owning field id is read before the delete because the cache refresh needs
                // it. For an unknown value id the scalar is null and the int cast throws, which is
                // logged and reported with nothing deleted.
                fieldid = (int)DB.ExecuteScalar("SELECT fieldid FROM htblcustomfieldvalues where fieldvalueid = @p1",
                                                DB.NewDBParameter("@p1", id));
                DB.ExecuteNonQuery("DELETE FROM htblcustomfieldvalues WHERE fieldvalueid = @p1", DB.NewDBParameter("@p1", id));

                // Both the custom field and every ticket type are refreshed, since the removed
                // value no longer exists for any of them.
                HDCustomFieldController.UpdateCustomField(fieldid);
                TicketTypeController.UpdateAllTicketTypes();

                LoggingController.InsertLogItem(3, "Deleted a custom field value. (Ticket custom fields)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }

            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Remove ticket type field link. (aka NestedFieldId.)
        /// </summary>
        private static void RemoveFieldLink()
        {
            HttpContext context = HttpContext.Current;

            JsReturnObject jsro = new JsReturnObject();

            int id;
            int tickettypeid;

            Page objTs = (Page)HttpContext.Current.Handler;

            id = int.Parse(context.Request["id"]);
            tickettypeid = 0;

            try
            {
                // The ticket type is found through the link's fieldid, which joins to
                // tickettypecustomfieldid. It must be read before the delete because the link row
                // is gone afterwards.
                tickettypeid = (int)DB.ExecuteScalar(@"SELECT htbltickettypecustomfield.tickettypeid FROM htblcustomfieldvaluelinks 
                                            JOIN htbltickettypecustomfield ON htbltickettypecustomfield.tickettypecustomfieldid = htblcustomfieldvaluelinks.fieldid
                                            WHERE linkid = @linkid", DB.NewDBParameter("@linkid", id));

                DB.ExecuteNonQuery("DELETE FROM htblcustomfieldvaluelinks WHERE linkid = @linkid", DB.NewDBParameter("@linkid", id));
                // Only the ticket type that owned the removed link is refreshed.
                TicketTypeController.UpdateTicketType(tickettypeid);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }

            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Reorders nested tickettypecustomfield values.
        /// </summary>
        private static void ReorderValueLinks()
        {
            JsReturnObject jsro = new JsReturnObject();
            HttpContext context = HttpContext.Current;

            // ids is a comma list such as "7,9" and is parsed outside the try, so an empty or
            // non-numeric entry escapes the handler.
            List<int> ids = context.Request["ids"].Split(',').Select(int.Parse).ToList();
            int tickettypeid = 0;

            Page objTs = (Page)HttpContext.Current.Handler;

            try
            {
                // The ticket type is taken from the first link only.
                tickettypeid = (int)DB.ExecuteScalar(@"SELECT htbltickettypecustomfield.tickettypeid FROM htblcustomfieldvaluelinks 
                                            JOIN htbltickettypecustomfield ON htbltickettypecustomfield.tickettypecustomfieldid = htblcustomfieldvaluelinks.fieldid
                                            WHERE linkid = @linkid", DB.NewDBParameter("@linkid", ids.First()));

                foreach (int id in ids)
                {
                    // Each link's new sortorder is read from a request field named by the link id
                    // itself. With ids "7,9" and fields 7=1 and 9=2, link 7 gets sortorder 1 and
                    // link 9 gets 2.
                    DB.ExecuteNonQuery("UPDATE htblcustomfieldvaluelinks SET sortorder = @p1 WHERE linkid = @p2",
                                            DB.NewDBParameter("@p1", context.Request[id.ToString()]),
                                            DB.NewDBParameter("@p2", id));
                }

                // Only the ticket type found for the first link is refreshed.
                TicketTypeController.UpdateTicketType(tickettypeid);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }

            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Changes the color of a customfield value
        /// </summary>
        private static void SetCustomFieldColor()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jsro = new JsReturnObject();
            int id;

            Page objTs = (Page)HttpContext.Current.Handler;

            try
            {
                // Parsing happens inside the try here, so a bad id produces a JSON error instead
                // of escaping.
                id = int.Parse(context.Request["id"]);
                string color = context.Request["color"];
                string color2 = context.Request["color2"];

                // Both colours are overwritten in one statement, so posting only color also
                // replaces color2 with whatever color2 the request carries.
                DB.ExecuteNonQuery("UPDATE htblcustomfieldvalues SET color = @p1, color2 = @p3 WHERE fieldvalueid = @p2", 
                                        DB.NewDBParameter("@p1", color), DB.NewDBParameter("@p2", id), DB.NewDBParameter("@p3", color2));

                // The refresh receives the owning field id of the changed value.
                int fieldid = (int)DB.ExecuteScalar("SELECT fieldid FROM htblcustomfieldvalues where fieldvalueid = @p1",
                                                DB.NewDBParameter("@p1", id));
                // The field's cache entry and all ticket types are refreshed after the update.
                HDCustomFieldController.UpdateCustomField(fieldid);
                TicketTypeController.UpdateAllTicketTypes();
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }

            objTs.Response.Write(jsro.GetJson());
        }
        #endregion

        /// <summary>
        /// Shows a custom field to the editor in the ticket detail view.
        /// </summary>
        private static void ShowCustomField()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jsro = new JsReturnObject();

            Page objTs = (Page)HttpContext.Current.Handler;

            try
            {
                //Update showInOverview
                if (context.Request["show"] != null)
                {
                    // The previous flag and the field name are read before the update so the log
                    // can record the old and new values.
                    bool temp = (bool)DB.ExecuteScalar("Select showinoverview from htblcustomfields where fieldid = @fieldid", DB.NewDBParameter("@fieldid", context.Request["fieldid"]));
                    string name = (string)DB.ExecuteScalar("Select name from htblcustomfields  where fieldid = @fieldid", DB.NewDBParameter("@fieldid", context.Request["fieldid"]));
                    // show is numeric, and Convert.ToBoolean on the parsed int gives true for "1"
                    // and false for "0" in the log entry.
                    DB.ExecuteNonQuery("UPDATE htblcustomfields SET showinoverview = @p1 WHERE fieldid = @p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["show"])),
                                             DB.NewDBParameter("@p2", context.Request["fieldid"]));
                    LoggingController.InsertLogItem(1, "Altered 'Show in overview' checkbox in Ticket custom fields table, row '" + name + "'.", temp, Convert.ToBoolean(int.Parse(context.Request["show"])), User.Current(), "checkbox");
                }
                else if (context.Request["show2"] != null)
                {
                    // The summary flag is updated without an audit log entry.
                    DB.ExecuteNonQuery("UPDATE htblcustomfields SET showinsummary = @p1 WHERE fieldid = @p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["show2"])),
                                             DB.NewDBParameter("@p2", context.Request["fieldid"]));
                }

                // The refresh runs even when neither show nor show2 was posted, and fieldid must
                // parse here.
                HDCustomFieldController.UpdateCustomField(int.Parse(context.Request["fieldid"]));
                TicketTypeController.UpdateAllTicketTypes();
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }


            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Changes a default value in the ticketstates table
        /// </summary>
        private static void StateChks()
        {
            HttpContext context = HttpContext.Current;
            int stateid;
            JsReturnObject jsro = new JsReturnObject();

            Page objTs = (Page)HttpContext.Current.Handler;

            // stateid is parsed outside the try, so a bad value escapes the handler.
            stateid = int.Parse(context.Request["ticketstateid"]);

            try
            {
                // Only one flag is handled per request, checked in this order: statedefault,
                // statework, clientreplies, and otherwise taskstate.
                if (context.Request["statedefault"] != null)
                {
                    // The name of the current default state is read before the change for the log;
                    // it is null if no state is marked.
                    string tempChecked = (string)DB.ExecuteScalar("Select statename from htblticketstates where [default] = 1");
                    // Clearing the column on every row before setting one row keeps at most one
                    // default state. statedefault=1 marks this state; 0 leaves no default.
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [default]=0");
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [default]=@p1 WHERE ticketstateid=@p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["statedefault"])),
                                             DB.NewDBParameter("@p2", stateid));
                    // Reading again after the update gives the new default's name for the log.
                    string tempChecked2 = (string)DB.ExecuteScalar("Select statename from htblticketstates where [default] = 1");
                    LoggingController.InsertLogItem(1, "Altered 'Default' radiobutton in Ticket state table.", tempChecked, tempChecked2, User.Current(), "radiobutton");
                }

                else if (context.Request["statework"] != null)
                {
                    // trackaswork is a per-row checkbox, so other rows are left unchanged and the
                    // old value is read for the log.
                    bool tempChecked = (bool)DB.ExecuteScalar("Select trackaswork from htblticketstates where ticketstateid = @ticketstateid", DB.NewDBParameter("@ticketstateid", stateid));
                    string statename = (string)DB.ExecuteScalar("Select statename from htblticketstates  where ticketstateid = @ticketstateid", DB.NewDBParameter("@ticketstateid", stateid));
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [trackaswork]=@p1 WHERE ticketstateid=@p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["statework"])),
                                             DB.NewDBParameter("@p2", stateid));
                    LoggingController.InsertLogItem(1, "Altered 'Track as work' checkbox in Ticket state table, row '" + statename + "'.", tempChecked, Convert.ToBoolean(int.Parse(context.Request["statework"])), User.Current(), "checkbox");

                }

                else if (context.Request["clientreplies"] != null)
                {
                    // The clientreplies flag uses the same clear-then-set pattern, so at most one
                    // state has it.
                    string tempChecked = (string)DB.ExecuteScalar("Select statename from htblticketstates where [clientreplies] = 1");
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [clientreplies]=0");
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [clientreplies]=@p1 WHERE ticketstateid=@p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["clientreplies"])),
                                             DB.NewDBParameter("@p2", stateid));
                    string tempChecked2 = (string)DB.ExecuteScalar("Select statename from htblticketstates where [clientreplies] = 1");
                    LoggingController.InsertLogItem(1, "Altered 'Set state when user replies' radiobutton in Ticket state table.", tempChecked, tempChecked2, User.Current(), "radiobutton");
                }

                else
                {
                    // When none of the other keys was posted, taskstate is used; if it is missing
                    // too, int.Parse throws and the error reply is sent.
                    string tempChecked = (string)DB.ExecuteScalar("Select statename from htblticketstates where [taskstate] = 1");
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [taskstate]=0");
                    DB.ExecuteNonQuery("UPDATE htblticketstates SET [taskstate]=@p1 WHERE ticketstateid=@p2",
                                             DB.NewDBParameter("@p1", int.Parse(context.Request["taskstate"])),
                                             DB.NewDBParameter("@p2", stateid));
                    string tempChecked2 = (string)DB.ExecuteScalar("Select statename from htblticketstates where [taskstate] = 1");
                    LoggingController.InsertLogItem(1, "Altered 'Default event state' radiobutton in Ticket state table.", tempChecked, tempChecked2, User.Current(), "radiobutton");
                }

                // Only the posted state is refreshed in the state cache.
                StateController.UpdateState(stateid);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                //set 'state fails'
                jsro.Error = true;
                jsro.Emsg = ex.Message;
                // On failure, the request's originalvalue is returned as a row alongside the
                // error.
                jsro.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            objTs.Response.Write(jsro.GetJson());
        }

        /// <summary>
        /// Changes the priority sorting order in the ticketpriority listview
        /// </summary>
        private static void PrioritySortChange()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject jsro = new JsReturnObject();

            int id;
            int oid;
            int sort;
            int sort2;
            // All four values are parsed outside the try, so a bad value escapes the handler.
            id = int.Parse(context.Request["id"]);
            oid = int.Parse(context.Request["oid"]);
            sort = int.Parse(context.Request["sort"]);
            sort2 = int.Parse(context.Request["sort2"]);
            Page objTs = (Page)HttpContext.Current.Handler;

            try
            {
                // The two priorities swap positions: with id=3, sort=1, oid=5 and sort2=2,
                // priority 3 gets sortorder 2 and priority 5 gets sortorder 1.
                DB.ExecuteDataset("UPDATE htblpriorities SET sortorder = @p1 WHERE priority = @p2",
                                        DB.NewDBParameter("@p1", sort2),
                                        DB.NewDBParameter("@p2", id));

                // The two updates are separate statements, so if this second one fails the first
                // stays in place and the error is reported.
                DB.ExecuteDataset("UPDATE htblpriorities SET sortorder = @p1 WHERE priority = @p2",
                                        DB.NewDBParameter("@p1", sort),
                                        DB.NewDBParameter("@p2", oid));

                // All priorities are refreshed because two rows changed.
                PriorityController.UpdateAllPriorities();
                LoggingController.InsertLogItem(1, "Altered position of Ticket priorities table elements. (Ticket priorities)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                    ErrorLogging.LogToFile(ex);

                jsro.Error = true;
                jsro.Emsg = ex.Message;
            }
            objTs.Response.Write(jsro.GetJson());
        }
    }
}
