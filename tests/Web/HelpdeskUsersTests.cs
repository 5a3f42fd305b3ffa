/*
 * Holds the HTTP form helpers shared by the web tests, plus the tests of the help desk users
 * actions page. Forms posts name/value pairs as a postback and reads back text or a JSON object.
 * It can also scrape a page's form into editable fields and resubmit it, and it computes the chksm
 * value that several actions require before they store anything. HelpdeskUsersTests uses these as
 * administrator on the site shared by the class. Clients are added with addclient and turned into
 * agents with changeuserrole, then put into teams, given roles or imported from CSV. Every step is
 * checked in the JSON answer and in the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>Posts to an actions page as its forms do (a postback: __EVENTTARGET), with the checksum the pages compute.</summary>
    static class Forms
    {
        /// <summary>
        /// Fields come as name, value, name, value; an odd count makes the last fields[i + 1] throw
        /// IndexOutOfRangeException. __EVENTTARGET is sent first and empty, as a browser's postback
        /// sends it.
        /// </summary>
        public static HttpResponseMessage Post(HttpClient client, string url, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("__EVENTTARGET", "") };
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        }

        /// <summary>
        /// Trimmed so that callers can compare short answers such as "ok" exactly.
        /// </summary>
        public static string Text(HttpClient client, string url, params string[] fields) =>
            Post(client, url, fields).Content.ReadAsStringAsync().Result.Trim();

        public static JObject Json(HttpClient client, string url, params string[] fields)
        {
            string body = Text(client, url, fields);
            // An answer that is not JSON, such as an error page, fails here with its own text as
            // the message, before JObject.Parse could throw.
            Assert.True(body.StartsWith("{"), body);
            return JObject.Parse(body);
        }

        /// <summary>
        /// The fields of the page's first form holding this text, as a browser sends it untouched (an unticked box as null),
        /// with these changes, each to a field the form has; the form's action under the key "".
        /// </summary>
        public static Dictionary<string, string> Of(string page, string marker, params string[] changes)
        {
            // The first form whose markup contains the marker wins, and First throws if none does.
            // The non-greedy match keeps each form separate as long as forms are not nested.
            string form = Regex.Matches(page, "<form .*?</form>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Value).First(f => f.Contains(marker));
            var fields = new Dictionary<string, string> { { "", WebUtility.HtmlDecode(Regex.Match(form, "action=\"([^\"]*)\"").Groups[1].Value) } };
            // Matches every named input, select or textarea. For select and textarea, group 3
            // captures the inner markup up to the matching closing tag.
            foreach (Match m in Regex.Matches(form, "<(input|select|textarea)(?=\\s)[^>]*?\\sname=\"([^\"]+)\"[^>]*>(?:(.*?)</\\1>)?", RegexOptions.Singleline))
            {
                string tag = Regex.Match(m.Value, "^<[^>]*>").Value, value;
                if (m.Groups[1].Value == "select")
                {
                    // A select sends its selected option, or else its first option. The option's
                    // value attribute is used, or else its text.
                    var option = Regex.Match(m.Groups[3].Value, "<option[^>]*selected[^>]*>([^<]*)");
                    option = option.Success ? option : Regex.Match(m.Groups[3].Value, "<option[^>]*>([^<]*)");
                    var optionValue = Regex.Match(option.Value, "value=\"([^\"]*)\"");
                    value = optionValue.Success ? optionValue.Groups[1].Value : option.Groups[1].Value;
                }
                else if (m.Groups[1].Value == "textarea")
                    value = m.Groups[3].Value;
                else if (Regex.IsMatch(tag, "type=\"(checkbox|radio)\"") && !tag.Contains("checked"))
                    value = fields.ContainsKey(m.Groups[2].Value) ? fields[m.Groups[2].Value] : null;
                else
                    value = Regex.IsMatch(tag, "type=\"(checkbox|radio)\"") && !tag.Contains("value=") ? "on" : Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value;
                // Values are HTML-decoded once, here. Null stays null so that Submit can leave the
                // field out.
                fields[m.Groups[2].Value] = value == null ? null : WebUtility.HtmlDecode(value);
            }
            for (int i = 0; i < changes.Length; i += 2)
            {
                // Changes may only replace fields the form already has, so a misspelt name fails
                // the test instead of posting an extra field.
                Assert.True(fields.ContainsKey(changes[i]), "The form has no field " + changes[i]);
                fields[changes[i]] = changes[i + 1];
            }
            return fields;
        }

        /// <summary>Posts the fields of Of to the form's action, found from the page's URL; returns the answer's text.</summary>
        public static string Submit(HttpClient client, string pageUrl, Dictionary<string, string> fields)
        {
            // The "" entry holds the action rather than a field, and null marks an unticked box,
            // which a browser does not send; both are dropped.
            var form = fields.Where(f => f.Key != "" && f.Value != null).ToList();
            // The action is resolved against the page's URL, so a relative action such as
            // "Default.aspx" posts back into the page's own folder.
            return client.PostAsync(new Uri(new Uri(pageUrl), fields[""]), new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The code's checksum, as the asset check returns it and General.ValidChecksum reads chksm: the characters'
        /// codes one after another, divided by 15 ("R"), without dots and commas, the first ten characters.</summary>
        public static string Checksum(string value)
        {
            // Worked example: "ab" gives codes 97 and 98 and the digits "9798". Then 9798 / 15 =
            // 653.2, printed as "653.2", which becomes "6532" without the dot. An empty value
            // gives no digits, fails TryParse and returns "".
            string digits = string.Concat(value.Select(c => (int)c));
            string text = double.TryParse(digits, out double number) ? (number / 15).ToString("R").Replace(".", "").Replace(",", "") : digits;
            // Only the first ten characters are kept; shorter text is returned whole.
            return text.Length > 10 ? text.Substring(0, 10) : text;
        }
    }

    /// <summary>The help desk users pages through the running site, as administrator: teams, users, CSV import, roles, directory users.</summary>
    public class HelpdeskUsersTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Path relative to SiteFixture.BaseUrl; the posted "action" field picks what the page
        /// does.
        /// </summary>
        const string Actions = "configuration/HelpdeskUsers/HelpdeskUsersActions.aspx";
        readonly SiteFixture site;
        readonly HttpClient admin;

        public HelpdeskUsersTests(SiteFixture site)
        {
            this.site = site;
            // xUnit builds a new instance for every test, so each test has its own administrator
            // client on the shared site.
            admin = site.Administrator();
        }

        JObject Act(params string[] fields) => Forms.Json(admin, site.BaseUrl + Actions, fields);

        long Count(string sql, params object[] values) => Convert.ToInt64(site.Scalar(sql, values));

        /// <summary>A client made an agent through the agent form (the code stores it inactive: the site has no agent licence).</summary>
        string Agent(string name, string teams)
        {
            // The checksum covers name and email joined with nothing between them. The new user's
            // id is the first cell of the added row. The test then requires changeuserrole to
            // answer with Emsg "False".
            string userid = (string)Act("action", "addclient", "name", name, "email", name + "@example.test", "chksm", Forms.Checksum(name + name + "@example.test"))["AddedRows"][0][0];
            Assert.Equal("False", (string)Act("action", "changeuserrole", "id", userid, "toagent", "1", "teams", teams, "leaders", "")["Emsg"]);
            return userid;
        }

        [Fact]
        public void TeamGetsAnAgentAsLeadWhoLeavesItAndOnlyThenTheTeamIsDeleted()
        {
            // typeids lists the ticket types to link. The first row of the answer holds the new
            // team id in its second cell and the linked type's name in its fourth.
            var added = Act("action", "addteam", "teamname", "Field", "color", "#00ff00", "typeids", "1", "chksm", Forms.Checksum("Field"));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            string team = (string)added["AddedRows"][0][1];
            Assert.Equal("Incident", (string)added["AddedRows"][0][3]);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM htbltickettypeteams WHERE tickettypeid = 1 AND teamid = @p0", team));
            // A wrong checksum and an empty name each leave the answer without rows, and neither
            // team is stored.
            Assert.Empty(Act("action", "addteam", "teamname", "Desk", "color", "#00ff00", "typeids", "", "chksm", "1")["AddedRows"]);
            Assert.Empty(Act("action", "addteam", "teamname", "", "color", "#00ff00", "typeids", "", "chksm", Forms.Checksum(""))["AddedRows"]);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblteams WHERE teamname IN ('Desk', '')"));

            string userid = Agent("Lena", "1");
            string agentid = Convert.ToString(site.Scalar("SELECT agentid FROM htblagents WHERE userid = @p0", userid));
            // teams lists every team the agent should be in, and leaders lists the ones it leads.
            // Here Lena keeps team 1 and leads the new team. This shows as crown.png in the
            // returned cell and as webroleid 2 in htblagentteam.
            var member = Act("action", "changeteams", "id", userid, "teams", "1," + team, "leaders", team);
            Assert.Contains("Field", (string)member["AddedRows"][0][0]);
            Assert.Contains("crown.png", (string)member["AddedRows"][0][0]);
            Assert.Equal(2L, Convert.ToInt64(site.Scalar("SELECT webroleid FROM htblagentteam WHERE agentid = @p0 AND teamid = @p1", agentid, team)));
            // Deletion is refused while the team has agents. After that, it is refused while
            // ticket types are linked. Only once both are cleared does delteam succeed, so these
            // steps must stay in this order.
            Assert.Equal("This team still has some agents.", (string)Act("action", "delteam", "teamid", team)["Emsg"]);

            // Sending only team 1 takes Lena out of the new team and ends her lead.
            Act("action", "changeteams", "id", userid, "teams", "1", "leaders", "");
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblagentteam WHERE teamid = @p0", team));
            Assert.Equal("This team still has some linked ticket types.", (string)Act("action", "delteam", "teamid", team)["Emsg"]);
            Act("action", "alterteamstypes", "id", team, "typeids", "");
            Assert.False((bool)Act("action", "delteam", "teamid", team)["Error"]);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblteams WHERE teamid = @p0", team));
        }

        [Fact]
        public void WithoutAnAgentLicenceANewAgentStaysInactiveAndIsNotActivated()
        {
            string userid = Agent("Mona", "1");
            // The site has no agent licence, so activation is refused with this message.
            Assert.Equal("You do not have enough licenses to activate another agent.", (string)Act("action", "agentactivity", "id", userid, "active", "1")["Emsg"]);
            // This counts across the whole shared table, so no test in the class may leave an
            // agent active.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblagents WHERE active = 1"));
            // The active column reads back as "False" through Convert.ToString.
            Assert.Equal("False", Convert.ToString(site.Scalar("SELECT active FROM htblagents WHERE userid = @p0", userid)));
        }

        [Fact]
        public void ClientIsAddedAndDeletedButNotOnceItHasATicket()
        {
            var added = Act("action", "addclient", "name", "Carol", "email", "carol@example.test", "company", "Acme", "chksm", Forms.Checksum("Carolcarol@example.test"));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            string userid = (string)added["AddedRows"][0][0];
            Assert.Equal("Acme", site.Scalar("SELECT company FROM htblusers WHERE name = 'Carol' AND email = 'carol@example.test' AND userid = @p0", userid));
            Assert.Contains("carol@example.test", admin.GetStringAsync(site.BaseUrl + "configuration/HelpdeskUsers/Default.aspx").Result);

            // Duplicate emails are found regardless of case.
            var twice = Act("action", "addclient", "name", "Caroline", "email", "CAROL@example.test", "chksm", Forms.Checksum("CarolineCAROL@example.test"));
            Assert.Equal("This email is already in use!", (string)twice["Emsg"]);
            // This checksum covers only the email, not name plus email, so Dave is refused and not
            // stored.
            Act("action", "addclient", "name", "Dave", "email", "dave@example.test", "chksm", Forms.Checksum("dave@example.test"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblusers WHERE name IN ('Caroline', 'Dave')"));

            // A ticket from the client blocks its deletion. delclient answers with a 500 and plain
            // text rather than JSON, so Forms.Post is used. The ticket is removed again before the
            // delete that succeeds.
            site.Scalar("INSERT INTO htblticket (fromuserid) VALUES (@p0)", userid);
            var refused = Forms.Post(admin, site.BaseUrl + Actions, "action", "delclient", "userid", userid);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Equal("This client still has some tickets.", refused.Content.ReadAsStringAsync().Result.Trim());
            site.Scalar("DELETE FROM htblticket WHERE fromuserid = @p0", userid);

            Assert.Equal(HttpStatusCode.OK, Forms.Post(admin, site.BaseUrl + Actions, "action", "delclient", "userid", userid).StatusCode);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblusers WHERE userid = @p0", userid));
        }

        JObject Import(string csv)
        {
            // The CSV goes as a file field named uploadedcsv in a multipart form, with the action
            // as an ordinary field. Forms.Post cannot send this, and the answer is parsed without
            // the starts-with check of Forms.Json.
            var form = new MultipartFormDataContent();
            form.Add(new StringContent("addcsvusers"), "action");
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "uploadedcsv", "users.csv");
            return JObject.Parse(admin.PostAsync(site.BaseUrl + Actions, form).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void CsvImportAddsItsClientsOrNoneWhenARowIsWrong()
        {
            const string header = "Name,Email,Picture,Description,Address,Telephone,Mobile,Fax,Company,Department,Info\r\n";
            // Hank's email is invalid. Row numbers count the header as row 1, so his row is 3.
            var bad = Import(header + "Gina,gina@example.test,,,,,,,Acme,IT,\r\nHank,not-an-address,,,,,,,Acme,HR,\r\n");
            Assert.True((bool)bad["error"]);
            Assert.Equal(3, (int)bad["rowerrors"][0]["rowNumber"]);
            Assert.Contains("Invalid email: 'not-an-address'.", (string)bad["rowerrors"][0]["message"]);
            // One wrong row rejects the whole file: the valid Gina is not stored either.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblusers WHERE name IN ('Gina', 'Hank')"));

            var good = Import(header + "Gina,gina@example.test,,,,,,,Acme,IT,\r\nHank,hank@example.test,,,,,,,Acme,HR,\r\n");
            Assert.False((bool)good["error"], (string)good["message"]);
            // success holds the number of clients stored, one per data row.
            Assert.Equal(2, (int)good["success"]);
            Assert.Equal("HR", site.Scalar("SELECT department FROM htblusers WHERE name = 'Hank' AND email = 'hank@example.test'"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM htblusers WHERE name = 'Gina' AND department = 'IT'"));

            // Columns are found by header name, so "Mail" in place of "Email" is refused.
            Assert.Contains("missing Email column", (string)Import("Name,Mail,Picture,Description,Address,Telephone,Mobile,Fax,Company,Department,Info\r\nIvy,ivy@example.test,,,,,,,,,\r\n")["message"]);
        }

        [Fact]
        public void UserRoleIsAddedWithItsRightsAndGivenToAUser()
        {
            // Each ticked permission_N box grants permission N; only 13 is ticked here.
            var role = Act("action", "addpermission", "name", "Reporters", "permission_13", "on", "chksm", Forms.Checksum("Reporters"));
            Assert.False((bool)role["Error"], (string)role["Emsg"]);
            string roleid = (string)role["AddedRows"][0][1];
            Assert.Equal(13L, Count("SELECT PermissionID FROM tsysRolePermissions WHERE RoleID = @p0", roleid));

            string userid = (string)Act("action", "addclient", "name", "Ivan", "email", "ivan@example.test", "chksm", Forms.Checksum("Ivanivan@example.test"))["AddedRows"][0][0];
            // SELECTtblusers answers with plain "ok" and stores the chosen role on the user.
            Assert.Equal("ok", Forms.Text(admin, site.BaseUrl + Actions, "action", "SELECTtblusers", "userid", userid, "permissionselect", roleid));
            Assert.Equal(Convert.ToInt64(roleid), Count("SELECT roleid FROM htblusers WHERE userid = @p0", userid));
            // permissionselect 0 clears the role, leaving roleid NULL, which the scalar returns as
            // DBNull.Value.
            Forms.Text(admin, site.BaseUrl + Actions, "action", "SELECTtblusers", "userid", userid, "permissionselect", "0");
            Assert.Equal(DBNull.Value, site.Scalar("SELECT roleid FROM htblusers WHERE userid = @p0", userid));
        }

        [Fact]
        public void UsersOfTheSignInDirectoryAreAddedAsHelpdeskUsers()
        {
            // Accounts in the WORKGROUP domain of the site's sign-in directory.
            site.AddAccount("WORKGROUP\\kate", "kate-pw");
            site.AddAccount("WORKGROUP\\liam", "liam-pw");
            string webUsers = site.BaseUrl + "configuration/WebUser/Default.aspx";
            // The web user page's form that contains "refreshadgroups" is posted unchanged. It
            // must succeed before addadclients can list the directory users.
            Assert.Contains("\"Error\":false", Forms.Submit(admin, webUsers, Forms.Of(admin.GetStringAsync(webUsers).Result, "refreshadgroups")));
            string listed = admin.GetStringAsync(site.BaseUrl + Actions + "?action=addadclients").Result;
            Assert.Contains("<td>kate</td>", listed);
            Assert.Contains("<td>liam</td>", listed);

            // userSelect names a user as username|||domain. Adding the same user a second time is
            // refused with an HTML list message.
            Assert.False((bool)Forms.Json(admin, site.BaseUrl + Actions + "?action=addadclients", "userSelect", "kate|||WORKGROUP")["Error"]);
            Assert.Equal("kate", site.Scalar("SELECT name FROM htblusers WHERE username = 'kate' AND userdomain = 'WORKGROUP'"));
            Assert.Equal("<ul><li>This user is already created (kate|||WORKGROUP).</li></ul>",
                (string)Forms.Json(admin, site.BaseUrl + Actions + "?action=addadclients", "userSelect", "kate|||WORKGROUP")["Emsg"]);
        }

        [Fact]
        public void CopyingFromAnAgentShowsItsRoleAndTeamsFirst()
        {
            // Both agents are in team 1; only Nora is given role 1, and that is set directly in
            // the database.
            string from = Agent("Nora", "1"), to = Agent("Otto", "1");
            site.Scalar("UPDATE htblusers SET roleid = 1 WHERE userid = @p0", from);
            string agentid = Convert.ToString(site.Scalar("SELECT agentid FROM htblagents WHERE userid = @p0", from));
            // senddata 1 asks for a preview from Nora's agent id to Otto. The test checks only the
            // two rows returned, each a pair of values, and no stored change.
            var preview = Act("action", "copyfromagent", "agentselect", agentid, "id", to, "senddata", "1");
            Assert.False((bool)preview["Error"], (string)preview["Emsg"]);
            Assert.Equal(new[] { "0", "1" }, preview["AddedRows"][0].ToObject<string[]>());
            Assert.Equal(new[] { "1", "1" }, preview["AddedRows"][1].ToObject<string[]>());
        }
    }
}
