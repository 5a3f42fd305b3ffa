/*
 * Requests the help desk's ticket, print, client portal, cache refresh and first-run pages over
 * HTTP. The HTML they return is checked against rows written straight into the site's database.
 * Ticket creates tickets by SQL rather than through the pages. ClientUser makes a directory
 * account and signs it in. Each test therefore sets up its own state on the fixture shared by the
 * class. Some tests change site-wide settings (Firstrun, shortcuts), so their order within the
 * test matters.
 */
using System;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk's ticket pages, client portal and cache refresh through the running site.</summary>
    public class HelpdeskTicketPagesTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public HelpdeskTicketPagesTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>A client user signed in (not an agent: the site has no agent licence).</summary>
        HttpClient ClientUser(string name)
        {
            // The account is in the LAB domain. Its password is built from the name so that SignIn
            // can repeat it.
            site.AddAccount("LAB\\" + name, name + "-pw");
            var client = site.NewClient();
            // A successful sign-in answers with a redirect (302), not a page.
            Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", name, name + "-pw").StatusCode);
            return client;
        }

        int Ticket(string subject, string fromUser)
        {
            // The sender is looked up by username. The id is read back as the highest ticket id
            // with that subject, so a reused subject gives the newest ticket.
            site.Scalar("INSERT INTO htblticket (subject, fromuserid, date) SELECT @p0, userid, datetime('now') FROM htblusers WHERE username = @p1", subject, fromUser);
            return Convert.ToInt32(site.Scalar("SELECT MAX(ticketid) FROM htblticket WHERE subject = @p0", subject));
        }

        [Fact]
        public void TicketNotesShowTheNewestNotesAndPrintPreviewAllOfThem()
        {
            using (var admin = site.Administrator())
            {
                int id = Ticket("Printer jams", "Unauthenticated");
                // Both notes go to the same ticket, inserted in this order so that "second note"
                // is the newer one.
                site.Scalar("INSERT INTO htblnotes (ticketid, userid, note) VALUES (@p0, 1, 'first note'), (@p1, 1, 'second note')", id, id);

                // With notes=1 the notes page shows only the newest note, prefixed by the ticket
                // sender's name.
                string notes = admin.GetStringAsync(site.BaseUrl + "helpdesk/TicketNotes.aspx?id=" + id + "&notes=1").Result;
                Assert.Contains("#" + id + " Printer jams", notes);
                Assert.Contains("Unauthenticated: second note", notes);
                Assert.DoesNotContain("first note", notes);

                string print = admin.GetStringAsync(site.BaseUrl + "helpdesk/printpreview.aspx?id=" + id).Result;
                Assert.Contains("<p id=\"from\">Unauthenticated</p>", print);
                // The print preview lists every note, newest first, while both stay stored.
                Assert.True(print.IndexOf("second note") < print.IndexOf("first note"));
                Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblnotes WHERE ticketid = @p0", id)));
            }
        }

        [Fact]
        public void AClientSeesOnlyItsOwnTicketsAndAnUnknownTicketIsRefused()
        {
            using (var client = ClientUser("erin"))
            using (var admin = site.Administrator())
            {
                int own = Ticket("Erin mail", "erin");
                int other = Ticket("Admin laptop", "Unauthenticated");
                // A client may open a ticket it sent itself.
                Assert.Contains("Erin mail", client.GetStringAsync(site.BaseUrl + "helpdesk/TicketNotes.aspx?id=" + own).Result);

                var refused = client.GetAsync(site.BaseUrl + "helpdesk/TicketNotes.aspx?id=" + other).Result;
                // A ticket the client did not send answers with a server error (500) carrying a
                // message, not an empty page.
                Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
                Assert.Contains("Ticket #" + other + " does not exist or you have no access to it.", refused.Content.ReadAsStringAsync().Result);

                // Even the administrator gets the same error for an id that no ticket has.
                var unknown = admin.GetAsync(site.BaseUrl + "helpdesk/printpreview.aspx?id=99999").Result;
                Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
                Assert.Contains("Ticket #99999 does not exist", unknown.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void ClientPortalWaitsForTheFirstRunThenShowsTheClientUser()
        {
            using (var client = ClientUser("frank"))
            {
                // While Firstrun is set, the portal redirects to the first-run page. Setting it
                // back to 0 is needed before the portal renders, and it keeps later tests from
                // being redirected.
                site.Scalar("UPDATE tsysconfig SET Firstrun = 1");
                var firstrun = client.GetAsync(site.BaseUrl + "helpdesk/client.aspx").Result;
                Assert.Equal(HttpStatusCode.Found, firstrun.StatusCode);
                Assert.EndsWith("firstrun.aspx", firstrun.Headers.Location.ToString());

                site.Scalar("UPDATE tsysconfig SET Firstrun = 0");
                string portal = client.GetStringAsync(site.BaseUrl + "helpdesk/client.aspx").Result;
                Assert.Contains("<p id=\"user\">frank</p>", portal);
                // The portal shows the signed-in user with the role "client".
                Assert.Contains("<p id=\"agent\">client</p>", portal);
            }
            // Visiting the portal as a client must not create an agents row for that user.
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblagents a JOIN htblusers u ON u.userid = a.userid WHERE u.username = 'frank'")));
        }

        [Fact]
        public void RefreshCacheBringsANewShortcutToThePortal()
        {
            using (var admin = site.Administrator())
            {
                site.Scalar("INSERT INTO htblshortcuts (code, [key], effect) VALUES (78, 'N', 'New ticket')");
                // Shortcuts are served from a cache, so a row inserted directly stays invisible
                // until refreshcache.aspx is requested.
                Assert.DoesNotContain("N: New ticket", admin.GetStringAsync(site.BaseUrl + "helpdesk/client.aspx").Result);

                Assert.Equal(HttpStatusCode.OK, admin.GetAsync(site.BaseUrl + "helpdesk/refreshcache.aspx").Result.StatusCode);
                string portal = admin.GetStringAsync(site.BaseUrl + "helpdesk/client.aspx").Result;
                Assert.Contains("<li data-code=\"78\">N: New ticket</li>", portal);
            }
        }

        [Fact]
        public void HelpdeskFirstRunPageOpensOnTheAgentsMaster()
        {
            using (var admin = site.Administrator())
            {
                // The first-run page must render inside the agents' master page, so the whole
                // content fragment is compared.
                var page = admin.GetAsync(site.BaseUrl + "helpdesk/HdFirstRun.aspx").Result;
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Contains("<div id=\"content\"><h1 id=\"firstrun\">Help desk first run</h1></div>", page.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
