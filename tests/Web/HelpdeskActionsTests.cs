using System;
using System.Net.Http;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk's ticket actions (helpdesk/HelpdeskActions.aspx) through the running site: only help desk agents act.</summary>
    public class HelpdeskActionsTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public HelpdeskActionsTests(SiteFixture site)
        {
            this.site = site;
        }

        string Act(HttpClient client, string query) =>
            client.GetStringAsync(site.BaseUrl + "helpdesk/HelpdeskActions.aspx?" + query).Result;

        [Fact]
        public void TheUnlicensedSitesAdministratorIsNoAgentAndIsRefusedTicketActions()
        {
            site.Scalar("INSERT INTO htblticket (subject, fromuserid, date) VALUES (@p0, 1, datetime('now'))", "Refused");
            string t = Convert.ToString(site.Scalar("SELECT MAX(ticketid) FROM htblticket WHERE subject = @p0", "Refused"));
            const string refused = "{\"Error\":true,\"Emsg\":\"Only help desk agents can perform ticket actions.\"";
            using (var admin = site.Administrator())
            {
                Assert.StartsWith(refused, Act(admin, "action=deletetickets&ids=" + t));
                Assert.StartsWith(refused, Act(admin, "action=subscribeself&ticks=" + t));
            }
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblticket WHERE ticketid = @p0", t)));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblticketsubscribers WHERE ticketid = @p0", t)));
        }
    }
}
