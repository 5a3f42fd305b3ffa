/*
 * Tests drive the help desk configuration pages over HTTP and check the outcome in the database,
 * in the site's files and in the knowledge base's search index. They cover the look, logo,
 * licences, languages, translations, news, reports, widgets and tabs. Get and Post assert an OK
 * status and return the raw body, so most checks are substring matches on JSON or HTML text. Most
 * tests open their own administrator client in a using block. Changes to the shared SiteFixture,
 * such as the default language or the administrator's own language, are set back before the test
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk configuration pages through the running site, as administrator.</summary>
    public class HelpdeskConfigTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public HelpdeskConfigTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Asserts 200 and puts the URL, status and Location in the message, so a redirect, for
        /// example to sign-in, shows where it went.
        /// </summary>
        string Get(HttpClient client, string url)
        {
            var answer = client.GetAsync(site.BaseUrl + url).Result;
            Assert.True(answer.StatusCode == HttpStatusCode.OK, url + ": " + answer.StatusCode + " " + answer.Headers.Location);
            return answer.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the fields as the pages' forms do (__EVENTTARGET makes it a postback).</summary>
        string Post(HttpClient client, string url, params string[] fields)
        {
            // An empty __EVENTTARGET is the only hidden field sent; no view state is posted.
            var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("__EVENTTARGET", "") };
            // Fields alternate name and value; an odd count throws on fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            var answer = client.PostAsync(site.BaseUrl + url, new FormUrlEncodedContent(form)).Result;
            Assert.True(answer.StatusCode == HttpStatusCode.OK, url + ": " + answer.StatusCode + " " + answer.Headers.Location);
            return answer.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Convert.ToString turns bit columns into "True" or "False" and counts into digit strings,
        /// which the tests compare as text.
        /// </summary>
        string Scalar(string sql, params object[] values) => Convert.ToString(site.Scalar(sql, values));

        [Fact]
        public void HelpdeskLookIsChangedAndReadBackAndBadFieldsAreRefused()
        {
            using (var admin = site.Administrator())
            {
                const string look = "configuration/HelpdeskLook/HelpdeskLookActions.aspx?action=editlook";
                // %23 is "#", so the color posted is #123456.
                Assert.Contains("\"Error\":false", Get(admin, look + "&id=colorbg&color=%23123456"));
                Assert.Equal("#123456", Scalar("SELECT colorbg FROM htbllook"));
                Assert.Contains("<td>#123456</td>", Get(admin, "configuration/HelpdeskLook/Default.aspx"));
                // The change is logged, with the new value in newvalue.
                Assert.Equal("#123456", Scalar("SELECT newvalue FROM tblConfigLog WHERE description LIKE '%Background color%'"));

                // %3B is ";", so the field id sent is "colorbg;DROP", which does not match a
                // field.
                Assert.Contains("Invalid field.", Get(admin, look + "&id=colorbg%3BDROP&color=1"));
                // 101 characters is one over the limit.
                Assert.Contains("Only 100 characters are allowed.", Get(admin, look + "&id=name&color=" + new string('x', 101)));
                // Neither refused request changed the color.
                Assert.Equal("#123456", Scalar("SELECT colorbg FROM htbllook"));
            }
        }

        [Fact]
        public void TheHelpdeskLogoIsUploadedUnderTheNameSentBackAndOtherKindsAreRefused()
        {
            using (var admin = site.Administrator())
            {
                const string upload = "configuration/HelpdeskLook/HelpdeskLookActions.aspx?action=hdlogo";
                // The form page is loaded so its hidden fields can be sent back with each upload.
                string form = Get(admin, upload);
                // Builds a new multipart body on every call: the hidden "__" fields, HTML-decoded,
                // plus four bytes in a "FileLogo" part under the given file name.
                Func<string, HttpResponseMessage> send = name =>
                {
                    var content = new MultipartFormDataContent();
                    foreach (Match m in Regex.Matches(form, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                        content.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
                    content.Add(new ByteArrayContent(new byte[] { 137, 80, 78, 71 }), "FileLogo", name);
                    return admin.PostAsync(site.BaseUrl + upload, content).Result;
                };

                string answer = send("logo.png").Content.ReadAsStringAsync().Result;
                // The saved file name is the first cell of the first added row.
                string saved = Regex.Match(answer, "\"AddedRows\":\\[\\[\"([^\"]+)\"").Groups[1].Value;
                // The saved name ends in "_" plus the uploaded name.
                Assert.EndsWith("_logo.png", saved);
                // The file is written under the site folder's helpdesk/logo.
                Assert.True(File.Exists(Path.Combine(site.Site, "helpdesk", "logo", saved)));

                var refused = send("logo.exe");
                // A refused extension answers with a redirect, and the decoded Location names the
                // extension in parentheses.
                Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
                Assert.Contains("(.exe)", WebUtility.UrlDecode(refused.Headers.Location.OriginalString));
                // The folder holds only the first upload, so the .exe was never written.
                Assert.Equal(new[] { saved }, Directory.GetFiles(Path.Combine(site.Site, "helpdesk", "logo")).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void AnAgentLicenceKeyIsRefusedByTheLicenceRules()
        {
            using (var admin = site.Administrator())
            {
                // The posted key is refused under the licence rules.
                string answer = Post(admin, "configuration/HelpdeskLicenses/HelpdeskLicensesActions.aspx",
                    "action", "editagentlicense", "id", "1", "licensekey", "AAAA-BBBB-CCCC-DDDD");
                Assert.Contains("\"Emsg\":\"Invalid key.\"", answer);
                // The refused key left no row.
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM htblagentlicenses"));
            }
        }

        [Fact]
        public void ALanguageIsEnabledAndMadeDefaultButTheDefaultStaysEnabled()
        {
            using (var admin = site.Administrator())
            {
                const string tr = "configuration/Translation/TranslationActions.aspx?";
                // de is not enabled yet, so it cannot become the default.
                Assert.Contains("Only an enabled language can be the default language.", Get(admin, tr + "action=updateDefaultLanguage&selectedLanguageCode=de"));
                // Both actions answer with an empty body on success.
                Assert.Equal("", Get(admin, tr + "action=enableLanguage&selectedLanguageCode=de&languageEnabled=true"));
                Assert.Equal("", Get(admin, tr + "action=updateDefaultLanguage&selectedLanguageCode=de"));
                Assert.Contains("\"Code\":\"de\"", Get(admin, tr + "action=getDefaultLanguage"));
                Assert.Equal("de", Scalar("SELECT code FROM htbllanguages WHERE isdefault = 1"));
                // Exactly one language stays marked as default.
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM htbllanguages WHERE isdefault = 1"));

                // The default language cannot be turned off.
                Assert.Contains("The default language cannot be disabled.", Get(admin, tr + "action=enableLanguage&selectedLanguageCode=de&languageEnabled=false"));
                // An unknown code is refused.
                Assert.Contains("Unknown language.", Get(admin, tr + "action=enableLanguage&selectedLanguageCode=xx&languageEnabled=true"));
                // The refused disable left de enabled.
                Assert.Equal("True", Scalar("SELECT enabled FROM htbllanguages WHERE code = 'de'"));

                // Sets en as the default again before the test ends.
                Get(admin, tr + "action=updateDefaultLanguage&selectedLanguageCode=en");
            }
        }

        [Fact]
        public void ATranslationIsSavedInTheLanguageFileAndListed()
        {
            using (var admin = site.Administrator())
            {
                const string tr = "configuration/Translation/TranslationActions.aspx";
                // The listing gives each key and its translation as a JSON object.
                Assert.Contains("{\"text\":\"days\",\"translation\":\"dagen\"}", Get(admin, tr + "?action=getTranslation&selectedLanguageCode=nl"));

                // The value holds an HTML tag to show how it is stored.
                Assert.Contains("\"Error\":false", Post(admin, tr, "action", "tblTranslations", "selectedLanguageCode", "nl", "key", "weeks", "value", "weken <b>"));
                // The language file gets the key, a tab, the HTML-encoded value and CRLF.
                Assert.Contains("weeks\tweken &lt;b&gt;\r\n", File.ReadAllText(Path.Combine(site.Site, "lang", "lang_nl.cfg")));
                Assert.Contains("{\"text\":\"weeks\",\"translation\":\"weken &lt;b&gt;\"}", Get(admin, tr + "?action=getTranslation&selectedLanguageCode=nl"));

                // A code that holds a path is refused.
                Assert.Contains("Invalid language code.", Post(admin, tr, "action", "tblTranslations", "selectedLanguageCode", "../x", "key", "a", "value", "b"));
            }
        }

        [Fact]
        public void TheCodesTextsComeInTheUsersLanguage()
        {
            // The English message is also the translation key.
            const string text = "Please enter a shorter title. (Maximum 100 characters)";
            using (var admin = site.Administrator())
                Post(admin, "configuration/Translation/TranslationActions.aspx", "action", "tblTranslations", "selectedLanguageCode", "nl",
                    "key", text, "value", "Een kortere titel graag (hoogstens 100 tekens)");
            // User 1 is switched to language 2, which holds the Dutch text saved above.
            site.Scalar("UPDATE htblusers SET language = 2 WHERE userid = 1");
            try
            {
                // A new client is opened after the update.
                using (var admin = site.Administrator())
                    Assert.Contains("\"Emsg\":\"Een kortere titel graag (hoogstens 100 tekens)\"",
                        Post(admin, "configuration/HdConfig/HdConfigActions.aspx?type=report&id=1", "lang1", new string('x', 101)));
            }
            finally
            {
                // Runs even when the assertion fails, so user 1 gets language 1 back.
                site.Scalar("UPDATE htblusers SET language = 1 WHERE userid = 1");
            }
        }

        [Fact]
        public void NewsIsAddedEditedReorderedAndDeleted()
        {
            using (var admin = site.Administrator())
            {
                const string main = "configuration/MainPage/MainPageActions.aspx";
                // The checksum is made from the description. The text holds a script tag and a b
                // tag.
                Post(admin, main, "action", "addnews", "description", "Outage", "addnewstext", "<b>down</b><script>x()</script>",
                    "type", "1", "enabled", "on", "chksm", Forms.Checksum("Outage"));
                // The second item has type 4 and no "enabled" field.
                Post(admin, main, "action", "addnews", "description", "Upgrade", "addnewstext", "soon", "type", "4", "chksm", Forms.Checksum("Upgrade"));
                // A wrong checksum gives no error but adds no rows.
                Assert.Contains("\"Error\":false,\"Emsg\":\"\",\"ErrorType\":null,\"Action\":null,\"AddedRows\":[]",
                    Post(admin, main, "action", "addnews", "description", "Forged", "addnewstext", "x", "type", "4", "chksm", "1"));
                string outage = Scalar("SELECT newsid FROM htblnews WHERE description = 'Outage'");
                string upgrade = Scalar("SELECT newsid FROM htblnews WHERE description = 'Upgrade'");
                // The script tag is removed from the stored text and the b tag kept.
                Assert.Equal("<b>down</b>", Scalar("SELECT text FROM htblnews WHERE newsid = @p0", outage));
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM htblnews WHERE description = 'Forged'"));

                // The edit form shows the stored text HTML-encoded inside the textarea.
                Assert.Contains("<textarea name=\"editnewstext\">&lt;b&gt;down&lt;/b&gt;</textarea>", Get(admin, main + "?action=editnews&id=" + outage));
                Post(admin, main, "action", "editnews", "newsid", outage, "editnewstext", "up again");
                Assert.Equal("up again", Scalar("SELECT text FROM htblnews WHERE newsid = @p0", outage));

                // Ids are given in the new order, so Upgrade, listed first, gets sort 1.
                Get(admin, main + "?action=newssort&ids=" + upgrade + "," + outage);
                Assert.Equal("1", Scalar("SELECT sort FROM htblnews WHERE newsid = @p0", upgrade));
                string page = Get(admin, "configuration/MainPage/Default.aspx");
                // The main page lists Upgrade before Outage.
                Assert.True(page.IndexOf("<td>Upgrade</td>") < page.IndexOf("<td>Outage</td>"));

                // Deleting removes the row and its entry on the main page.
                Get(admin, main + "?action=deletenews&newsid=" + outage);
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM htblnews WHERE newsid = @p0", outage));
                Assert.DoesNotContain("<td>Outage</td>", Get(admin, "configuration/MainPage/Default.aspx"));
            }
        }

        [Fact]
        public void AnItemsTextsInEachLanguageAreShownAndSaved()
        {
            using (var admin = site.Administrator())
            {
                Post(admin, "configuration/MainPage/MainPageActions.aspx", "action", "addnews", "description", "Maintenance",
                    "addnewstext", "tonight", "type", "4", "chksm", Forms.Checksum("Maintenance"));
                string id = Scalar("SELECT newsid FROM htblnews WHERE description = 'Maintenance'");
                string texts = "configuration/HdConfig/HdConfigActions.aspx?type=news&id=" + id;
                // lang1 is the title and lang1x the text for language 1.
                Assert.Contains("<textarea name=\"lang1\">Maintenance</textarea></td><td><textarea name=\"lang1x\">tonight</textarea>", Get(admin, texts));

                // Language 2's text holds a script tag, to be removed when stored.
                Assert.Contains("\"Error\":false", Post(admin, texts, "lang1", "Maintenance", "lang1x", "tonight at ten",
                    "lang2", "Onderhoud", "lang2x", "<b>vanavond</b><script>x()</script>"));
                // Language 1's text is written to htblnews itself, while other languages go to
                // htblnewsLang.
                Assert.Equal("tonight at ten", Scalar("SELECT text FROM htblnews WHERE newsid = @p0", id));
                // The script tag is removed from language 2's stored text and the b tag kept.
                Assert.Equal("<b>vanavond</b>", Scalar("SELECT text FROM htblnewsLang WHERE language = 2 AND newsid = @p0", id));
                Assert.Contains("<textarea name=\"lang2\">Onderhoud</textarea>", Get(admin, texts));

                // A 101-character title is refused and the description stays as it was.
                Assert.Contains("Please enter a shorter title. (Maximum 100 characters)", Post(admin, texts, "lang1", new string('x', 101), "lang1x", "y"));
                Assert.Equal("Maintenance", Scalar("SELECT description FROM htblnews WHERE newsid = @p0", id));
            }
        }

        [Fact]
        public void AKnowledgeBaseArticlesTextsAreSavedAndWrittenIntoItsSearchIndex()
        {
            using (var admin = site.Administrator())
            {
                // The article is inserted straight into the table, and the index is written only
                // by the post below.
                site.Scalar("INSERT INTO htblknowledgebase (name, message, altered) VALUES ('Printer jams', 'old', '2026-01-01 10:00:00')");
                string id = Scalar("SELECT MAX(kbid) FROM htblknowledgebase");
                // Texts for both languages are posted with HTML tags in the messages.
                Assert.Contains("\"Error\":false", Post(admin, "configuration/HdConfig/HdConfigActions.aspx?type=kb&id=" + id,
                    "lang1", "Printer jams", "lang1x", "<p>Open the <b>tray</b></p>", "lang2", "Printer loopt vast", "lang2x", "<p>Open de lade</p>"));
                Assert.Equal("Printer loopt vast", Scalar("SELECT name FROM htblknowledgebaseLang WHERE language = 2 AND kbid = @p0", id));

                // The index lies in the site's App_Data/kbs_index, and the reader is opened after
                // the post so it sees what was written.
                using (var directory = Lucene.Net.Store.FSDirectory.Open(Path.Combine(site.Site, "App_Data", "kbs_index")))
                using (var reader = Lucene.Net.Index.DirectoryReader.Open(directory))
                {
                    var searcher = new Lucene.Net.Search.IndexSearcher(reader);
                    // A TermQuery is not analyzed, so it matches only an indexed term equal to the
                    // id.
                    var hits = searcher.Search(new Lucene.Net.Search.TermQuery(new Lucene.Net.Index.Term("kbid", id)), 10);
                    Assert.Equal(1, hits.TotalHits);
                    // The document's name values include language 2's name.
                    Assert.Contains("Printer loopt vast", searcher.Doc(hits.ScoreDocs[0].Doc).GetValues("name"));
                    // "lade" from the Dutch message is an indexed term.
                    Assert.Equal(1, searcher.Search(new Lucene.Net.Search.TermQuery(new Lucene.Net.Index.Term("message", "lade")), 10).TotalHits);
                    // No term "p" exists, so the p tags were not indexed as words.
                    Assert.Equal(0, searcher.Search(new Lucene.Net.Search.TermQuery(new Lucene.Net.Index.Term("message", "p")), 10).TotalHits);
                }
            }
        }

        [Fact]
        public void AReportIsAddedToTheMainPageEditedAndDeleted()
        {
            using (var admin = site.Administrator())
            {
                const string main = "configuration/MainPage/MainPageActions.aspx";
                // A report with a wrong checksum is not added.
                Assert.Contains("\"AddedRows\":[]", Post(admin, main, "action", "addreport", "reporttitle", "Forged", "text", "SELECT 1", "chksm", "1"));
                Post(admin, main, "action", "addreport", "reporttitle", "Open tickets", "text", "SELECT 1", "chksm", Forms.Checksum("Open tickets"));
                string id = Scalar("SELECT reportid FROM htblreports WHERE title = 'Open tickets'");
                // One report in the table means the forged one was never stored.
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM htblreports"));

                Assert.Contains("value=\"Open tickets\"", Get(admin, main + "?action=editreport&id=" + id));
                // The edit changes both the title and the query.
                Post(admin, main, "action", "editreport", "id", id, "title", "Closed tickets", "text", "SELECT 2");
                Assert.Equal("SELECT 2", Scalar("SELECT query FROM htblreports WHERE reportid = @p0", id));
                Assert.Contains("<td>Closed tickets</td>", Get(admin, "configuration/MainPage/Default.aspx"));

                // Deleting leaves the table empty.
                Get(admin, main + "?action=deletereport&reportid=" + id);
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM htblreports"));
            }
        }

        [Fact]
        public void AWidgetIsAddedToTheDashboardListAndRemoved()
        {
            using (var admin = site.Administrator())
            {
                const string widgets = "configuration/Widgets/WidgetActions.aspx";
                // The add form lists the available icons.
                Assert.Contains("<li>widget.png</li>", Get(admin, widgets + "?action=addWidget"));
                // An empty control name is refused even with a valid checksum for the page name.
                Assert.Contains("\"AddedRows\":[]", Post(admin, widgets, "action", "addWidget", "controlname", "", "pagename", "w.aspx", "chksm", Forms.Checksum("w.aspx")));
                Assert.Contains("\"AddedRows\":[]", Post(admin, widgets, "action", "addWidget", "controlname", "Forged", "pagename", "w.aspx", "chksm", "1"));

                // The checksum is made from the control name and page name joined: "Queue" +
                // "queue.aspx".
                string added = Post(admin, widgets, "action", "addWidget", "controlname", "Queue", "pagename", "queue.aspx",
                    "icon", "widget.png", "Canedit", "on", "chksm", Forms.Checksum("Queuequeue.aspx"));
                // The new control's id, 1000, ends the added row.
                Assert.Contains("\"1000\"]", added);
                // The page name is stored with the /WidgetsCustom/ prefix.
                Assert.Equal("/WidgetsCustom/queue.aspx", Scalar("SELECT Path FROM tsysWebControls WHERE ControlID = 1000"));
                // Only Queue was stored among the three adds.
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM tsysWebControls WHERE ControlName IN ('Queue', 'Forged', '')"));
                // The dashboard list shows the widget under its id.
                Assert.Contains("data-id='1000'>Queue", Get(admin, "Default.aspx"));

                // Removing the widget deletes its row and its dashboard entry.
                Get(admin, widgets + "?action=delwidgets&rid=1000");
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM tsysWebControls WHERE ControlID = 1000"));
                Assert.DoesNotContain("data-id='1000'", Get(admin, "Default.aspx"));
            }
        }

        [Fact]
        public void ATabIsRenamedThroughEditTab()
        {
            using (var admin = site.Administrator())
            {
                Get(admin, "Default.aspx");
                // The tab is looked up through the page of the user stored as
                // "..\Unauthenticated".
                string tab = Convert.ToString(site.Scalar("SELECT TabID FROM tsysWebTabs t JOIN tsysWebUsers u ON u.PageID = t.PageID WHERE u.Username = @p0", "..\\Unauthenticated"));

                string form = Get(admin, "EditTab.aspx?tabID=" + tab);
                // The form shows the tab's current name.
                Assert.Contains("name=\"txtTabs\" id=\"txtTabs\" type=\"text\" value=\"Main page\"", form);
                // The form's event validation value is copied so the postback is accepted.
                string validation = Regex.Match(form, "name=\"__EVENTVALIDATION\" id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value;
                // The answer starts with the new name HTML-encoded, while the table stores it as
                // typed.
                Assert.StartsWith("Overview &lt;1&gt;", Post(admin, "EditTab.aspx?tabID=" + tab, "__EVENTVALIDATION", validation, "txtTabID", tab, "txtTabs", "Overview <1>"));
                Assert.Equal("Overview <1>", Scalar("SELECT TabName FROM tsysWebTabs WHERE TabID = @p0", tab));
                // The renamed tab is not marked as a global tab.
                Assert.Equal("False", Scalar("SELECT GlobalTabs FROM tsysWebTabs WHERE TabID = @p0", tab));
            }

            // A user with the tab right alone renames his own tab, and not another user's.
            site.AddAccount("LAB\\tabby", "tabby-pw");
            // The account signs in once before its role is changed, and again afterwards with a
            // new client.
            using (var first = site.NewClient())
                site.SignIn(first, "LAB", "tabby", "tabby-pw");
            site.Scalar("INSERT INTO tsysRoles (Roleid, Rolename) VALUES (77, 'Tabs')");
            // Role 77 gets only the permission named 'Tab'.
            site.Scalar("INSERT INTO tsysRolePermissions (RoleID, PermissionID) SELECT 77, PermissionID FROM tsysPermissions WHERE Name = 'Tab'");
            site.Scalar("UPDATE htblusers SET roleid = 77 WHERE username = 'tabby'");
            using (var user = site.NewClient())
            {
                site.SignIn(user, "LAB", "tabby", "tabby-pw");
                string own = Convert.ToString(site.Scalar("SELECT TabID FROM tsysWebTabs t JOIN tsysWebUsers u ON u.PageID = t.PageID WHERE u.Username = @p0", "LAB\\tabby"));
                string form = Get(user, "EditTab.aspx?tabID=" + own);
                string validation = Regex.Match(form, "name=\"__EVENTVALIDATION\" id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value;
                // The user may rename a tab on their own page.
                Assert.StartsWith("Mine", Post(user, "EditTab.aspx?tabID=" + own, "__EVENTVALIDATION", validation, "txtTabID", own, "txtTabs", "Mine"));
                Assert.Equal("Mine", Scalar("SELECT TabName FROM tsysWebTabs WHERE TabID = @p0", own));
                string other = Scalar("SELECT TabID FROM tsysWebTabs t JOIN tsysWebUsers u ON u.PageID = t.PageID WHERE u.Username = @p0", "..\\Unauthenticated");
                // Uses the validation value from the user's own tab form.
                Post(user, "EditTab.aspx?tabID=" + other, "__EVENTVALIDATION", validation, "txtTabID", other, "txtTabs", "Taken");
                // The other tab keeps the name given earlier in this test.
                Assert.Equal("Overview <1>", Scalar("SELECT TabName FROM tsysWebTabs WHERE TabID = @p0", other));
            }
        }

        [Fact]
        public void ConfigurationActionsNeedTheRightToEditTheConfiguration()
        {
            // The new account has no right to edit the configuration.
            site.AddAccount("LAB\\plain", "plain-pw");
            using (var user = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(user, "LAB", "plain", "plain-pw").StatusCode);
                var answer = user.GetAsync(site.BaseUrl + "configuration/Translation/TranslationActions.aspx?action=enableLanguage&selectedLanguageCode=fr&languageEnabled=true").Result;
                // Each action sends the user back to default.aspx instead of carrying it out.
                Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
                Assert.EndsWith("default.aspx", answer.Headers.Location.ToString());
                answer = user.GetAsync(site.BaseUrl + "configuration/HelpdeskLook/HelpdeskLookActions.aspx?action=editlook&id=font&color=Arial").Result;
                Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
            }
            // Neither refused request took effect: fr stays disabled and the font keeps "Segoe
            // UI".
            Assert.Equal("False", Scalar("SELECT enabled FROM htbllanguages WHERE code = 'fr'"));
            Assert.Equal("Segoe UI", Scalar("SELECT font FROM htbllook"));
        }
    }
}
