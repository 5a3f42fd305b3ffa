using System;
using System.Net;
using Xunit;

namespace Tests.Web
{
    /// <summary>Sign-in and the dashboard through the running site.</summary>
    public class SiteTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public SiteTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void SignInShowsTheDashboardAndAnEmptyOrWrongSignInIsRefused()
        {
            site.AddAccount("WORKGROUP\\alice", "s3cret");
            using (var client = site.NewClient())
            {
                var first = client.GetAsync(site.BaseUrl).Result;
                Assert.Equal(HttpStatusCode.Found, first.StatusCode);
                Assert.EndsWith("login.aspx", first.Headers.Location.ToString());

                var empty = site.SignIn(client, "", "", "");
                Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
                Assert.Contains("Unknown user name or bad password.", empty.Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.Found, client.GetAsync(site.BaseUrl + "Default.aspx").Result.StatusCode);

                var refused = site.SignIn(client, "WORKGROUP", "alice", "wrong");
                Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                Assert.Contains("Unknown user name or bad password.", refused.Content.ReadAsStringAsync().Result);

                var signedIn = site.SignIn(client, "workgroup", "ALICE", "s3cret");
                Assert.Equal(HttpStatusCode.Found, signedIn.StatusCode);
                string dashboard = client.GetStringAsync(site.BaseUrl + "Default.aspx").Result;
                Assert.Contains("Main page - Ralvorix", dashboard);
                Assert.Matches("class='tab active'>\\s*<a href='Default.aspx\\?tabID=\\d+'>Main page</a>", dashboard);
            }

            // No licence key and no agent trial: the first user is not made an administrator.
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblusers WHERE username = 'alice'")));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblusers WHERE username = 'Unauthenticated'")));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblagents")));
        }

        [Fact]
        public void PagesCastTheApplicationToASPGlobalAsax()
        {
            site.AddAccount("WORKGROUP\\carol", "c4rol");
            using (var client = site.NewClient())
            {
                var unsigned = client.GetAsync(site.BaseUrl + "helpdesk/refreshcache.aspx").Result;
                Assert.Equal(HttpStatusCode.Found, unsigned.StatusCode);
                Assert.EndsWith("login.aspx", unsigned.Headers.Location.ToString());

                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "WORKGROUP", "carol", "c4rol").StatusCode);
                var page = client.GetAsync(site.BaseUrl + "helpdesk/refreshcache.aspx").Result;
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Contains("<p id=\"application\">ASP.global_asax</p>", page.Content.ReadAsStringAsync().Result);
            }
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblusers WHERE username = 'carol'")));
        }
    }

    /// <summary>The first user under the agent trial, and a restart keeping the data.</summary>
    public class FirstUserTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public FirstUserTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void FirstUserUnderTheAgentTrialBecomesAdministratorAndAgent()
        {
            site.Stop();
            site.Scalar("UPDATE tsysconfig SET AgentsTrialMode = 1");
            site.AddAccount("WORKGROUP\\bob", "pa55");
            site.Start();
            using (var client = site.NewClient())
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "WORKGROUP", "bob", "pa55").StatusCode);
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT roleid FROM htblusers WHERE username = 'bob'")));
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblagents a JOIN htblagentteam t ON t.agentid = a.agentid WHERE a.active = 1 AND t.webroleid = 2")));

            site.Stop();
            site.Start();
            using (var client = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "WORKGROUP", "bob", "pa55").StatusCode);
                Assert.Contains("Main page", client.GetStringAsync(site.BaseUrl + "Default.aspx").Result);
            }
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblusers")));
        }
    }
}
