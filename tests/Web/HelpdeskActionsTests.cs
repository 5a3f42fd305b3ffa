/*
 * Calls helpdesk/HelpdeskActions.aspx on the running site, with action names in the query string,
 * and checks the tables, config log and files each action changes. User and Ticket insert rows
 * straight into the shared database and read back the newest id for that name or subject, so
 * repeated runs still get the row just made. Count puts SELECT COUNT(*) FROM before a
 * table-and-condition text. The replies are checked by substring, either for the Ok text or for
 * the rows they return.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk's ticket actions (helpdesk/HelpdeskActions.aspx) through the running site, as the built-in admin.</summary>
    public class HelpdeskActionsTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public HelpdeskActionsTests(SiteFixture site)
        {
            this.site = site;
        }

        string Act(HttpClient client, string query) =>
            client.GetStringAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?" + query).Result;

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM " + sql, values));

        int Id(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        int User(string name)
        {
            site.Scalar("INSERT INTO htblusers (name, username, userdomain) VALUES (@p0, @p0, 'LAB')", name);
            return Id("SELECT MAX(userid) FROM htblusers WHERE username = @p0", name);
        }

        int Ticket(string subject, int fromUser)
        {
            site.Scalar("INSERT INTO htblticket (subject, fromuserid, date) VALUES (@p0, @p1, datetime('now'))", subject, fromUser);
            return Id("SELECT MAX(ticketid) FROM htblticket WHERE subject = @p0", subject);
        }

        /// <summary>
        /// Matched as a substring of the reply, so it holds whatever other fields the JSON carries.
        /// </summary>
        const string Ok = "\"Error\":false";

        [Fact]
        public void TicketsNotesAndHistoryMoveFromOneUserToAnother()
        {
            using (var admin = site.Administrator())
            {
                int from = User("gina"), to = User("hank");
                int t1 = Ticket("Gina one", from), t2 = Ticket("Gina two", from);
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (@p0, @p1, 'help')", t1, from);

                // clientid is the user who gives up the tickets and notes, and id is the one who
                // receives them.
                Assert.Contains(Ok, Act(admin, "action=transferfromuser&clientid=" + from + "&id=" + to));
                Assert.Equal(2, Count("htblticket WHERE fromuserid = @p0", to));
                Assert.Equal(1, Count("htblnotes WHERE userid = @p0", to));
                Assert.Equal(0, Count("htblticket WHERE fromuserid = @p0", from));
                // One history row per moved ticket, with the receiver in userid2 and the former
                // owner in userid3: two tickets, two rows.
                Assert.Equal(2, Count("htblhistory WHERE ticketid IN (@p0, @p1) AND userid2 = @p2 AND userid3 = @p3", t1, t2, to, from));
                Assert.Equal(1, Count("tblConfigLog WHERE description = @p0", "Copied user information from user 'gina' to user 'hank'. (Users)"));
            }
        }

        [Fact]
        public void TheSignedInUserSubscribesToTicketsAndRemovesASubscription()
        {
            using (var admin = site.Administrator())
            {
                int t1 = Ticket("Sub one", 1), t2 = Ticket("Sub two", 1);
                Assert.Contains(Ok, Act(admin, "action=subscribeself&ticks=" + t1 + "|" + t2));
                // Subscribing again to the same ticket adds no second row, and the rows are of
                // type 1.
                Assert.Contains(Ok, Act(admin, "action=subscribeself&ticks=" + t1));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = @p0 AND type = 1", t1));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = @p0", t2));

                Assert.Contains(Ok, Act(admin, "action=removesubscriptions&ids=" + t1));
                Assert.Equal(0, Count("htblticketsubscribers WHERE ticketid = @p0", t1));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = @p0", t2));

                // The unknown ticket makes the whole request fail, so the known ticket in the same
                // request is not subscribed either.
                Assert.Contains("You have no edit rights to ticket: #99999", Act(admin, "action=subscribeself&ticks=" + t1 + "|99999"));
                Assert.Equal(0, Count("htblticketsubscribers WHERE ticketid = @p0", t1));
            }
        }

        [Fact]
        public void TimeWorkedIsSetOnANote()
        {
            using (var admin = site.Administrator())
            {
                int t = Ticket("Worked", 1);
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (@p0, 1, 'fixed')", t);
                int note = Id("SELECT MAX(noteid) FROM htblnotes WHERE ticketid = @p0", t);

                // 1 day, 2 hours and 5 minutes are shown with non-breaking spaces and stored as
                // minutes: 1440 + 120 + 5 = 1565, written here as 24 * 60 + 125.
                Assert.Contains("1&nbsp;days&nbsp;2&nbsp;hours&nbsp;5&nbsp;minutes", Act(admin, "action=settimeworked&id=" + t + "&nid=" + note + "&days=1&hours=2&minutes=5"));
                Assert.Equal(24 * 60 + 125, Id("SELECT timeworked FROM htblnotes WHERE noteid = @p0", note));
                Assert.Equal(1, Id("SELECT timeworkeduserid FROM htblnotes WHERE noteid = @p0", note));
            }
        }

        [Fact]
        public void TwoTicketsAreDeletedWithTheirNotesAndOneWithoutTheRightIsRefused()
        {
            int keep = Ticket("Keep me", 1), t1 = Ticket("Delete one", 1), t2 = Ticket("Delete two", 1);
            site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (@p0, 1, 'a'), (@p1, 1, 'b')", t1, keep);

            // An account without the right to delete is redirected to /default.aspx, and the
            // ticket remains.
            site.AddAccount("WORKGROUP\\alice", "alice-pw");
            using (var alice = site.NewClient())
            {
                site.SignIn(alice, "WORKGROUP", "alice", "alice-pw");
                var refused = alice.GetAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?action=deletetickets&ids=" + keep).Result;
                Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
                Assert.EndsWith("/default.aspx", refused.Headers.Location.ToString());
            }
            Assert.Equal(1, Count("htblticket WHERE ticketid = @p0", keep));

            using (var admin = site.Administrator())
                Assert.Contains(Ok, Act(admin, "action=deletetickets&ids=" + t1 + "|" + t2 + "|"));
            Assert.Equal(0, Count("htblticket WHERE ticketid IN (@p0, @p1)", t1, t2));
            Assert.Equal(0, Count("htblnotes WHERE ticketid = @p0", t1));
            Assert.Equal(1, Count("htblnotes WHERE ticketid = @p0", keep));
            Assert.Equal(1, Count("tblConfigLog WHERE description = @p0", "Deleted ticket #" + t2 + ": Delete two."));
        }

        [Fact]
        public void CustomFieldsAreSelected()
        {
            using (var admin = site.Administrator())
                Assert.Contains("[[\"3,5\"]]", Act(admin, "action=selectcustomfields&selectedcustomfields=3,5"));
        }

        [Fact]
        public void ATemplateIsEditedWithAnAttachmentThenDeletedWithIt()
        {
            using (var admin = site.Administrator())
            {
                site.Scalar("INSERT INTO htbltemplates (name, text, categoryid) VALUES ('Greeting', 'Hello', 1)");
                int id = Id("SELECT MAX(templateid) FROM htbltemplates WHERE name = 'Greeting'");
                // Builds a multipart form like the page's: the template's id, new name, text and
                // category, no files to delete, and one uploaded file in field file1.
                var form = new MultipartFormDataContent
                {
                    { new StringContent(""), "__VIEWSTATE" }, { new StringContent(id.ToString()), "id" },
                    { new StringContent("Hello <b>there</b>"), "templatetext" }, { new StringContent("Welcome"), "name" },
                    { new StringContent("1"), "templatecategory" }, { new StringContent("0"), "inlineattachmentste" },
                    { new StringContent(""), "filestodelete" },
                    { new ByteArrayContent(Encoding.UTF8.GetBytes("steps")), "file1", "steps.txt" }
                };
                string edited = admin.PostAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?action=edittemplate", form).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("[[\"Welcome\",\"1\",\"True\"]]", edited);
                Assert.Equal("Hello <b>there</b>", site.Scalar("SELECT text FROM htbltemplates WHERE templateid = @p0", id));
                // Uploaded files are stored under helpdesk/templatefiles as the template id, an
                // underscore and the file name.
                string file = Path.Combine(site.Site, "helpdesk", "templatefiles", id + "_steps.txt");
                Assert.Equal("steps", File.ReadAllText(file));

                Assert.Contains(Ok, Act(admin, "action=deletetemplate&tempid=" + id));
                Assert.Equal(0, Count("htbltemplates WHERE templateid = @p0", id));
                // Deleting the template removes its row and its file, and the log entry uses the
                // template's new name.
                Assert.False(File.Exists(file));
                Assert.Equal(1, Count("tblConfigLog WHERE description = @p0", "Deleted ticket template: 'Welcome'. (Ticket templates)"));
            }
        }

        [Fact]
        public void ATemplateIsDeletedWithItsFilesButNotThoseOfATemplateWhoseIdEndsInItsId()
        {
            using (var admin = site.Administrator())
            {
                site.Scalar("INSERT INTO htbltemplates (name, text, categoryid) VALUES ('Farewell', 'Bye', 1)");
                int id = Id("SELECT MAX(templateid) FROM htbltemplates WHERE name = 'Farewell'");
                string folder = Path.Combine(site.Site, "helpdesk", "templatefiles");
                Directory.CreateDirectory(folder);
                // Three files: the template's own, an image named with a leading underscore before
                // the id, and a file of another template whose id ends in this one's. Example: for
                // id 7 the last file is 17_notes.txt, which belongs to template 17 and must
                // survive.
                string own = Path.Combine(folder, id + "_notes.txt"), image = Path.Combine(folder, "_" + id + "_logo.png"), other = Path.Combine(folder, "1" + id + "_notes.txt");
                foreach (string file in new[] { own, image, other })
                    File.WriteAllText(file, "x");

                Assert.Contains(Ok, Act(admin, "action=deletetemplate&tempid=" + id));
                Assert.False(File.Exists(own) || File.Exists(image));
                Assert.True(File.Exists(other));
            }
        }

        [Fact]
        public void ATicketsCalendarFileIsReadBack()
        {
            using (var admin = site.Administrator())
            {
                string folder = Path.Combine(site.Site, "helpdesk", "files");
                Directory.CreateDirectory(folder);
                // Writes a calendar file in helpdesk/files whose description is folded over two
                // lines and contains an escaped comma.
                File.WriteAllText(Path.Combine(folder, "visit.ics"), "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:1@test\r\n" +
                    "DTSTART:20261215T093000\r\nDTEND:20261215T103000\r\nSUMMARY:Printer visit\r\nDESCRIPTION:Replace the drum\\,\r\n  then test\r\n" +
                    "LOCATION:Room 4\r\nPRIORITY:5\r\nATTENDEE;CN=Dave;RSVP=TRUE:mailto:dave@example.org\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
                // The file row's uid is the name of the file in helpdesk/files.
                site.Scalar("INSERT INTO htblfiles (uid) VALUES ('visit.ics')");
                int fid = Id("SELECT MAX(fileid) FROM htblfiles WHERE uid = 'visit.ics'");

                // Unfolding drops the line break and one of the two leading spaces, and the
                // escaped comma becomes a plain one, giving Replace the drum, then test. Times are
                // shown without seconds, and the attendee comes back as three parts joined by ---.
                Assert.Contains("[[\"12/15/2026 09:30\",\"12/15/2026 10:30\",\"Printer visit\",\"Replace the drum, then test\",\"Room 4\",\"5\",\"VEVENT---mailto:dave@example.org---True\"]]",
                    Act(admin, "action=geticalendar&fid=" + fid));
            }
        }

        [Fact]
        public void TheAgentsOfANewTicketAreListed()
        {
            // Two new users each get an inactive agent row.
            int una = User("una"), vic = User("vic");
            site.Scalar("INSERT INTO htblagents (userid, active) VALUES (@p0, 0), (@p1, 0)", una, vic);
            int a1 = Id("SELECT agentid FROM htblagents WHERE userid = @p0", una), a2 = Id("SELECT agentid FROM htblagents WHERE userid = @p0", vic);
            // Each agent id in the comma list comes back as agent id, name, username, domain and
            // user id, in the order it was asked for.
            using (var admin = site.Administrator())
                Assert.Contains("[[\"" + a1 + "\",\"una\",\"una\",\"LAB\",\"" + una + "\"],[\"" + a2 + "\",\"vic\",\"vic\",\"LAB\",\"" + vic + "\"]]",
                    Act(admin, "action=assignnewticket&agentid=" + a1 + "," + a2));
        }
    }
}
