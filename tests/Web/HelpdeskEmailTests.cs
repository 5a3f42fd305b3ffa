/*
 * Exercises the help desk e-mail configuration of a running site as administrator: mailboxes,
 * templates, dispatching rules and automatic closing. Every action goes through Act, which posts
 * to one handler page and parses its JSON answer. Results are then checked against the database,
 * the files folder and the rendered Default.aspx. xUnit makes a new instance for each test, so
 * each test gets its own administrator client. The database is shared, so tests look up ids from
 * the rows they added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The help desk e-mail pages through the running site, as administrator; the mailbox against
    /// dovecot on 127.0.0.1 (IMAP 143, SMTP submission 587, the test mailbox mailtest that .ci/run makes).
    /// </summary>
    public class HelpdeskEmailTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;
        /// <summary>
        /// A fresh administrator session, opened in the constructor and used by every call in one
        /// test.
        /// </summary>
        readonly HttpClient admin;

        public HelpdeskEmailTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Posts the fields as name, value pairs with an empty __EVENTTARGET. It fails unless the
        /// body is JSON, and the message carries the redirect target and the body.
        /// </summary>
        JObject Act(params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("__EVENTTARGET", "") };
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            var answer = admin.PostAsync(site.BaseUrl + "configuration/HelpdeskEmail/HelpdeskEmailActions.aspx", new FormUrlEncodedContent(form)).Result;
            string body = answer.Content.ReadAsStringAsync().Result;
            Assert.True(body.StartsWith("{"), answer.Headers.Location + " " + body);
            return JObject.Parse(body);
        }

        /// <summary>
        /// Reads one cell from the first added row. Column 0 is the new id in the add actions.
        /// </summary>
        static string Row(JObject answer, int column) => (string)answer["AddedRows"][0][column];

        /// <summary>
        /// Converts the first column of the first row to an int, whatever the query selects.
        /// </summary>
        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        string Page() => admin.GetStringAsync(site.BaseUrl + "configuration/HelpdeskEmail/Default.aspx").Result;

        /// <summary>
        /// Fields for testing a mailbox against the local IMAP and SMTP servers. Only the password
        /// and the archive folder vary between the tests.
        /// </summary>
        string[] Test(string password, string archive) => new[] { "action", "testemailaccount", "encoded", "0", "mailserver", "127.0.0.1", "serverport", "143",
            "ssl", "0", "username", "mailtest", "password", password, "inboxfolders", "INBOX", "archivefolder", archive, "trashfolder", "Ignored",
            "SMTPserver", "127.0.0.1", "SMTPport", "587" };

        [Fact]
        public void MailboxIsAddedAndTestedAgainstTheLocalImapServer()
        {
            var added = Act("action", "addemailaccount", "displayname", "Support", "address", "support@example.test", "protocol", "1",
                "mailserver", "127.0.0.1", "serverport", "143", "ssl", "0", "authentication", "on", "username", "mailtest", "password", "mailtest-pw",
                "inboxfolders", "INBOX", "archivefolder", "Archive", "ignoredfolder", "Ignored", "protocol2", "1", "SMTPserver", "127.0.0.1",
                "SMTPport", "587", "ssl2", "0", "aliasteller", "0");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The first mailbox added is marked as the default.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailaccounts WHERE address = 'support@example.test' AND [default] = 1 AND usernameincoming = 'mailtest'"));
            // No row holds the password as sent, so it is not stored in plain text.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblemailaccounts WHERE passwordincoming = 'mailtest-pw'"));
            Assert.Contains("support@example.test", Page());

            // A good login with an existing archive folder answers "ok" in the first cell.
            Assert.Equal("ok", Row(Act(Test("mailtest-pw", "Archive")), 0));
            // An unknown archive folder is answered with the list of folders the server has, which
            // all three configured folders are part of.
            string folders = Row(Act(Test("mailtest-pw", "~bad")), 0);
            Assert.StartsWith("Archive folder '~bad' not found. Possible foldernames are: ", folders);
            Assert.Contains("INBOX", folders);
            Assert.Contains("Archive", folders);
            Assert.Contains("Ignored", folders);

            Assert.Contains("Authentication failed", Row(Act(Test("wrong", "Archive")), 0));

            // The address differs only in letter case, and it still counts as already in use.
            var again = Act("action", "addemailaccount", "displayname", "Other", "address", "SUPPORT@example.test", "protocol", "1",
                "mailserver", "127.0.0.1", "serverport", "143", "ssl", "0", "inboxfolders", "INBOX", "archivefolder", "Archive", "ignoredfolder", "Ignored",
                "protocol2", "1", "SMTPserver", "127.0.0.1", "SMTPport", "587", "ssl2", "0");
            Assert.True((bool)again["Error"]);
            Assert.Equal("The new E-mail account's E-mail address is already in use by another E-mail account.", (string)again["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailaccounts"));
        }

        [Fact]
        public void EmailTemplateIsAddedChangedAndDeleted()
        {
            var added = Act("action", "addtemplate", "name", "Welcome", "autoreplyoptions", "1", "showntypes", "1", "shownstates", "2",
                "shownpriorities", "1,2", "enabled", "on", "templatetext", "<p>Hello <img src=\"data:image/png;base64,iVBORw0KGgo=\"></p>");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int id = int.Parse(Row(added, 0));
            // After the id come the name, the reply option label, the states, the types and the
            // priorities, with the ids turned into names: autoreplyoptions 1 is "New ticket", and
            // priorities 1,2 are "Low, Medium".
            Assert.Equal(new[] { "Welcome", "New ticket", "Open", "Incident", "Low, Medium" }, added["AddedRows"][0].Skip(1).Take(5).Select(x => (string)x));
            string contentid = (string)site.Scalar("SELECT contentid FROM htblemailtemplatesattachements WHERE templateid = @p0", id);
            // The inline image is replaced by a cid: reference to the attachment's contentid.
            Assert.Equal("<p>Hello <img src=\"cid:" + contentid + "\"></p>", site.Scalar("SELECT text FROM htblemailtemplates WHERE templateid = @p0", id));
            string file = (string)site.Scalar("SELECT uid FROM htblfiles f JOIN htblemailtemplatesattachements a ON a.fileid = f.fileid WHERE a.templateid = @p0", id);
            // The file stored under its uid in helpdesk/files holds the bytes carried in the data
            // URI.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, File.ReadAllBytes(Path.Combine(site.Site, "helpdesk", "files", file)));
            // Looks only at the part after the templates table's wrapper marker, so the name is
            // found in that table.
            Assert.Contains("Welcome", Page().Split(new[] { "tbltemplates_wrapper" }, StringSplitOptions.None)[1]);
            // State 2, type 1 now has priorities 1 and 2 taken by the template, and the lookup
            // answers 3.
            Assert.Equal("3", Row(Act("action", "prioritynotused", "stateid", "2", "typeid", "1", "art", "1"), 0));
            Assert.Equal("Incident", Row(Act("action", "typesnotinstate", "stateid", "2", "art", "1"), 1));

            // The checksum is taken over the new name. No "enabled" field is sent, so the template
            // ends up disabled.
            var changed = Act("action", "changetemplatetext", "id", id.ToString(), "name", "Welcome back", "autoreplyoptions", "2", "showntypes", "1",
                "shownstates", "1,2", "shownpriorities", "3", "templatetext", "Hi", "chksm", Forms.Checksum("Welcome back"));
            // Columns: name, reply option, states, types, priorities, then two flags. The last is
            // "0" because the template is now disabled.
            Assert.Equal(new[] { "Welcome back", "New note", "Closed, Open", "Incident", "High", "0", "0" }, changed["AddedRows"][0].Select(x => (string)x));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailtemplates WHERE name = 'Welcome back' AND replytype = 2 AND text = 'Hi' AND enabled = 0"));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM htblemailtemplatesticketstates WHERE templateid = @p0", id));
            // Count converts the first column, so this reads the single stored priority value, 3.
            Assert.Equal(3, Count("SELECT priority FROM htblemailtemplatespriorities WHERE templateid = @p0", id));

            Assert.False((bool)Act("action", "deltemplate", "templateid", id.ToString(), "name", "Welcome back")["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblemailtemplates WHERE templateid = @p0", id));
            Assert.DoesNotContain("Welcome back", Page());
        }

        [Fact]
        public void ADeletedTemplatesStatesTypesAndPrioritiesDoNotPassToTheNextTemplate()
        {
            var first = Act("action", "addtemplate", "name", "First", "autoreplyoptions", "1", "showntypes", "1", "shownstates", "1,2",
                "shownpriorities", "1,2,3", "templatetext", "x");
            string id = Row(first, 0);
            Assert.False((bool)Act("action", "deltemplate", "templateid", id, "name", "First")["Error"]);

            var next = Act("action", "addtemplate", "name", "Next", "autoreplyoptions", "1", "showntypes", "1", "shownstates", "2",
                "shownpriorities", "1", "templatetext", "y");
            // The new template gets the deleted template's id, yet it has only its own one state
            // and one priority. The delete removed the old links.
            Assert.Equal(id, Row(next, 0));
            Assert.Equal(new[] { "Next", "New ticket", "Open", "Incident", "Low" }, next["AddedRows"][0].Skip(1).Take(5).Select(x => (string)x));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailtemplatesticketstates WHERE templateid = @p0", id));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailtemplatespriorities WHERE templateid = @p0", id));
        }

        [Fact]
        public void DispatchingRuleIsAddedAndDeleted()
        {
            // The checksum covers the name and the condition text together, "Escalate" + "urgent".
            var added = Act("action", "addrule", "name", "Escalate", "description", "Urgent mail", "nrofconditions", "1", "nrofactions", "1",
                "conditiontype1", "1", "conditioncondition1", "1", "conditiontext1", "urgent", "actiontype1", "3", "actionaction1", "3",
                "stopdispatching", "on", "chksm", Forms.Checksum("Escalateurgent"));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int id = int.Parse(Row(added, 0));
            // The first rule gets sort order 1 and is stored enabled. stopdispatching "on" is
            // stored as 1.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblspecialrules WHERE name = 'Escalate' AND stopdispatching = 1 AND enabled = 1 AND sortorder = 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblspecialrulesconditions WHERE ruleid = @p0 AND text = 'urgent'", id));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblspecialrulesactions WHERE ruleid = @p0 AND type = 3 AND typeid = 3", id));
            Assert.Contains("Escalate", Page().Split(new[] { "tbldispatching_wrapper" }, StringSplitOptions.None)[1]);

            Assert.False((bool)Act("action", "deleterule", "ruleid", id.ToString())["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblspecialrules WHERE ruleid = @p0", id));
        }

        [Fact]
        public void AutomaticClosingRuleIsAddedRenamedAndItsNameKeptUnique()
        {
            // Each timeN is sent as an "a" amount and a "b" unit, stored as timeN and dayN. mail1
            // "on" becomes 1, and mail2, not sent, becomes 0.
            string[] rule = { "action", "addautomaticclose", "autoclosename", "Stale", "showntypes", "1", "shownstates", "2", "time1a", "3", "time1b", "1",
                "time2a", "2", "time2b", "1", "time3a", "12", "time3b", "0", "mail1", "on", "message1", "Reminder", "message2", "Closing" };
            var added = Act(rule);
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            Assert.Equal(new[] { "Stale", "Open", "Incident" }, added["AddedRows"][0].Skip(1).Take(3).Select(x => (string)x));
            int id = int.Parse(Row(added, 0));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblautomaticclose WHERE name = 'Stale' AND time1 = 3 AND day1 = 1 AND time3 = 12 AND day3 = 0 AND mail1 = 1 AND mail2 = 0"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblautomaticclosetickettypes WHERE autocloseid = @p0 AND tickettypeid = 1", id));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblautomaticcloseticketstates WHERE autocloseid = @p0 AND ticketstateid = 2", id));

            // Adding the same fields again is refused by name, and the count stays 1.
            var twice = Act(rule);
            Assert.Equal("Automatic closing name already in use.", (string)twice["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblautomaticclose WHERE name = 'Stale'"));

            // The inline rename sends the old name as originalvalue and answers with the new name.
            Assert.Equal("Old tickets", Row(Act("action", "tblautomaticclose", "autocloseid", id.ToString(), "originalvalue", "Stale", "value", "Old tickets"), 0));
            Assert.Contains("Old tickets", Page());
        }

        [Fact]
        public void MailboxIsChangedThroughThePagesOwnForm()
        {
            string url = site.BaseUrl + "configuration/HelpdeskEmail/Default.aspx";
            // The request is built from the add form of the page as rendered, found by its action
            // value, with the listed fields filled in.
            var added = JObject.Parse(Forms.Submit(admin, url, Forms.Of(Page(), "value=\"addemailaccount\"", "displayname", "Desk", "address", "desk@example.test",
                "username", "mailtest", "password", "mailtest-pw")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            string id = Row(added, 0);
            // The stored password is read so it can be compared after an edit that sends no
            // password.
            object password = site.Scalar("SELECT passwordincoming FROM htblemailaccounts WHERE accountid = @p0", id);

            // The edit form uses its own field names (displayname2, address2, username3,
            // SMTPport2) for the same columns.
            var changed = JObject.Parse(Forms.Submit(admin, url, Forms.Of(Page(), "value=\"editemailaccount\"", "id", id, "displayname2", "Service desk",
                "address2", "service@example.test", "username3", "mailtest", "SMTPport2", "587")));
            Assert.False((bool)changed["Error"], (string)changed["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailaccounts WHERE accountid = @p0 AND displayname = 'Service desk' AND address = 'service@example.test' AND SMTPport = 587", id));
            // An edit without a password field leaves the stored password exactly as it was.
            Assert.Equal(password, site.Scalar("SELECT passwordincoming FROM htblemailaccounts WHERE accountid = @p0", id));

            Forms.Submit(admin, url, Forms.Of(Page(), "value=\"deleteemailaccount\"", "accountid", id));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblemailaccounts WHERE accountid = @p0", id));
        }

        [Fact]
        public void HandlerRefusesEmptyNamesBadChecksumsAndUsersWithoutTheRight()
        {
            // An empty name for automatic closing is refused with "Name is required." and no row
            // is written.
            var noName = Act("action", "addautomaticclose", "autoclosename", "", "showntypes", "1", "shownstates", "2", "time1a", "1", "time1b", "0",
                "time2a", "1", "time2b", "0", "time3a", "1", "time3b", "0");
            Assert.Equal("Name is required.", (string)noName["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblautomaticclose WHERE name = ''"));

            // A template with an empty name answers with no error, yet the count below shows
            // nothing was stored.
            Assert.False((bool)Act("action", "addtemplate", "name", "", "autoreplyoptions", "1", "showntypes", "1", "shownstates", "2",
                "shownpriorities", "1", "templatetext", "x")["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblemailtemplates WHERE name = ''"));

            // The checksum is taken over "x" alone and not over name plus condition text, so no
            // rule is added.
            Assert.Empty(Act("action", "addrule", "name", "Forged", "description", "", "nrofconditions", "1", "nrofactions", "0",
                "conditiontype1", "1", "conditioncondition1", "1", "conditiontext1", "x", "chksm", Forms.Checksum("x"))["AddedRows"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblspecialrules WHERE name = 'Forged'"));

            var template = Act("action", "addtemplate", "name", "Kept", "autoreplyoptions", "1", "showntypes", "1", "shownstates", "2",
                "shownpriorities", "1", "templatetext", "x");
            // The checksum matches the old name "Kept" and not the new name sent, so the change is
            // dropped and the name stays "Kept".
            Act("action", "changetemplatetext", "id", Row(template, 0), "name", "Forged", "autoreplyoptions", "1", "showntypes", "1",
                "shownstates", "2", "shownpriorities", "1", "templatetext", "y", "chksm", Forms.Checksum("Kept"));
            Assert.Equal("Kept", site.Scalar("SELECT name FROM htblemailtemplates WHERE templateid = @p0", Row(template, 0)));

            // This account has no right to edit the configuration. Both its delete post and its
            // page request are redirected, and the template stays.
            site.AddAccount("LAB\\carol", "carol-pw");
            using (var user = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(user, "LAB", "carol", "carol-pw").StatusCode);
                var refused = user.PostAsync(site.BaseUrl + "configuration/HelpdeskEmail/HelpdeskEmailActions.aspx", new FormUrlEncodedContent(new Dictionary<string, string>
                    { { "action", "deltemplate" }, { "templateid", Row(template, 0) } })).Result;
                Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
                Assert.Equal(HttpStatusCode.Found, user.GetAsync(site.BaseUrl + "configuration/HelpdeskEmail/Default.aspx").Result.StatusCode);
            }
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblemailtemplates WHERE templateid = @p0", Row(template, 0)));
        }
    }
}
