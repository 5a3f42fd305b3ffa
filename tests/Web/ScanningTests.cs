/*
 * Drives the scanning configuration pages of the running site over HTTP as an administrator, then
 * checks the database through the fixture's SQL helper to see what each page read or saved. The
 * constructor makes sure scan servers SCAN1 and SCAN2 exist. Get, Count and PostBack are shared by
 * the tests, and Exclude does the same for the exclusions page's forms. The fixture and its
 * database are shared by every test in the class, so rows one test inserts stay visible to the
 * tests that run after it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>The scanning configuration pages through the running site, as administrator.</summary>
    public class ScanningTests : IClassFixture<SiteFixture>
    {
        const string DatabaseServer = "configuration/DatabaseServer/DatabaseServer.aspx";
        /// <summary>
        /// Prefix of the server-side names of the master-page form fields; a field such as
        /// DELHISTDAYS is posted as Field + "DELHISTDAYS".
        /// </summary>
        const string Field = "ctl00$ctl00$MainContent$MainContent$";
        /// <summary>
        /// Every exclusion form posted through this URL acts on SCAN1, which is why the exclusion
        /// tests look for SCAN1 rows.
        /// </summary>
        const string Exclusions = "Scanning/ScanningMethods/Exclusions.aspx?Server=SCAN1";

        readonly SiteFixture site;
        readonly HttpClient admin;

        public ScanningTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // xUnit builds a new instance for each test, so this runs before every test; the WHERE
            // NOT EXISTS guard keeps the server rows from being duplicated.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCAN1' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCAN1')");
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCAN2' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCAN2')");
        }

        string Get(string url) => admin.GetStringAsync(site.BaseUrl + url).Result;

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        /// <summary>Posts the page's form back as a browser does: its fields as shown, with these changed.</summary>
        string PostBack(string url, Dictionary<string, string> changes)
        {
            // The form is rebuilt from the page as currently rendered, so untouched fields go back
            // with the values the server last showed.
            string page = Get(url);
            var form = new Dictionary<string, string>();
            // Only <input> tags are read, so only those fields are posted back.
            foreach (Match m in Regex.Matches(page, "<input [^>]*>"))
            {
                string name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                // Inputs without a name attribute are skipped.
                if (name == "")
                    continue;
                // A checkbox is sent, as "on", only when its tag is marked checked; an unticked
                // one is left out, as a browser would do. When several inputs share a name, the
                // last one's value is kept.
                if (m.Value.Contains("type=\"checkbox\""))
                {
                    if (m.Value.Contains("checked"))
                        form[name] = "on";
                }
                else
                    form[name] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            foreach (var change in changes)
            {
                // A null change removes the field, which is how a test unticks a checkbox.
                if (change.Value == null)
                    form.Remove(change.Key);
                else
                    form[change.Key] = change.Value;
            }
            var answer = admin.PostAsync(site.BaseUrl + url, new FormUrlEncodedContent(form)).Result;
            // Every post must answer 200 OK, including a post that the page turns down.
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void TheDatabaseServerPageListsTheServersAndSavesTheChosenServersSettings()
        {
            string page = Get(DatabaseServer + "?Server=SCAN2");
            Assert.Contains("<span id=\"scanserver\">SCAN2</span>", page);
            Assert.Contains(">SCAN1</a>", page);
            Assert.Contains(">SCAN2</a>", page);
            // The trailing space after the closing quote makes this match the exact field name and
            // not a longer name that starts with it.
            Assert.Contains("name=\"" + Field + "DELHISTDAYS\" ", page);

            // Changes DELHISTDAYS and Listenport, ticks DELHIST, unticks chkscanevfailure, and
            // sends the checksum of the server name that the page expects with the post.
            string saved = PostBack(DatabaseServer + "?Server=SCAN2", new Dictionary<string, string>
            {
                { Field + "DELHISTDAYS", "45" }, { Field + "Listenport", "9600" }, { Field + "DELHIST", "on" },
                { Field + "chkscanevfailure", null }, { "chksm", Forms.Checksum("SCAN2") }
            });
            Assert.Contains("value=\"45\"", saved);
            Assert.Equal(45, Count("SELECT DELHISTDAYS FROM tsysASServers WHERE Servername = 'SCAN2'"));
            Assert.Equal(9600, Count("SELECT Listenport FROM tsysASServers WHERE Servername = 'SCAN2'"));
            Assert.Equal(1, Count("SELECT DELHIST FROM tsysASServers WHERE Servername = 'SCAN2'"));
            // The removed chkscanevfailure checkbox must be saved as EVfailure 0.
            Assert.Equal(0, Count("SELECT EVfailure FROM tsysASServers WHERE Servername = 'SCAN2'"));
            // SCAN1 must still hold 60, showing that only the server named in the query string was
            // written.
            Assert.Equal(60, Count("SELECT DELHISTDAYS FROM tsysASServers WHERE Servername = 'SCAN1'"));
            // The doubled quotes are SQL escaping for the single quotes inside the log text.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description LIKE 'Altered ''Listen port''%'"));
        }

        [Fact]
        public void TheDatabaseServerPageSavesNothingWithABadChecksum()
        {
            PostBack(DatabaseServer + "?Server=SCAN1", new Dictionary<string, string>
            {
                { Field + "DELEVENTDAYS", "5" }, { "chksm", Forms.Checksum("SCAN1") + "1" }
            });
            Assert.Equal(60, Count("SELECT DELEVENTDAYS FROM tsysASServers WHERE Servername = 'SCAN1'"));
        }

        [Fact]
        public void TheUpdateCheckIsSavedAndLogged()
        {
            // Sets the update check through the query string alone. The description parameter,
            // URL-encoded, becomes part of the config log text checked below.
            Get("configuration/UpdateConfig/UpdateConfig.aspx?action=update&value=false&description=Check%20for%20updates");
            Assert.Equal(0, Count("SELECT UpdateCheck FROM tsysconfig"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = 'Altered ''Check for updates'' checkbox. (Your Ralvorix license)'"));
            // Turning it back on without a description must save 1 and render the checkbox ticked.
            // The same page also lists the scan servers.
            string page = Get("configuration/UpdateConfig/UpdateConfig.aspx?action=update&value=true");
            Assert.Equal(1, Count("SELECT UpdateCheck FROM tsysconfig"));
            Assert.Contains("id=\"updatecheck\" checked='checked'", page);
            Assert.Contains("<li>SCAN2</li>", page);
        }

        [Fact]
        public void TheScanningMethodsPageShowsTheServersFiltersAndPreferredDomainControllers()
        {
            site.Scalar("INSERT INTO tsysASOU (OU, Servername) VALUES ('ou=Sales,dc=corp', 'SCAN1')");
            site.Scalar("INSERT INTO tsysASSites (Servername, Sitename, NetbiosName) VALUES ('SCAN1', 'Brussels', 'CORP')");
            site.Scalar("INSERT INTO tsysDomainControllers (DomainControllerDns, DomainNetbios, ServerName) VALUES ('dc1.corp.example', 'CORP', 'SCAN1')");
            string page = Get("Scanning/ScanningMethods/ScanningMethods.aspx?Server=SCAN1");
            Assert.Contains("<ul id=\"oufilters\"><li>ou=Sales,dc=corp</li></ul>", page);
            Assert.Contains("<li>Brussels (CORP)</li>", page);
            Assert.Contains("<li>CORP: dc1.corp.example</li>", page);
            // The domain controller was stored for SCAN1 only, so SCAN2's page must not show it.
            Assert.DoesNotContain("dc1.corp.example", Get("Scanning/ScanningMethods/ScanningMethods.aspx?Server=SCAN2"));
        }

        [Fact]
        public void TheScanningTargetsPageListsEveryKindOfTargetOfTheServerFilteredAndPaged()
        {
            site.Scalar("INSERT INTO tsysIPScanRanges (Servername, Ipstart, Ipend, Description, Enabled) VALUES ('SCAN2', '10.0.0.1', '10.0.0.9', 'office', 1)");
            site.Scalar("INSERT INTO tsysASWorkgroups (Servername, Workgroup, Description, Enabled) VALUES ('SCAN2', 'WG1', 'lab', 0)");
            site.Scalar("INSERT INTO tsysAdsischedule (Servername, Scantarget, Scantype, Description, Enabled) VALUES ('SCAN2', 'ou=PCs,dc=corp', 2, 'pcs', 1)");
            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename) SELECT 99, 'Printer' WHERE NOT EXISTS (SELECT 1 FROM tsysAssetTypes WHERE AssetType = 99)");
            site.Scalar("INSERT INTO tsysAssetGroupScan (Servername, AssetType, Type, Description, Enabled) VALUES ('SCAN2', 99, 2, 'printers', 1)");
            // A workgroup on SCAN1 that must not appear in SCAN2's list.
            site.Scalar("INSERT INTO tsysASWorkgroups (Servername, Workgroup, Description, Enabled) VALUES ('SCAN1', 'OTHER', 'other server', 1)");
            const string Targets = "Scanning/ScanningMethods/ScanningTargets.aspx?Servername=SCAN2";

            string all = Get(Targets);
            // The first cell is the number the page gives each kind of target: 2 for workgroups, 3
            // for IP ranges (shown as start-end), 5 for asset types and 8 for directory targets.
            Assert.Contains("<td>2</td><td>WG1</td><td>lab</td>", all);
            Assert.Contains("<td>3</td><td>10.0.0.1-10.0.0.9</td><td>office</td>", all);
            Assert.Contains("<td>5</td><td>Printer</td><td>printers</td>", all);
            Assert.Contains("<td>8</td><td>ou=PCs,dc=corp</td><td>pcs</td>", all);
            Assert.DoesNotContain("OTHER", all);

            // enabled=0 keeps only the disabled workgroup, so the enabled IP range must be gone.
            string disabled = Get(Targets + "&enabled=0");
            Assert.Contains("WG1", disabled);
            Assert.DoesNotContain("10.0.0.1", disabled);
            string printers = Get(Targets + "&type=5&description=print");
            Assert.Contains("Printer", printers);
            // Each data row starts with "<tr><td>", so counting that string counts the listed
            // targets.
            Assert.Equal(1, Regex.Matches(printers, "<tr><td>").Count);

            // With two rows per page, page 2 holds the third and fourth targets. Rows ordered by
            // kind run 2, 3, 5, 8, so the kinds expected here are 5 and 8.
            string second = Get(Targets + "&amount=2&page=2");
            Assert.Equal(2, Regex.Matches(second, "<tr><td>").Count);
            Assert.Contains("<td>5</td>", second);
            Assert.Contains("<td>8</td>", second);
        }

        [Fact]
        public void TheExclusionsPageShowsTheServersExclusionsOfEveryKind()
        {
            site.Scalar("INSERT INTO tsysIPExclude (Servername, IPaddress, Comment) VALUES ('SCAN1', '10.0.0.5', 'printer')");
            site.Scalar("INSERT INTO TsysDonotscan (AssetName, Comment, ServerName) VALUES ('PC9', 'lab', 'SCAN1')");
            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename) SELECT 98, 'Camera' WHERE NOT EXISTS (SELECT 1 FROM tsysAssetTypes WHERE AssetType = 98)");
            site.Scalar("INSERT INTO tsysAssetTypeExclude (AssetType, ServerName, Comment) VALUES (98, 'SCAN1', 'no cameras')");
            site.Scalar("INSERT INTO tsysDomainExclude (ServerName, DomainName, Comment) VALUES ('SCAN1', 'GUEST', 'guests')");
            // A SCAN2 row that SCAN1's page should leave out.
            site.Scalar("INSERT INTO tsysIPExclude (Servername, IPaddress, Comment) VALUES ('SCAN2', '10.0.0.6', 'other server')");
            string page = Get("Scanning/ScanningMethods/Exclusions.aspx?Server=SCAN1");
            Assert.Contains("<ul id=\"ipexclude\"><li>10.0.0.5 (printer)</li></ul>", page);
            Assert.Contains("<li>PC9 (lab)</li>", page);
            Assert.Contains("<li>Camera (no cameras)</li>", page);
            Assert.Contains("<li>GUEST (guests)</li>", page);
        }

        /// <summary>Posts the exclusions page's first form holding the marker, with these changes; the handler's JSON answer.</summary>
        JObject Exclude(string marker, params string[] changes)
        {
            // Picks the form on the page that contains the marker, applies the changes, submits it
            // and parses the answer as JSON.
            var answer = JObject.Parse(Forms.Submit(admin, site.BaseUrl + Exclusions, Forms.Of(Get(Exclusions), marker, changes)));
            // A failed request fails the test and shows the handler's Emsg.
            Assert.False((bool)answer["Error"], (string)answer["Emsg"]);
            return answer;
        }

        [Fact]
        public void AnIpRangeAndAnIgnoredEventAreAddedAndDeletedThroughTheExclusionsPagesForms()
        {
            // The same edit form adds different kinds, chosen by the exclusions value: 4 stores an
            // IP range and 5 an ignored event. The checksum is taken over the target being added.
            Exclude("action=acteditexclusion", "exclusions", "4", "IPaddress", "10.7.0.1-10.7.0.9", "comment", "lab", "chksm", Forms.Checksum("10.7.0.1-10.7.0.9"));
            Exclude("action=acteditexclusion", "exclusions", "5", "Sourcename", "Disk", "EventID", "51", "comment", "noisy");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPExclude WHERE Servername = @p0 AND IPaddress = @p1 AND Comment = @p2", "SCAN1", "10.7.0.1-10.7.0.9", "lab"));
            // The IgnoreID is read back because the delete form and the option shown on the page
            // both use it.
            object ignoreId = site.Scalar("SELECT IgnoreID FROM tsyseventignore WHERE Sourcename = @p0 AND Eventcode = @p1", "Disk", 51);
            Assert.Contains("<option value=\"" + ignoreId + "\">Disk 51</option>", Get(Exclusions));

            // Delete forms are found by their hidden type input, 4 for IP ranges, with the target
            // to remove; ignored events are deleted through the eventid form.
            Exclude("name=\"type\" value=\"4\"", "target", "10.7.0.1-10.7.0.9");
            Exclude("name=\"eventid\"", "eventid", ignoreId.ToString());
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysIPExclude WHERE IPaddress = @p0", "10.7.0.1-10.7.0.9"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsyseventignore WHERE Sourcename = @p0", "Disk"));
        }

        [Fact]
        public void AnExclusionOfEachKindIsAddedThroughItsOwnFormAndDeletedThroughItsDeleteForm()
        {
            // Posted through Forms.Submit directly, so this answer is not parsed or checked as
            // JSON. The row count below is what confirms the add.
            Forms.Submit(admin, site.BaseUrl + Exclusions, Forms.Of(Get(Exclusions), "action=ipexcludeadd", "IPaddress", "10.7.1.1", "chksm", Forms.Checksum("10.7.1.1")));
            Exclude("action=frmaddexclusion", "exclude", "PC5", "comment", "lab", "chksm", Forms.Checksum("PC5"));
            // isGlobal adds the domain for every scan server, so the count below must equal the
            // number of servers.
            Exclude("action=addDomainExclusion", "domainToExclude", "LABDOM", "isGlobal", "true", "chksm", Forms.Checksum("LABDOM"));
            Exclude("action=addtypeexclusion", "excludedTypes", "66");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPExclude WHERE Servername = @p0 AND IPaddress = @p1", "SCAN1", "10.7.1.1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TsysDonotscan WHERE ServerName = @p0 AND AssetName = @p1 AND Comment = @p2", "SCAN1", "PC5", "lab"));
            Assert.Equal(Count("SELECT COUNT(*) FROM tsysASServers"), Count("SELECT COUNT(*) FROM tsysDomainExclude WHERE DomainName = @p0", "LABDOM"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAssetTypeExclude WHERE ServerName = @p0 AND AssetType = @p1", "SCAN1", 66));

            Exclude("name=\"type\" value=\"1\"", "target", "PC5");
            // excludeOption "all" removes the domain exclusion from every server it was added to.
            Exclude("name=\"type\" value=\"2\"", "target", "LABDOM", "excludeOption", "all");
            // The type-3 delete form with target "Location" must remove the asset type 66
            // exclusion added above.
            Exclude("name=\"type\" value=\"3\"", "target", "Location");
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TsysDonotscan WHERE AssetName = @p0", "PC5"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysDomainExclude WHERE DomainName = @p0", "LABDOM"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysAssetTypeExclude WHERE AssetType = @p0", 66));
            // The IP exclusion has no delete step in this test, so its row is removed directly.
            site.Scalar("DELETE FROM tsysIPExclude WHERE IPaddress = @p0", "10.7.1.1");
        }

        [Fact]
        public void AnExclusionMovesToTheServersTickedInTheChangeForm()
        {
            site.Scalar("INSERT INTO TsysDonotscan (AssetName, Comment, ServerName) VALUES (@p0, @p1, @p2)", "PC6", "lab", "SCAN1");
            // Only SCAN2 is ticked, with its own comment. The exclusion must leave SCAN1 and be
            // stored for SCAN2 with that comment.
            Exclude("action=changeExclusionServers", "type", "1", "target", "PC6", "serverSCAN2", "on", "commentSCAN2", "moved");
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TsysDonotscan WHERE AssetName = @p0 AND ServerName = @p1", "PC6", "SCAN1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM TsysDonotscan WHERE AssetName = @p0 AND ServerName = @p1 AND Comment = @p2", "PC6", "SCAN2", "moved"));
        }

        [Fact]
        public void TheFileFormReadsTheNamesOfATextFile()
        {
            // The fields of the upload form. The entry under the empty key is the form's action,
            // used below as the post address.
            var fields = Forms.Of(Get(Exclusions), "action=addscanningtext");
            var form = new MultipartFormDataContent();
            foreach (var field in fields)
                if (field.Key != "" && field.Key != "FileText")
                    form.Add(new StringContent(field.Value), field.Key);
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("PC1;PC2\nPC3\n")), "FileText", "names.txt");
            // The action is resolved against the exclusions URL, so a relative action lands on the
            // right path.
            string answer = admin.PostAsync(new Uri(new Uri(site.BaseUrl + Exclusions), fields[""]), form).Result.Content.ReadAsStringAsync().Result;
            // Lines become rows and ';' splits the names on a line. "PC1;PC2\nPC3\n" gives
            // [[PC1,PC2],[PC3]], and the trailing newline adds no empty row.
            Assert.Contains("\"AddedRows\":[[\"PC1\",\"PC2\"],[\"PC3\"]]", answer);
        }

        [Fact]
        public void AnExclusionForNoServerIsRefused()
        {
            var answer = JObject.Parse(Forms.Submit(admin, site.BaseUrl + Exclusions, Forms.Of(Get(Exclusions), "action=acteditexclusion",
                "exclusions", "1", "excludewindows", "PC4", "serverSCAN1", null, "chksm", Forms.Checksum("PC4"))));
            Assert.Equal("* No scanserver selected.", (string)answer["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TsysDonotscan WHERE AssetName = @p0", "PC4"));
        }

        [Fact]
        public void AUserWithoutTheEditConfigurationRightCannotChangeTheUpdateCheck()
        {
            object before = site.Scalar("SELECT UpdateCheck FROM tsysconfig");
            site.AddAccount("LAB\\scanreader", "reader-pw");
            using (var client = site.NewClient())
            {
                // A successful sign-in answers with a 302 redirect.
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", "scanreader", "reader-pw").StatusCode);
                // The value requested is the opposite of the stored one, so any change it made
                // would show in the final check.
                string value = Convert.ToInt32(before) == 1 ? "false" : "true";
                var refused = client.GetAsync(site.BaseUrl + "configuration/UpdateConfig/UpdateConfig.aspx?action=update&value=" + value).Result;
                // The refusal is a redirect to the default page, not an error status, and the
                // stored value must be unchanged afterwards.
                Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
                Assert.EndsWith("/default.aspx", refused.Headers.Location.ToString());
            }
            Assert.Equal(before, site.Scalar("SELECT UpdateCheck FROM tsysconfig"));
        }
    }
}
