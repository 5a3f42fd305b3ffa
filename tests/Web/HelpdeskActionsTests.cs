using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk's ticket actions (helpdesk/HelpdeskActions.aspx) through the running site.</summary>
    public class HelpdeskActionsTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public HelpdeskActionsTests(SiteFixture site)
        {
            this.site = site;
        }

        string Act(HttpClient client, string query) =>
            client.GetStringAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?" + query).Result;

        int Count(string sql) => Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM " + sql));

        int Id(string sql) => Convert.ToInt32(site.Scalar(sql));

        int User(string name)
        {
            site.Scalar("INSERT INTO htblusers (name, username, userdomain) VALUES ('" + name + "', '" + name + "', 'LAB')");
            return Id("SELECT MAX(userid) FROM htblusers WHERE username = '" + name + "'");
        }

        int Ticket(string subject, int fromUser)
        {
            site.Scalar("INSERT INTO htblticket (subject, fromuserid, date) VALUES ('" + subject + "', " + fromUser + ", datetime('now'))");
            return Id("SELECT MAX(ticketid) FROM htblticket WHERE subject = '" + subject + "'");
        }

        const string Ok = "\"Error\":false";

        [Fact]
        public void TicketsNotesAndHistoryMoveFromOneUserToAnother()
        {
            using (var admin = site.Administrator())
            {
                int from = User("gina"), to = User("hank");
                int t1 = Ticket("Gina one", from), t2 = Ticket("Gina two", from);
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (" + t1 + ", " + from + ", 'help')");

                Assert.Contains(Ok, Act(admin, "action=transferfromuser&clientid=" + from + "&id=" + to));
                Assert.Equal(2, Count("htblticket WHERE fromuserid = " + to));
                Assert.Equal(1, Count("htblnotes WHERE userid = " + to));
                Assert.Equal(0, Count("htblticket WHERE fromuserid = " + from));
                Assert.Equal(2, Count("htblhistory WHERE ticketid IN (" + t1 + ", " + t2 + ") AND userid2 = " + to + " AND userid3 = " + from));
                Assert.Equal(1, Count("tblConfigLog WHERE description = 'Copied user information from user ''gina'' to user ''hank''. (Users)'"));
            }
        }

        [Fact]
        public void AnAgentSubscribesToTicketsAndRemovesASubscription()
        {
            using (var admin = site.Administrator())
            {
                int t1 = Ticket("Sub one", 1), t2 = Ticket("Sub two", 1);
                Assert.Contains(Ok, Act(admin, "action=subscribeself&ticks=" + t1 + "|" + t2));
                Assert.Contains(Ok, Act(admin, "action=subscribeself&ticks=" + t1));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = " + t1 + " AND agentid = 1 AND type = 1"));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = " + t2));

                Assert.Contains(Ok, Act(admin, "action=removesubscriptions&ids=" + t1));
                Assert.Equal(0, Count("htblticketsubscribers WHERE ticketid = " + t1));
                Assert.Equal(1, Count("htblticketsubscribers WHERE ticketid = " + t2));
                Assert.Equal(1, Count("htblhistory WHERE ticketid = " + t1 + " AND agentid2 = 1 AND status = 1 AND typeid <> (SELECT typeid FROM htblhistory WHERE ticketid = " + t2 + ")"));
            }
        }

        [Fact]
        public void TimeWorkedIsSetOnANoteAndRemoved()
        {
            using (var admin = site.Administrator())
            {
                int t = Ticket("Worked", 1);
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (" + t + ", 1, 'fixed')");
                int note = Id("SELECT MAX(noteid) FROM htblnotes WHERE ticketid = " + t);

                string set = Act(admin, "action=settimeworked&id=" + t + "&nid=" + note + "&days=1&hours=2&minutes=5");
                Assert.Contains("1&nbsp;days&nbsp;2&nbsp;hours&nbsp;5&nbsp;minutes", set);
                Assert.Equal(24 * 60 + 125, Id("SELECT timeworked FROM htblnotes WHERE noteid = " + note));
                Assert.Equal(1, Id("SELECT timeworkeduserid FROM htblnotes WHERE noteid = " + note));

                Assert.Contains(Ok, Act(admin, "action=settimeworked&id=" + t + "&nid=" + note + "&remove=remove1"));
                Assert.Equal(1, Count("htblnotes WHERE noteid = " + note + " AND timeworked IS NULL AND timeworkeduserid IS NULL"));
                Assert.Equal(2, Count("htblhistory WHERE ticketid = " + t + " AND noteid = " + note));
            }
        }

        [Fact]
        public void TwoTicketsAreDeletedWithTheirNotes()
        {
            using (var admin = site.Administrator())
            {
                int keep = Ticket("Keep me", 1), t1 = Ticket("Delete one", 1), t2 = Ticket("Delete two", 1);
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (" + t1 + ", 1, 'a'), (" + keep + ", 1, 'b')");

                Assert.Contains(Ok, Act(admin, "action=deletetickets&ids=" + t1 + "|" + t2 + "|"));
                Assert.Equal(0, Count("htblticket WHERE ticketid IN (" + t1 + ", " + t2 + ")"));
                Assert.Equal(0, Count("htblnotes WHERE ticketid = " + t1));
                Assert.Equal(1, Count("htblnotes WHERE ticketid = " + keep));
                Assert.Equal(1, Count("tblConfigLog WHERE description = 'Deleted ticket #" + t2 + ": Delete two.'"));
            }
        }

        [Fact]
        public void ATemplateIsEditedWithAnAttachmentThenDeletedWithIt()
        {
            using (var admin = site.Administrator())
            {
                site.Scalar("INSERT INTO htbltemplates (name, text, categoryid) VALUES ('Greeting', 'Hello', 1)");
                int id = Id("SELECT MAX(templateid) FROM htbltemplates WHERE name = 'Greeting'");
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
                Assert.Equal("Hello <b>there</b>", site.Scalar("SELECT text FROM htbltemplates WHERE templateid = " + id));
                string file = Path.Combine(site.Site, "helpdesk", "templatefiles", id + "_steps.txt");
                Assert.Equal("steps", File.ReadAllText(file));

                var badName = new MultipartFormDataContent
                {
                    { new StringContent(""), "__VIEWSTATE" }, { new StringContent(id.ToString()), "id" },
                    { new StringContent("x"), "templatetext" }, { new StringContent(new string('n', 101)), "name" },
                    { new StringContent("1"), "templatecategory" }
                };
                Assert.Contains("Please enter a shorter title. (Maximum 100 characters)",
                    admin.PostAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?action=edittemplate", badName).Result.Content.ReadAsStringAsync().Result);
                Assert.Equal("Welcome", site.Scalar("SELECT name FROM htbltemplates WHERE templateid = " + id));

                Assert.Contains(Ok, Act(admin, "action=deletetemplate&tempid=" + id));
                Assert.Equal(0, Count("htbltemplates WHERE templateid = " + id));
                Assert.False(File.Exists(file));
                Assert.Equal(1, Count("tblConfigLog WHERE description = 'Deleted ticket template: ''Welcome''. (Ticket templates)'"));
            }
        }

        [Fact]
        public void ATicketsCalendarFileIsReadBack()
        {
            using (var admin = site.Administrator())
            {
                string folder = Path.Combine(site.Site, "helpdesk", "files");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "visit.ics"), "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:1@test\r\n" +
                    "DTSTART:20261215T093000\r\nDTEND:20261215T103000\r\nSUMMARY:Printer visit\r\nDESCRIPTION:Replace the drum\\,\r\n  then test\r\n" +
                    "LOCATION:Room 4\r\nPRIORITY:5\r\nATTENDEE;CN=Dave;RSVP=TRUE:mailto:dave@example.org\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
                site.Scalar("INSERT INTO htblfiles (uid) VALUES ('visit.ics')");
                int fid = Id("SELECT MAX(fileid) FROM htblfiles WHERE uid = 'visit.ics'");

                Assert.Contains("[[\"12/15/2026 09:30\",\"12/15/2026 10:30\",\"Printer visit\",\"Replace the drum, then test\",\"Room 4\",\"5\",\"VEVENT---mailto:dave@example.org---True\"]]",
                    Act(admin, "action=geticalendar&fid=" + fid));
                Assert.Contains("\"Error\":true", Act(admin, "action=geticalendar&fid=99999"));
            }
        }

        [Fact]
        public void ANewTicketIsAssignedToAnAgent()
        {
            using (var admin = site.Administrator())
                Assert.Contains("[[\"1\",\"admin\",\"admin\",\"LAB\",\"1\"]]", Act(admin, "action=assignnewticket&agentid=1"));
            Assert.Equal(1, Count("htblagents WHERE agentid = 1 AND userid = 1"));
        }

        [Fact]
        public void AClientUserAndAnUnknownTicketAreRefused()
        {
            int t = Ticket("Refused", 1);
            site.Administrator().Dispose();
            site.AddAccount("LAB\\ivan", "ivan-pw");
            using (var client = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", "ivan", "ivan-pw").StatusCode);
                Assert.Contains("Only help desk agents can perform ticket actions.", Act(client, "action=subscribeself&ticks=" + t));
                Assert.Contains("Only help desk agents can perform ticket actions.", Act(client, "action=deletetickets&ids=" + t));
            }
            Assert.Equal(1, Count("htblticket WHERE ticketid = " + t));
            Assert.Equal(0, Count("htblticketsubscribers WHERE ticketid = " + t));

            using (var admin = site.Administrator())
                Assert.Contains("You have no edit rights to ticket: #99999", Act(admin, "action=subscribeself&ticks=" + t + "|99999"));
            Assert.Equal(0, Count("htblticketsubscribers WHERE ticketid = " + t));
        }
    }
}
