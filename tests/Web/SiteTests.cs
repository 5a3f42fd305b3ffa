/*
 * Checks sign-in, the session gate and the built-in administrator login against the running site,
 * and the first user's account state across a site restart. Each test creates its own client or
 * account through SiteFixture and checks the HTTP status and redirect target first, then the page
 * text or database rows. The two classes have separate fixtures, so FirstUserTests restarts only
 * its own site. A setting the admin test turns off is restored in a finally block, because the
 * class shares one database.
 */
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
                // An anonymous request to the site root is answered with a 302 to login.aspx.
                var first = client.GetAsync(site.BaseUrl).Result;
                Assert.Equal(HttpStatusCode.Found, first.StatusCode);
                Assert.EndsWith("login.aspx", first.Headers.Location.ToString());

                // Empty domain, user and password are refused on the login page itself, with a 200
                // and the error text rather than a redirect.
                var empty = site.SignIn(client, "", "", "");
                Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
                Assert.Contains("Unknown user name or bad password.", empty.Content.ReadAsStringAsync().Result);
                // After the refused attempt, Default.aspx still redirects, so no session was
                // started.
                Assert.Equal(HttpStatusCode.Found, client.GetAsync(site.BaseUrl + "Default.aspx").Result.StatusCode);

                var refused = site.SignIn(client, "WORKGROUP", "alice", "wrong");
                Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                Assert.Contains("Unknown user name or bad password.", refused.Content.ReadAsStringAsync().Result);

                // The domain and user name are given in different letter case from the registered
                // account, and the sign-in still succeeds. Matching is therefore case-insensitive
                // for both.
                var signedIn = site.SignIn(client, "workgroup", "ALICE", "s3cret");
                Assert.Equal(HttpStatusCode.Found, signedIn.StatusCode);
                string dashboard = client.GetStringAsync(site.BaseUrl + "Default.aspx").Result;
                Assert.Contains("Main page - Ralvorix", dashboard);
                // The main page tab must be the active one, linking to Default.aspx with a numeric
                // tabID.
                Assert.Matches("class='tab active'>\\s*<a href='Default.aspx\\?tabID=\\d+'>Main page</a>", dashboard);
            }
        }

        // The sign-in stand-in stands for the host's authentication: no page runs for a session that has not signed
        // in, on its first request or a later one, nor after a failing page.
        [Fact]
        public void ASessionThatHasNotSignedInRunsNoPage()
        {
            // Adding an IP exclusion is a write action, so it shows whether a page ran as well as
            // whether it redirected.
            const string add = "Scanning/ScanningMethods/ScanningServerActions.aspx?action=ipexcludeadd";
            using (var client = site.NewClient())
            {
                // Runs twice so that both the first request of a new session and a later one are
                // checked.
                for (int i = 0; i < 2; i++)
                {
                    // The checksum is valid, so the request would be accepted if the page ran;
                    // only the missing sign-in stops it.
                    var refused = Forms.Post(client, site.BaseUrl + add, "IPaddress", "10.9.9.9", "chksm", Forms.Checksum("10.9.9.9"));
                    Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
                    Assert.EndsWith("/login.aspx", refused.Headers.Location.ToString());
                }
                // Confirms the redirect happened before the add could write a row.
                Assert.Equal(0L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM tsysIPExclude WHERE IPaddress = @p0", "10.9.9.9")));

                // The outcome of this request is deliberately not checked. Only the Default.aspx
                // request that follows matters.
                client.GetAsync(site.BaseUrl + "Asset/Aws/SummarySections/Volumes.aspx").Wait();
                var dashboard = client.GetAsync(site.BaseUrl + "Default.aspx").Result;
                Assert.Equal(HttpStatusCode.Found, dashboard.StatusCode);
                Assert.EndsWith("/login.aspx", dashboard.Headers.Location.ToString());
            }
        }

        // The built-in admin signs in with its accounts file line, and only while tsysconfig.adminlogin allows it;
        // it cannot switch that off for itself.
        [Fact]
        public void TheBuiltInAdminSignsInWhileAdminLoginAllowsIt()
        {
            using (var admin = site.Administrator())
            {
                // The administrator client reaches the main page while adminlogin is on.
                Assert.Contains("Main page", admin.GetStringAsync(site.BaseUrl + "Default.aspx").Result);
                // Asks to switch the built-in admin login off through the web user actions. The
                // Emsg ex1 shows the request was refused.
                var off = Forms.Json(admin, site.BaseUrl + "configuration/WebUser/WebUserActions.aspx", "action", "customlogin", "adm", "0");
                Assert.Equal("ex1", (string)off["Emsg"]);
            }
            // Turns the admin login off directly in the database instead, since the page would not
            // allow it. The finally block turns it back on for the other tests.
            site.Scalar("UPDATE tsysconfig SET adminlogin = 0");
            try
            {
                using (var client = site.NewClient())
                {
                    // With adminlogin at 0, the built-in ..\Unauthenticated credentials get the
                    // ordinary refusal page.
                    var refused = site.SignIn(client, "..", "Unauthenticated", "admin-pw");
                    Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                    Assert.Contains("Unknown user name or bad password.", refused.Content.ReadAsStringAsync().Result);
                }
            }
            finally
            {
                site.Scalar("UPDATE tsysconfig SET adminlogin = 1");
            }
        }
    }

    /// <summary>The first user of an unlicensed site, and a restart keeping the data.</summary>
    public class FirstUserTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public FirstUserTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void FirstUserOfAnUnlicensedSiteIsNeitherAdministratorNorAgent()
        {
            // A new account on a site without a licence, signed in for the first time.
            site.AddAccount("WORKGROUP\\bob", "pa55");
            using (var client = site.NewClient())
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "WORKGROUP", "bob", "pa55").StatusCode);
            // The first sign-in creates a user row with a NULL roleid and no agent row, so the
            // account is neither administrator nor agent.
            Assert.Equal(DBNull.Value, site.Scalar("SELECT roleid FROM htblusers WHERE username = @p0", "bob"));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblagents")));

            // Stops and restarts the site on the same fixture so that the next sign-in reads the
            // data persisted before the restart.
            site.Stop();
            site.Start();
            using (var client = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "WORKGROUP", "bob", "pa55").StatusCode);
                Assert.Contains("Main page", client.GetStringAsync(site.BaseUrl + "Default.aspx").Result);
            }
            // Two user rows after the second sign-in shows that signing in again did not add a
            // duplicate row for the account.
            Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM htblusers")));
        }
    }
}
