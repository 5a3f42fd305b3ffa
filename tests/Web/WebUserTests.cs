/*
 * Exercises the site's web user and user action administration over HTTP as administrator, and
 * checks each outcome both in the responses and directly in the database. Each test posts form
 * actions through helper wrappers, then reads the affected tables with scalar queries to confirm
 * what was stored. The site fixture is shared by every test in the class, so a test that changes
 * site-wide settings restores them before it finishes.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>The web users and user actions pages through the running site, as administrator.</summary>
    public class WebUserTests : IClassFixture<SiteFixture>
    {
        const string WebUserPage = "configuration/WebUser/Default.aspx";
        const string UserpagesActions = "configuration/Userpages/UserpagesActions.aspx";
        readonly SiteFixture site;
        readonly HttpClient admin;

        public WebUserTests(SiteFixture site)
        {
            this.site = site;
            // One administrator client is created per test instance and reused for every
            // administrative post and page request.
            admin = site.Administrator();
        }

        /// <summary>
        /// The fields are passed as alternating names and values, as in "action",
        /// "clearwebsiteaccess".
        /// </summary>
        JObject WebUserAct(params string[] fields) => Forms.Json(admin, site.BaseUrl + "configuration/WebUser/WebUserActions.aspx", fields);

        /// <summary>
        /// Each account is created in the LAB domain with the password user + "-pw". A successful
        /// sign-in is expected to answer 302 Found, so a failed sign-in stops the test here.
        /// </summary>
        HttpClient SignedIn(string user, string groups)
        {
            site.AddAccount("LAB\\" + user, user + "-pw", groups);
            var client = site.NewClient();
            Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", user, user + "-pw").StatusCode);
            return client;
        }

        /// <summary>
        /// The scalar is widened to long, which is why the counts are compared with 1L and 0L.
        /// </summary>
        long Count(string sql, params object[] values) => Convert.ToInt64(site.Scalar(sql, values));

        [Fact]
        public void WebsiteAccessByGroupRefusesAnAccountOutsideItsGroups()
        {
            var set = WebUserAct("action", "changewebsiteaccess", "selectedgroups", "LAB\\Admins,LAB\\Helpdesk");
            // Two groups are sent, but only LAB\Admins is expected in AddedRows, while the stored
            // value keeps both groups.
            Assert.Equal(new[] { "LAB\\Admins" }, set["AddedRows"][0].ToObject<string[]>());
            Assert.Equal("LAB\\Admins,LAB\\Helpdesk", site.Scalar("SELECT WebsiteAccess FROM tsysconfig"));
            try
            {
                Assert.Equal(HttpStatusCode.OK, admin.GetAsync(site.BaseUrl + WebUserPage).Result.StatusCode);

                var outside = SignedIn("mallory", "LAB\\Sales").GetAsync(site.BaseUrl + WebUserPage).Result;
                // An account whose only group, LAB\Sales, is outside the list is expected to get
                // 500 with the refusal text.
                Assert.Equal(HttpStatusCode.InternalServerError, outside.StatusCode);
                Assert.Contains("You do not have access to this website.", outside.Content.ReadAsStringAsync().Result);

                var inside = SignedIn("trent", "LAB\\Helpdesk").GetAsync(site.BaseUrl + WebUserPage).Result;
                Assert.Equal(HttpStatusCode.Found, inside.StatusCode);
                // A member of LAB\Helpdesk is let through and redirected to default.aspx.
                Assert.EndsWith("default.aspx", inside.Headers.Location.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            finally
            {
                // Clearing in finally keeps the restriction from leaking into other tests on the
                // shared site, even when an assertion fails.
                WebUserAct("action", "clearwebsiteaccess");
            }
            Assert.Equal(DBNull.Value, site.Scalar("SELECT WebsiteAccess FROM tsysconfig"));
            // Once the column is NULL, an account with no groups at all is admitted again.
            Assert.Equal(HttpStatusCode.Found, SignedIn("oscar", "").GetAsync(site.BaseUrl + WebUserPage).Result.StatusCode);
        }

        [Fact]
        public void UserActionIsAddedOnceWithItsChecksumAndDeleted()
        {
            string[] action = { "action", "adduseraction", "Description", "Ping", "aAction", "cmd.exe /k ping {computer}", "Icon", "email.png",
                "Sortorder", "2", "Enabled", "on", "chksm", Forms.Checksum("Pingcmd.exe /k ping {computer}2") };
            var added = Forms.Json(admin, site.BaseUrl + UserpagesActions, action);
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // Enabled "on" is expected to be stored as 1, and the unsent Confirmation as 0.
            Assert.Equal("cmd.exe /k ping {computer}|2|1|0", site.Scalar("SELECT Action || '|' || Sortorder || '|' || Enabled || '|' || Confirmation FROM tsysuseractions WHERE Description = 'Ping'"));
            Assert.Contains("Ping", admin.GetStringAsync(site.BaseUrl + "configuration/Userpages/Default.aspx").Result);

            Assert.Equal("This Description already exists! \n Please enter a unique Description.", (string)Forms.Json(admin, site.BaseUrl + UserpagesActions, action)["Emsg"]);
            // The checksum is replaced and the description changed to Trace, so the fields no
            // longer match any checksum. The post is expected to add no row.
            action[action.Length - 1] = "1";
            action[3] = "Trace";
            Assert.Empty(Forms.Json(admin, site.BaseUrl + UserpagesActions, action)["AddedRows"]);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysuseractions"));

            var delete = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("action", "delTsysuseractions"),
                new System.Collections.Generic.KeyValuePair<string, string>("Description", "Ping") });
            Assert.Equal(HttpStatusCode.OK, admin.PostAsync(site.BaseUrl + UserpagesActions, delete).Result.StatusCode);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysuseractions"));
        }

        [Fact]
        public void ABareGroupNameBecomesTheUsersGroupOfThatNameNotALongerOne()
        {
            // Kim belongs to both LAB\SubAdmins and LAB\Admins, and both group names end in
            // "Admins".
            site.Scalar("INSERT INTO htblusers (name, username, userdomain, roleid) VALUES ('Kim', 'kim', 'LAB', 1)");
            var kim = SignedIn("kim", "LAB\\SubAdmins,LAB\\Admins");
            site.Scalar("INSERT INTO tsysWebRoles (AuthID, AuthName) VALUES (5, 'Managers')");
            var saved = Forms.Json(kim, site.BaseUrl + "configuration/WebUser/WebUserActions.aspx", "action", "tsysWebroles", "AuthID", "5", "value", "Admins");
            // The bare value "Admins" must resolve to the exact group LAB\Admins, not to
            // LAB\SubAdmins.
            Assert.Equal("LAB\\Admins", (string)saved["AddedRows"][0][0]);
            Assert.Equal("LAB\\Admins", site.Scalar("SELECT AuthMembers FROM tsysWebRoles WHERE AuthID = 5"));
        }
    }
}
