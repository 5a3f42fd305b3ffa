/*
 * Builds and saves the per-language texts of many helpdesk configuration items; the request's
 * "type" value picks which item and tables are used, and "id" picks the row. On the first,
 * non-postback request, Load reads the main table row as language 1 plus the matching rows from
 * the item's Lang table, and hands them back through the ref arguments as a
 * language-to-field-array dictionary with matching column headings. On postback, it reads the
 * posted lang{n}, lang{n}x and lang{n}xx fields. It then replaces every Lang row for the item,
 * updates the main row from the language 1 fields, logs the change, refreshes the matching cached
 * controller data and writes a JSON result to the response. Both halves rely on the current
 * HttpContext and on the handler being a Page.
 */
namespace GARTATRO.CF {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using Enums;
    using Exceptions;
    using Models;
    using Controllers;
    using System.Web.UI;
    using GARTATRO.WS.Exclude;
    /// <summary>
    /// Has no state; every call works only on the current request, the database and the caches it
    /// refreshes.
    /// </summary>
    public static class HdConfigActions {
        /// <summary>
        /// Fills langdata and cols only when the page is not posting back. On postback it leaves
        /// both untouched and writes the JSON result or error straight to the response. sender and
        /// e are not read.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref Dictionary<int, string[]> langdata, ref List<string> cols) {
            // The handler is cast to Page so both IsPostBack and Response.Write come from the page
            // that raised the event. A handler that is not a Page makes this cast throw before
            // anything else runs.
            Page p = (Page) HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            if (!p.IsPostBack) {
                // cols is rebuilt on every first load; each case then adds one heading per string
                // in the langdata arrays, in the same order.
                cols = new List<string>();
                // Each case runs a UNION ALL query: the main table row is tagged as language 1,
                // and the Lang table adds one row per stored translation. ToDictionary keys on
                // language, so an id with no rows yields an empty dictionary. Two rows with the
                // same language number make ToDictionary throw.
                switch (context.Request["type"]) {
                    case "tickettype":
                        // Example: ticket type 4 with a main name and one Lang row for language 2
                        // gives {1: [main name], 2: [translated name]} and the heading list
                        // ["Name"].
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], typename FROM htbltickettypes WHERE tickettypeid = @p1 UNION ALL" +
                                            " SELECT [language], typename FROM htbltickettypesLang WHERE tickettypeid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("typename") });
                        cols.Add("Name");
                        break;
                    case "ticketstate":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], statename FROM htblticketstates WHERE ticketstateid = @p1 UNION ALL" +
                                            " SELECT [language], statename FROM htblticketstatesLang WHERE ticketstateid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("statename") });
                        cols.Add("Name");
                        break;
                    case "priority":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name FROM htblpriorities WHERE priority = @p1 UNION ALL" +
                                            " SELECT [language], name FROM htblprioritiesLang WHERE priority = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("name") });
                        cols.Add("Name");
                        break;
                    case "customfield":
                        // Custom fields return two strings per language, name then labeltext,
                        // matching the "Name" and "Info" headings added below.
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name, labeltext FROM htblcustomfields WHERE fieldid = @p1 UNION ALL" +
                                            " SELECT [language], name, labeltext FROM htblcustomfieldsLang WHERE fieldid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("name"), row.Field<String>("labeltext") });
                        cols.Add("Name");
                        cols.Add("Info");
                        break;
                    case "scheduletype":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name FROM htblscheduletypes WHERE typeid = @p1 UNION ALL" +
                                            " SELECT [language], name FROM htblscheduletypesLang WHERE typeid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("name") });
                        cols.Add("Name");
                        break;
                    case "dispatching":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name FROM htblspecialrules WHERE ruleid = @p1 UNION ALL" +
                                            " SELECT [language], name FROM htblspecialrulesLang WHERE ruleid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable()
                            .ToDictionary(row => row.Field<int>("language"),
                                row => new string[] {row.Field<String>("name")});
                        cols.Add("Name");
                        break;
                    case "agentteam":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], teamname FROM htblteams WHERE teamid = @p1 UNION ALL" +
                                            " SELECT [language], teamname FROM htblteamsLang WHERE teamid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("teamname") });
                        cols.Add("Teamname");
                        break;
                    case "kbcategory":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name FROM htblknowledgebasecategories WHERE categoryid = @p1 UNION ALL" +
                                            " SELECT [language], name FROM htblknowledgebasecategoriesLang WHERE categoryid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable()
                            .ToDictionary(row => row.Field<int>("language"),
                                row => new string[] {row.Field<String>("name")});
                        cols.Add("Title");
                        break;
                    case "template":
                        // Ticket templates are read into a DataTable first so that image
                        // references in the text column can be rewritten before the dictionary is
                        // built.
                        DataTable d =
                            DB.ExecuteDataset(
                                "SELECT 1 AS [language], name, [text] FROM htbltemplates WHERE templateid = @p1 UNION ALL" +
                                " SELECT [language], name, [text] FROM htbltemplatesLang WHERE templateid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"]));
                        cols.Add("Name");
                        cols.Add("Text");

                        // Each row's text is rebuilt in ss by copying the text between matches and
                        // replacing each dragged-image source with a template file path.
                        // Afterwards i marks the first character not yet copied.
                        foreach (DataRow row in d.Rows) {
                            string s = row["text"].ToString(), ss = "", toappend = "";
                            int x, i = 0;
                            // The search starts at i, so x is first relative to the remaining text
                            // and is shifted back to an absolute index on the next line. The
                            // marker is 22 characters long: src=" (5), cid: (4), [draggedimg] (12)
                            // and @ (1).
                            while ((x = s.Substring(i, s.Length - i).IndexOf("src=\"cid:[draggedimg]@")) > -1) {
                                x += i;
                                // y is the closing quote of the src value. The search starts 15
                                // characters past x, inside the marker, so the quote after src= is
                                // never found.
                                int y = s.Substring(x + 15).IndexOf('"') + x + 15;
                                // toappend is the file name between the @ and the closing quote.
                                // Example: in <img src="cid:[draggedimg]@a.png"> the marker starts
                                // at x = 5, the name starts at 27, the quote is at y = 32, and
                                // toappend is "a.png".
                                toappend = s.Substring(x + 22, y - (x + 22));
                                // Copies everything from i up to and including src=" (x + 5
                                // characters), so the tag's opening text is kept and only the
                                // value changes.
                                ss += s.Substring(i, ((x + 5) - (i)));
                                string prefix = General.PathPrefix();
                                // Writes the replacement value and its closing quote. With the
                                // example above and id 7 this gives
                                // src="{prefix}helpdesk/templatefiles/_7_a.png".
                                ss += prefix + "helpdesk/templatefiles/_" + context.Request["id"] + "_" + toappend + "\"";
                                // Resumes after the old closing quote, so the old cid value is
                                // dropped. A marker with no closing quote would make y land before
                                // x + 22, and the Substring call above would throw.
                                i = y + 1;
                            }
                            // Appends the tail after the last match; with no matches the text is
                            // copied unchanged.
                            ss = ss + s.Substring(i, s.Length - i);
                            row["text"] = ss;
                        }
                        // Built after the rewrite so the page receives the translated texts with
                        // usable image paths.
                        langdata = d.AsEnumerable().ToDictionary(row => row.Field<int>("language"), row => new string[] { row.Field<String>("name"), row.Field<String>("text") });
                        break;
                    // Knowledge base articles only get their headings here. langdata is not
                    // assigned in this branch and keeps whatever the caller passed in.
                    case "kb":
                        cols.Add("Title");
                        cols.Add("Text");
                        break;
                    case "emailaccount":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], displayname FROM htblemailaccounts WHERE accountid = @p1 UNION ALL" +
                                            " SELECT [language], displayname FROM htblemailaccountsLang WHERE accountid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("displayname") });
                        cols.Add("Displayname");
                        break;
                    case "emailtemplate":
                    case "emailtemplatein":
                        // Outgoing and incoming e-mail templates share the same tables and the
                        // same three fields per language: name, subject and text.
                        DataTable d2 = DB.ExecuteDataset("SELECT 1 AS [language], name, subject, [text] FROM htblemailtemplates WHERE templateid = @p1 UNION ALL" +
                                                         " SELECT [language], name, subject, [text] FROM htblemailtemplatesLang WHERE templateid = @p1 ORDER BY [language] ASC",
                            DB.NewDBParameter("@p1", context.Request["id"]));
                        foreach (DataRow row in d2.Rows) {
                            // Same rebuild pattern as ticket templates, but every src="cid:..."
                            // reference is turned into a link that serves the stored attachment.
                            string s = row["text"].ToString(), ss = "", toappend = "", imgid = "";
                            int x, i = 0;
                            // The 9-character prefix src="cid: is searched from i, so x is made
                            // absolute on the next line.
                            while ((x = s.Substring(i, s.Length - i).IndexOf("src=\"cid:")) > -1) {
                                x += i;
                                // y is the quote that ends the content id; the characters between
                                // x + 9 and y are the id looked up below. Example: src="cid:logo1"
                                // gives the content id "logo1".
                                int y = s.Substring(x + 9).IndexOf('"') + x + 9;
                                // endofimg is the first > after the prefix and limits the backward
                                // search for an alt attribute.
                                int endofimg = s.Substring(x + 9).IndexOf(">") + x + 9;
                                // LastIndexOf searches all text before endofimg, so a match can
                                // come from this tag or from an earlier one. It returns -1 when
                                // there is none.
                                int altimg = s.Substring(0, endofimg).LastIndexOf("alt=\"");
                                // altstr is the alt value up to its next quote, or empty when no
                                // alt attribute was found.
                                string altstr = altimg == -1 ? "" : s.Substring(altimg + 5, s.Substring(altimg + 5).IndexOf('"'));
                                if (altstr == "") {
                                    toappend = s.Substring(x + 9, y - (x + 9));
                                }
                                imgid = "";
                                try {
                                    // Finds the stored file uid for this template and content id
                                    // through the attachment link table. If no row matches,
                                    // Rows[0] throws, the empty catch swallows it, and imgid stays
                                    // empty.
                                    imgid = DB.ExecuteDataset(
                                        "select uid from htblfiles " +
                                        "inner join htblemailtemplatesattachements on htblemailtemplatesattachements.fileid = htblfiles.fileid " +
                                        "where htblemailtemplatesattachements.contentid = @p1 " +
                                        "AND htblemailtemplatesattachements.templateid = @p2", DB.NewDBParameter("@p1", s.Substring(x + 9, y - (x + 9))), DB.NewDBParameter("@p2", context.Request["id"])).Rows[0][0].ToString();
                                } catch {;}
                                // Keeps the text up to src=" and replaces the value with a request
                                // to HelpdeskEmailActions.aspx for the attachment, carrying the
                                // file uid and this template's id, then closes the quote.
                                ss = ss + s.Substring(i, ((x + 5) - (i))) + "HelpdeskEmailActions.aspx?action=getemailtemplateattachment&fileuid=" + imgid + "&templateid=" + context.Request["id"] + "\"";
                                // Skips past the old closing quote so the cid reference is not
                                // copied again.
                                i = y + 1;
                            }
                            ss = ss + s.Substring(i, s.Length - i);
                            row["text"] = ss;
                        }
                        // Keyed like the other cases. The three strings follow the Name, Subject
                        // and Text headings added after it.
                        langdata = d2.AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("name"), row.Field<String>("subject"), row.Field<String>("text") });
                        cols.Add("Name");
                        cols.Add("Subject");
                        cols.Add("Text");
                        break;
                    case "news":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], description, [text] FROM htblnews WHERE newsid = @p1 UNION ALL" +
                                            " SELECT [language], description, [text] FROM htblnewsLang WHERE newsid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("description"), row.Field<String>("text") });
                        cols.Add("Description");
                        cols.Add("Text");
                        break;
                    case "report":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], title FROM htblreports WHERE reportid = @p1 UNION ALL" +
                                            " SELECT [language], title FROM htblreportsLang WHERE reportid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("title") });
                        cols.Add("title");
                        break;
                    case "shortcut":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], effect FROM htblshortcuts WHERE keyid = @p1 UNION ALL" +
                                            " SELECT [language], effect FROM htblshortcutsLang WHERE keyid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("effect") });
                        cols.Add("effect");
                        break;
                    case "source":
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], name, description FROM htblsource WHERE sourceid = @p1 UNION ALL" +
                                            " SELECT [language], name, description FROM htblsourceLang WHERE sourceid = @p1 ORDER BY [language] ASC",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("name"), row.Field<String>("description") });
                        cols.Add("name");
                        cols.Add("description");
                        break;
                    case "autoclosemessage":
                        // The empty dummy column fills the first field slot, so the two messages
                        // occupy the second and third slots. On postback they therefore arrive in
                        // the lang{n}x and lang{n}xx fields.
                        langdata = DB
                            .ExecuteDataset("SELECT 1 AS [language], '' AS dummy, message1, message2 FROM htblautomaticclose WHERE autocloseid = @p1 UNION ALL" +
                                            " SELECT [language], '' AS dummy, message1, message2 FROM htblautomaticcloseLang WHERE autocloseid = @p1",
                                DB.NewDBParameter("@p1", context.Request["id"])).AsEnumerable().
                            ToDictionary(row => row.Field<int>("language"),
                                row => new string[] { row.Field<String>("dummy"), row.Field<String>("message1"), row.Field<String>("message2") });
                        // The "dummy" heading keeps cols aligned with the three-element arrays.
                        cols.Add("dummy");
                        cols.Add("First message");
                        cols.Add("Second message");
                        break;
                    case "translations":
                        // Translation texts come from the cached translation container and not the
                        // database. The id is URL-decoded and used as the lookup key; a missing
                        // key makes the indexer throw.
                        Tr.Translation trans = (Tr.Translation)((TranslationContainer)CacheController.GetFromCache(CacheItem.TranslationContainer)).Translations[HttpUtility.UrlDecode(context.Request["id"])];
                        // Keys here are the zero-based positions in trans.Trans, not language
                        // numbers from a query. Example: a Trans sequence of ["A", "B"] gives {0:
                        // ["A"], 1: ["B"]}.
                        langdata =
                            trans.Trans
                                .Select((value, i) => new {
                                    i,
                                    value
                                }).ToDictionary(x => x.i, y => new string[1] { y.value });
                        cols.Add("Text");
                        break;
                }
            } else {

                // Every failure in the save path, including validation, parsing and database
                // errors, ends in the catch below and is reported as JSON instead of a failed
                // page.
                try {
                    string lang = "";
                    foreach (Language enumValue in Enum.GetValues(typeof(Language))) {
                        // The first field of each language is posted as lang{n}, where n is the
                        // Language value as an int.
                        string currentstr = context.Request["lang" + (int) enumValue];
                        // The first field is limited to 100 characters. Any longer value stops the
                        // whole save before anything is deleted or written, and the
                        // CustomException carries a translated, JavaScript-encoded message for the
                        // client.
                        if (!string.IsNullOrWhiteSpace(currentstr) && currentstr.Length > 100) {
                            throw new CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Javascript), "");
                        }
                        lang += context.Request["lang" + (int) enumValue];
                    }

                    // A missing or non-numeric id throws here, before any SQL runs, and the catch
                    // turns it into an error response.
                    int id = int.Parse(context.Request["id"]);
                    string delsql = "", insertsql = "", updatesql = "";
                    // Picks three statements per type. delsql clears the item's Lang rows,
                    // insertsql adds one Lang row, and updatesql writes language 1 into the main
                    // table. In the inserts, @p3, @p4 and @p5 are the first, second and third
                    // posted fields, and @p1/@p2 are the id and the language number.
                    switch (context.Request["type"]) {
                        case "tickettype":
                            delsql = "DELETE FROM htbltickettypeslang WHERE tickettypeid = @p1";
                            insertsql = "INSERT htbltickettypeslang (tickettypeid, [language], typename) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htbltickettypes SET typename = @p1 WHERE tickettypeid = @p2";
                            break;
                        case "ticketstate":
                            delsql = "DELETE FROM htblticketstatesLang WHERE ticketstateid = @p1";
                            insertsql = "INSERT htblticketstatesLang (ticketstateid, [language], statename) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblticketstates SET statename = @p1 WHERE ticketstateid = @p2";
                            break;
                        case "priority":
                            delsql = "DELETE FROM htblprioritiesLang WHERE priority = @p1";
                            insertsql = "INSERT htblprioritiesLang (priority, [language], name) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblpriorities SET name = @p1 WHERE priority = @p2";
                            break;
                        case "customfield":
                            delsql = "DELETE FROM htblcustomfieldsLang WHERE fieldid = @p1";
                            insertsql = "INSERT htblcustomfieldsLang (fieldid, [language], name, labeltext) VALUES (@p1,@p2,@p3,@p4)";
                            updatesql = "UPDATE htblcustomfields SET name = @p1, labeltext = @p3 WHERE fieldid = @p2";
                            break;
                        case "scheduletype":
                            delsql = "DELETE FROM htblscheduletypesLang WHERE typeid = @p1";
                            insertsql = "INSERT htblscheduletypesLang (typeid, [language], name) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblscheduletypes SET name = @p1 WHERE typeid = @p2";
                            break;
                        case "dispatching":
                            delsql = "DELETE FROM htblspecialrulesLang WHERE ruleid = @p1";
                            insertsql = "INSERT htblspecialrulesLang (ruleid, [language], name) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblspecialrules SET name = @p1 WHERE ruleid = @p2";
                            break;
                        case "agentteam":
                            delsql = "DELETE FROM htblteamsLang WHERE teamid = @p1";
                            insertsql = "INSERT htblteamsLang (teamid, [language], teamname) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblteams SET teamname = @p1 WHERE teamid = @p2";
                            break;
                        case "kbcategory":
                            delsql = "DELETE FROM htblknowledgebasecategoriesLang WHERE categoryid = @p1";
                            insertsql = "INSERT htblknowledgebasecategoriesLang (categoryid, [language], name) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblknowledgebasecategories SET name = @p1 WHERE categoryid = @p2";
                            break;
                        case "template":
                            delsql = "DELETE FROM htbltemplatesLang WHERE templateid = @p1";
                            insertsql = "INSERT htbltemplatesLang (templateid, [language], name, [text]) VALUES (@p1,@p2,@p3,@p4)";
                            updatesql = "UPDATE htbltemplates SET name = @p1, [text] = @p3 WHERE templateid = @p2";
                            break;
                        case "kb":
                            delsql = "DELETE FROM htblknowledgebaseLang WHERE kbid = @p1";
                            insertsql = "INSERT htblknowledgebaseLang (kbid, [language], name, message) VALUES (@p1,@p2,@p3,@p4)";
                            updatesql = "UPDATE htblknowledgebase SET name = @p1, message = @p3, altered = GETDATE(), alteredby = @p6 WHERE kbid = @p2";
                            break;
                        case "emailaccount":
                            delsql = "DELETE FROM htblemailaccountsLang WHERE accountid = @p1";
                            insertsql = "INSERT htblemailaccountsLang (accountid, [language], displayname) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblemailaccounts SET displayname = @p1 WHERE accountid = @p2";
                            break;
                        case "emailtemplate":
                            delsql = "DELETE FROM htblemailtemplatesLang WHERE templateid = @p1";
                            insertsql = "INSERT htblemailtemplatesLang (templateid, [language], name, subject, [text]) VALUES (@p1,@p2,@p3,@p4,@p5)";
                            updatesql = "UPDATE htblemailtemplates SET name = @p1, subject = @p3, [text] = @p4 WHERE templateid = @p2";
                            break;
                        case "emailtemplatein":
                            delsql = "DELETE FROM htblemailtemplatesLang WHERE templateid = @p1";
                            insertsql = "INSERT htblemailtemplatesLang (templateid, [language], name, subject, [text]) VALUES (@p1,@p2,@p3,@p4,@p5)";
                            updatesql = "UPDATE htblemailtemplates SET name = @p1, subject = @p3, [text] = @p4 WHERE templateid = @p2";
                            break;
                        case "news":
                            delsql = "DELETE FROM htblnewsLang WHERE newsid = @p1";
                            insertsql = "INSERT htblnewsLang (newsid, [language], description, [text]) VALUES (@p1,@p2,@p3,@p4)";
                            updatesql = "UPDATE htblnews SET description = @p1, [text] = @p3 WHERE newsid = @p2";
                            break;
                        case "report":
                            delsql = "DELETE FROM htblreportsLang WHERE reportid = @p1";
                            insertsql = "INSERT htblreportsLang (reportid, [language], title) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblreports SET title = @p1 WHERE reportid = @p2";
                            break;
                        case "shortcut":
                            delsql = "DELETE FROM htblshortcutsLang WHERE keyid = @p1";
                            insertsql = "INSERT htblshortcutsLang (keyid, [language], effect) VALUES (@p1,@p2,@p3)";
                            updatesql = "UPDATE htblshortcuts SET effect = @p1 WHERE keyid = @p2";
                            break;
                        case "source":
                            delsql = "DELETE FROM htblsourcelang WHERE sourceid = @p1";
                            insertsql = "INSERT htblsourcelang (sourceid, [language], name, description) VALUES (@p1,@p2,@p3,@p4)";
                            updatesql = "UPDATE htblsource SET name= @p1, description=@p3 WHERE sourceid = @p2";
                            break;
                        // The insert reads @p4 and @p5 because the dummy first field, @p3, is not
                        // stored. The update likewise takes message1 from @p3 (textarr[0]) and
                        // message2 from @p4 (the lang1xx value).
                        case "autoclosemessage":
                            delsql = "DELETE FROM htblautomaticcloseLang WHERE autocloseid = @p1";
                            insertsql = "INSERT htblautomaticcloseLang (autocloseid, [language], message1, message2) VALUES (@p1,@p2,@p4,@p5)";
                            updatesql = "UPDATE htblautomaticclose SET message1 = @p3, message2 = @p4, lastedited = GETDATE() WHERE autocloseid = @p2";
                            break;
                    }
                    // All existing translations for the id are deleted first, so the inserts below
                    // can add one row per language without clashing with old rows.
                    DB.ExecuteNonQuery(delsql, DB.NewDBParameter("@p1", id));
                    // textarr holds the second field (lang{n}x) for each language at index value
                    // minus one. This assumes the Language values run from 1 without gaps.
                    string[] textarr = new string[Enum.GetValues(typeof(Language)).Length];
                    foreach (Language enumVal in Enum.GetValues(typeof(Language))) {
                        // A field that was not posted becomes an empty string, so nothing later
                        // sees null.
                        string val = context.Request["lang" + (int) enumVal + "x"] ?? "";
                        // Article text has dragged images split out and saved as knowledge base
                        // attachments. Each returned key is replaced in the text by its value, and
                        // the result is then sanitized.
                        if (context.Request["type"] == "kb") {
                            Dictionary<string, byte[]> dragged = GARTATRO.WS.GlobalActions.ParseNonNoteImages(ref val, GARTATRO.Enums.TextType.Knowledgebase, id);
                            foreach (KeyValuePair<string, string> att in GARTATRO.WS.GlobalActions.SaveTextAttachments(GARTATRO.Enums.TextType.Knowledgebase, new Dictionary<TextAttachments, object>() { { TextAttachments.Dragged, dragged } }, id)) {
                                val = val.Replace(att.Key, att.Value);
                            }
                            val = Vereyon.Web.HtmlSanitizer.SanitizeHtml(val);
                        } else if (context.Request["type"] == "template") {
                            // For ticket templates, only the rewrite of val through ref is used;
                            // the returned dictionary is not passed on here.
                            GARTATRO.WS.GlobalActions.ParseNonNoteImages(ref val, GARTATRO.Enums.TextType.Template, id);
                        }
                        textarr[((int) (enumVal)) - 1] = val;
                    }
                    // For e-mail templates, the third field (lang{n}xx) holds the body text. Its
                    // dragged images are saved as e-mail template attachments and replaced the
                    // same way as in articles before the body is trimmed.
                    Dictionary<Language, string> inserttextarr = new Dictionary<Language, string>();
                    Dictionary<Language, string> checkmail = new Dictionary<Language, string>();
                    if (context.Request["type"] == "emailtemplatein" || context.Request["type"] == "emailtemplate") {
                        foreach (Language enumVal in Enum.GetValues(typeof(Language))) {
                            inserttextarr.Add(enumVal, context.Request["lang" + (int) enumVal + "xx"] ?? "");
                        }
                        foreach (KeyValuePair<Language, string> item in inserttextarr) {
                            string val = item.Value;
                            Dictionary<string, byte[]> dragged = GARTATRO.WS.GlobalActions.ParseNonNoteImages(ref val, GARTATRO.Enums.TextType.EmailTemplate, id);
                            foreach (KeyValuePair<string, string> att in GARTATRO.WS.GlobalActions.SaveTextAttachments(GARTATRO.Enums.TextType.EmailTemplate, new Dictionary<TextAttachments, object>() { { TextAttachments.Dragged, dragged } }, id)) {
                                val = val.Replace(att.Key, att.Value);
                            }
                            // checkmail ends up holding the third field for every language under
                            // both branches, and it feeds @p5 in the inserts and @p4 in the
                            // update.
                            checkmail.Add(item.Key, val.Trim());
                        }
                    } else {
                        // Other types store the third field as posted, without trimming or image
                        // handling.
                        foreach (Language enumVal in Enum.GetValues(typeof(Language))) {
                            checkmail.Add(enumVal, context.Request["lang" + (int) enumVal + "xx"] ?? "");
                        }
                    }
                    // Inserts one Lang row per language except Language.Eng. The main-table text
                    // is written by the UPDATE below from the lang1 fields, textarr[0] and
                    // checkmail[Language.Eng].
                    foreach (Language enumVal in Enum.GetValues(typeof(Language))) {
                        if (enumVal != Language.Eng) {
                            // Every insert gets @p1 to @p5 and refers only to the ones it names.
                            // News text is sanitized at this point, while kb text was already
                            // sanitized in the loop above.
                            DB.ExecuteNonQuery(insertsql, DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", ((int) (enumVal))), DB.NewDBParameter("@p3", context.Request["lang" + (int) enumVal] ?? ""), DB.NewDBParameter("@p4", context.Request["type"] == "news" ? Vereyon.Web.HtmlSanitizer.SanitizeHtml(textarr[((int) (enumVal)) - 1]) : textarr[((int) (enumVal)) - 1]), DB.NewDBParameter("@p5", checkmail[enumVal]));
                        }
                    }

                    // The current main-table name is read before the UPDATE, so the log entries
                    // below record the value as it was before this save. Types not listed keep an
                    // empty string.
                    string inserteditem = "";
                    switch (context.Request["type"]) {
                        case "news":
                            inserteditem = (string) DB.ExecuteScalar("Select description from htblnews where newsid = @newsid", DB.NewDBParameter("@newsid", id));
                            break;
                        case "shortcut":
                            inserteditem = (string) DB.ExecuteScalar("Select effect from htblshortcuts where keyid = @keyid", DB.NewDBParameter("@keyid", id));
                            break;
                        case "scheduletype":
                            inserteditem = (string) DB.ExecuteScalar("Select name from htblscheduletypes where typeid = @typeid", DB.NewDBParameter("@typeid", id));
                            break;
                        case "emailaccount":
                            inserteditem = (string) DB.ExecuteScalar("Select displayname from htblemailaccounts where accountid = @accountid", DB.NewDBParameter("@accountid", id));
                            break;
                        case "agentteam":
                            inserteditem = (string) DB.ExecuteScalar("Select teamname from htblteams where teamid = @teamid", DB.NewDBParameter("@teamid", id));
                            break;
                        case "tickettype":
                            inserteditem = (string) DB.ExecuteScalar("Select typename from htbltickettypes where tickettypeid = @tickettypeid", DB.NewDBParameter("@tickettypeid", id));
                            break;
                        case "ticketstate":
                            inserteditem = (string) DB.ExecuteScalar("Select statename from htblticketstates where ticketstateid = @ticketstateid", DB.NewDBParameter("@ticketstateid", id));
                            break;
                        case "priority":
                            inserteditem = (string) DB.ExecuteScalar("Select name from htblpriorities where priority = @id", DB.NewDBParameter("@id", id));
                            break;
                        case "template":
                            inserteditem = (string) DB.ExecuteScalar("select name from htbltemplates where templateid = @id", DB.NewDBParameter("@id", id));
                            break;
                    }
                    // Updates the main row. All statements get the same parameter set, where @p1
                    // is the lang1 field, @p2 the id, @p3 the first language's second field, @p4
                    // its third field and @p6 the current user id. Each statement uses only the
                    // ones it names.
                    DB.ExecuteNonQuery(updatesql, DB.NewDBParameter("@p2", id), DB.NewDBParameter("@p1", context.Request["lang1"] ?? ""), DB.NewDBParameter("@p3", context.Request["type"] == "news" ? Vereyon.Web.HtmlSanitizer.SanitizeHtml(textarr[0]) : textarr[0]), DB.NewDBParameter("@p4", checkmail[Language.Eng]), DB.NewDBParameter("@p6", User.Current().UserID));

                    // After saving, each type writes a log entry and reloads its cached copy (or
                    // queues a config update), so readers of those caches see the new texts.
                    switch (context.Request["type"]) {
                        case "news":
                            LoggingController.InsertLogItem(1, "Altered row with description '" + inserteditem + "' in news table. (News)", inserteditem, context.Request["lang1"], User.Current());
                            NewsController.UpdateNews(id);
                            break;
                        case "shortcut":
                            LoggingController.InsertLogItem(1, "Altered 'effect' text field for a specific language. (General)", inserteditem, context.Request["lang1"], User.Current());
                            HDShortcutController.UpdateHDShortcut(id);
                            break;
                        case "scheduletype":
                            LoggingController.InsertLogItem(1, "Altered 'Name' for a specific event type. (Events)", inserteditem, context.Request["lang1"], User.Current());
                            EventTypeController.UpdateEventType(id);
                            break;
                        case "emailaccount":
                            LoggingController.InsertLogItem(1, "Altered 'Displayname' for a specific e-mail account. (E-mail account)", inserteditem, context.Request["lang1"], User.Current());
                            UpdateController.Update(UpdateItem.HelpDeskMailConfig);
                            break;
                        case "autoclosemessage":
                            LoggingController.InsertLogItem(1, "Altered an 'Automatic ticket closing' rule. (Automatic ticket closing)", User.Current());
                            UpdateController.Update(UpdateItem.HelpDeskMailConfig);
                            break;
                        case "emailtemplate":
                            LoggingController.InsertLogItem(1, "Altered an 'Outgoing e-mail' template. (Outgoing e-mail templates)", User.Current());
                            UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
                            break;
                        case "agentteam":
                            LoggingController.InsertLogItem(1, "Altered helpdesk teamname language data: '" + inserteditem + "'. (Helpdesk teams)", inserteditem, context.Request["lang1"], User.Current());
                            TeamController.UpdateTeam(id);
                            break;
                        case "tickettype":
                            LoggingController.InsertLogItem(1, "Altered ticket type name language data: '" + inserteditem + "'. (Ticket types)", inserteditem, context.Request["lang1"], User.Current());
                            TicketTypeController.UpdateTicketType(id);
                            break;
                        // Custom field texts are also held by the ticket types, so all of them are
                        // refreshed after the field itself.
                        case "customfield":
                            LoggingController.InsertLogItem(1, "Altered custom field language data. (Ticket custom fields)", context.Request["lang1"], User.Current());
                            HDCustomFieldController.UpdateCustomField(id);
                            TicketTypeController.UpdateAllTicketTypes();
                            break;
                        case "ticketstate":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket name: '" + inserteditem + "'. (Ticket states)", inserteditem, context.Request["lang1"], User.Current());
                            StateController.UpdateState(id);
                            break;
                        case "priority":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket priority '" + inserteditem + "'. (Ticket priorities)", inserteditem, context.Request["lang1"], User.Current());
                            PriorityController.UpdatePriority(id);
                            break;
                        case "template":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket template '" + inserteditem + "'. (Ticket templates)", inserteditem, context.Request["lang1"], User.Current());
                            break;
                        case "kb":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket priority '" + inserteditem + "'. (Ticket priorities)", inserteditem, context.Request["lang1"], User.Current());
                            KBArticleController.UpdateKBArticle(id);
                            break;
                        case "kbcategory":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket priority '" + inserteditem + "'. (Ticket priorities)", inserteditem, context.Request["lang1"], User.Current());
                            KBCategoryController.UpdateKBCategory(id);
                            break;
                        case "source":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket priority '" + inserteditem + "'. (Ticket priorities)", inserteditem, context.Request["lang1"], User.Current());
                            HDSourceController.UpdateHDSource(id);
                            break;
                        case "report":
                            LoggingController.InsertLogItem(1, "Altered language data for ticket priority '" + inserteditem + "'. (Ticket priorities)", inserteditem, context.Request["lang1"], User.Current());
                            HDReportController.UpdateHDReport(id);
                            break;
                    }
                    // The saved article is re-added to the Lucene search index so searches see the
                    // new text.
                    if (context.Request["type"] == "kb") {
                        KnowledgebaseActions.AddKBToLucene(id);
                    }
                    JsReturnObject jr = new JsReturnObject();
                    // For custom fields, the returned row also carries the first language's second
                    // field (the label text); other types send an empty string.
                    string custominfoval = context.Request["type"] == "customfield" ? context.Request["lang1x"] : "";
                    // For articles, the third value is the current user's name, "|||" and the
                    // article's altered time in the user's date format. The time is read from the
                    // cached article refreshed above, so it reflects the GETDATE() just written.
                    string createdby = context.Request["type"] == "kb" ? ClientController.GetCachedClient(User.Current().UserID).Name + "|||" + KBArticleController.GetCachedArticle(id).Altered.ToString(User.Current().DateTimeFormat) : "";
                    // One row goes back to the page: the first field, the extra info and
                    // createdby, each HTML-encoded before it is serialized.
                    jr.AddedRows.Add(new[] {
                                                HttpUtility.HtmlEncode(context.Request["lang1"]),
                                                HttpUtility.HtmlEncode(custominfoval),
                                                HttpUtility.HtmlEncode(createdby)
                                        });
                    p.Response.Write(jr.GetJson());
                } catch (Exception exc) {
                    // CustomException is the validation path with a user-facing message, so only
                    // other exceptions are written to the error log file.
                    if (exc.GetType() != typeof (CustomException)) {
                        ErrorLogging.LogToFile(exc, "");
                    }
                    JsReturnObject jr = new JsReturnObject();
                    // The message is JavaScript-string-encoded and the Error flag is set so the
                    // client can show it. Any statements that ran before the failure are not
                    // undone here.
                    jr.Emsg = HttpUtility.JavaScriptStringEncode(exc.Message);
                    jr.Error = true;
                    p.Response.Write(jr.GetJson());
                }
            }
        }
    }
}
