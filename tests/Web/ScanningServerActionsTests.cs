/*
 * Posts the scanning server page's actions as the administrator and checks the tables they change.
 * xUnit constructs the class for each test, so the constructor opens a fresh administrator client
 * and adds the SCAN1 server only if it is missing. Post sends a form as a postback, Schedule
 * builds the target forms' day fields, and IpRange adds the range fields together with a checksum
 * over the same values. TargetForm fetches the page's own add or edit form through Forms.Of and
 * applies changes, and SubmitTarget signs it with Forms.Checksum and sends it through
 * Forms.Submit. All tests share one database, so each works on its own ranges, names or
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The scanning server's actions through Scanning/ScanningMethods/ScanningServerActions.aspx, as the
    /// administrator: targets added, scheduled, scanned now and deleted, exclusions, domain controllers,
    /// the scan queue, scan times and the active scanning settings.
    /// </summary>
    public class ScanningServerActionsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The page's path, relative to the site's BaseUrl.
        /// </summary>
        const string Page = "Scanning/ScanningMethods/ScanningServerActions.aspx";

        readonly SiteFixture site;
        /// <summary>
        /// Created in the constructor, so each test gets its own signed-in administrator client.
        /// </summary>
        readonly HttpClient admin;

        public ScanningServerActionsTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // The conditional insert keeps exactly one SCAN1 row, however many test instances run
            // this constructor.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCAN1' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCAN1')");
        }

        /// <summary>
        /// Blocks on the request and returns the body, whatever its status.
        /// </summary>
        string Get(string query) => admin.GetStringAsync(site.BaseUrl + Page + "?" + query).Result;

        /// <summary>Posts the action as the page's forms do (a postback) and returns the answer.</summary>
        string Post(string action, Dictionary<string, string> fields)
        {
            // Copies the caller's fields so their dictionary is left unchanged. The empty
            // __EVENTTARGET makes the post a postback; fields must not already contain that key,
            // because the initializer adds it with Add.
            var form = new Dictionary<string, string>(fields) { { "__EVENTTARGET", "" } };
            // The action goes in the query string, and the fields go in the URL-encoded body.
            return admin.PostAsync(site.BaseUrl + Page + "?action=" + action, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Returns the first column of the first row as an int, and is also used to read ids.
        /// </summary>
        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        /// <summary>The schedule fields of the target forms: Monday and Wednesday at 08:30, the other days unticked.</summary>
        static Dictionary<string, string> Schedule(params string[] fields)
        {
            // Monday and Wednesday are ticked and the target is enabled. The other day checkboxes
            // are simply absent.
            var form = new Dictionary<string, string> { { "chMon", "on" }, { "chWed", "on" }, { "enabledcheck", "on" } };
            foreach (var day in new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" })
                form["txt" + day] = day == "Mon" || day == "Wed" ? "8:30" : "12:00";
            // fields holds name and value pairs. A null value removes the field, which unticks a
            // box; any other value sets or overrides it. For example, ("chMon", null, "chFri",
            // "on") leaves Wednesday and Friday ticked. An odd count throws at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
            {
                if (fields[i + 1] == null)
                    form.Remove(fields[i]);
                else
                    form[fields[i]] = fields[i + 1];
            }
            return form;
        }

        static Dictionary<string, string> IpRange(string start, string end, string chksm = null)
        {
            // The checksum joins, in this order: start, end, the timeout "2", the SSH port "22",
            // the seven day times from Monday to Sunday, the empty recurrence, and the SIP port.
            // These are the values this form sends. Passing chksm replaces it, so a test can send
            // a checksum that does not match.
            return Schedule("ScanningTarget", "3", "servername", "SCAN1", "txtIpstart", start, "txtIpend", end, "txtPingTimeout", "2",
                "SSHPort", "22", "SIPPort", "5060", "description", "office", "txtRecurr", "",
                "chksm", chksm ?? Forms.Checksum(start + end + "2" + "22" + "8:30" + "12:00" + "8:30" + "12:00" + "12:00" + "12:00" + "12:00" + "" + "5060"));
        }

        [Fact]
        public void AnIpRangeIsAddedScheduledOnTwoWeekdaysScannedNowEditedAndDeleted()
        {
            var added = JObject.Parse(Post("actaddscanningtarget", IpRange("10.1.0.1", "10.1.0.50")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The ticked chMon and chWed land in Day1 and Day3. The 8:30 time is stored as a time
            // on 1900-01-01.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Servername = 'SCAN1' AND Ipstart = '10.1.0.1' AND Ipend = '10.1.0.50' AND Day1 = 1 AND Day3 = 1 AND Day2 = 0 AND Day7 = 0 AND Day1time = '1900-01-01 08:30:00.000'"));
            // Count reads the new range's id.
            int id = Count("SELECT IprangeID FROM tsysIPScanRanges WHERE Ipstart = '10.1.0.1' AND Ipend = '10.1.0.50'");

            // Scan now finds the range by its id and sets its ScanNow flag to 1.
            Get("action=scantargetnow&type=3&UniqueInfo=" + id + "&Servername=SCAN1");
            Assert.Equal(1, Count("SELECT ScanNow FROM tsysIPScanRanges WHERE IprangeID = @p0", id));

            // The edit action uses other field names than the add form (Ipstart, PingTimeout,
            // Enabled) and finds the range by "start-end" in UniqueInfo. The null values untick
            // Monday and Wednesday, and Friday is ticked instead.
            var edited = JObject.Parse(Post("actEditScanTarget", Schedule("ScanningTarget", "3", "servername", "SCAN1", "UniqueInfo", "10.1.0.1-10.1.0.50",
                "Ipstart", "10.1.0.1", "Ipend", "10.1.0.60", "PingTimeout", "3", "SSHport", "22", "SIPport", "5060", "Description", "office",
                "Enabled", "on", "chMon", null, "chWed", null, "chFri", "on", "txtRecurr", "")));
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            // Friday lands in Day5, and Monday and Wednesday are cleared.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE IprangeID = @p0 AND Ipend = '10.1.0.60' AND PingTimeout = 3 AND Day1 = 0 AND Day3 = 0 AND Day5 = 1", id));

            // Deletion names the range by its edited end, .60, because the range no longer ends at
            // .50.
            Get("action=actDelScanTarget&TargetName=IP%20Range&UniqueInfo=10.1.0.1-10.1.0.60&servername=SCAN1");
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE IprangeID = @p0", id));
        }

        [Fact]
        public void AnIpRangeTwiceOrWithABadChecksumIsRefused()
        {
            Assert.False((bool)JObject.Parse(Post("actaddscanningtarget", IpRange("10.2.0.1", "10.2.0.9")))["Error"]);
            // The same start and end a second time are refused.
            var twice = JObject.Parse(Post("actaddscanningtarget", IpRange("10.2.0.1", "10.2.0.9")));
            Assert.True((bool)twice["Error"]);
            Assert.StartsWith("This IP range already exists!", (string)twice["Emsg"]);

            // The checksum here covers only the description, so it does not match the sent fields
            // and the range is not stored.
            Post("actaddscanningtarget", IpRange("10.3.0.1", "10.3.0.9", Forms.Checksum("office")));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = '10.3.0.1'"));
            // The first range is still stored exactly once after the refused duplicate.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = '10.2.0.1'"));
        }

        [Fact]
        public void AnIpRangeIsEditedThroughItsEditFormFilledWithItsValues()
        {
            Assert.False((bool)JObject.Parse(Post("actaddscanningtarget", IpRange("10.4.0.1", "10.4.0.20")))["Error"]);
            // A GET on the edit action returns the form filled with the range's stored values.
            string url = site.BaseUrl + Page + "?action=actEditScanTarget&type=3&UniqueInfo=10.4.0.1-10.4.0.20&Servername=SCAN1";
            var form = Forms.Of(admin.GetStringAsync(url).Result, "action=actEditScanTarget", "Ipend", "10.4.0.30", "PingTimeout", "3");
            // The form arrives filled from the database: start, description, the ticked Enabled
            // box and Monday's 8:30.
            Assert.Equal(new[] { "10.4.0.1", "office", "on", "8:30" }, new[] { form["Ipstart"], form["Description"], form["Enabled"], form["txtMon"] });

            // The filled form goes back to the same URL, changed only in end and timeout.
            var edited = JObject.Parse(Forms.Submit(admin, url, form));
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            // The fields the test left alone, including Monday and Wednesday, keep their stored
            // values.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = '10.4.0.1' AND Ipend = '10.4.0.30' AND PingTimeout = 3 AND Description = 'office' AND Enabled = 1 AND Day1 = 1 AND Day3 = 1 AND Day2 = 0"));
        }

        /// <summary>The page's add or edit form of that kind, asked with GET, with these changes; its URL under "url".</summary>
        Dictionary<string, string> TargetForm(string query, params string[] changes)
        {
            // The server name is appended, so every form is asked for on SCAN1.
            string url = site.BaseUrl + Page + "?" + query + "&Servername=SCAN1";
            var form = Forms.Of(admin.GetStringAsync(url).Result, "ScanningTarget", changes);
            // The URL travels in the form under "url", which SubmitTarget removes before posting.
            form["url"] = url;
            return form;
        }

        /// <summary>Posts a TargetForm with the checksum the page's script computes of these fields; returns the answer.</summary>
        JObject SubmitTarget(Dictionary<string, string> form, params string[] signed)
        {
            string url = form["url"];
            // Removed first, so that "url" is neither signed nor sent as a field.
            form.Remove("url");
            // Joins the values of the named fields in the order given, which must be the order the
            // page's script uses, and stores their checksum as chksm.
            form["chksm"] = Forms.Checksum(string.Concat(Array.ConvertAll(signed, n => form[n])));
            var answer = JObject.Parse(Forms.Submit(admin, url, form));
            // Each SubmitTarget call therefore also asserts that the page reported no error.
            Assert.False((bool)answer["Error"], (string)answer["Emsg"]);
            return answer;
        }

        [Fact]
        public void AWorkgroupAndADomainAreAddedAndEditedThroughTheirForms()
        {
            // Workgroups are added with nothing signed.
            SubmitTarget(TargetForm("action=actaddscanningtarget&type=2", "WorkgroupTxt", "FORMGROUP", "description", "lab"));
            // Removing Enabled unticks the box, which is why the row is stored with Enabled = 0.
            var workgroup = TargetForm("action=actEditScanTarget&type=2&UniqueInfo=FORMGROUP", "Description", "lab2", "Enabled", null);
            Assert.Equal("FORMGROUP", workgroup["workgroup"]);
            // The edit form holds the workgroup's name in "workgroup", and changing it renames the
            // stored row.
            workgroup["workgroup"] = "FORMGROUP2";
            SubmitTarget(workgroup);
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysASWorkgroups WHERE Servername = 'SCAN1' AND Workgroup = @p0 AND Description = @p1 AND Enabled = 0", "FORMGROUP2", "lab2")));

            // A domain's add form signs its DNS name and NetBIOS name.
            SubmitTarget(TargetForm("action=actaddscanningtarget&type=1", "DomDNS", "form.example.org", "DomNetbios", "FORMDOM", "ous", "ou=pcs", "sites", "Main"), "DomDNS", "DomNetbios");
            // A domain is identified by its DNS name and NetBIOS name joined with "|||", escaped
            // for the URL.
            var domain = TargetForm("action=actEditScanTarget&type=1&UniqueInfo=" + Uri.EscapeDataString("form.example.org|||FORMDOM"), "Description", "hq");
            // The edit form completes the OU with the domain's components, so "ou=pcs" comes back
            // as "ou=pcs,dc=form,dc=example,dc=org". It also shows the domain as "dns(NETBIOS)".
            Assert.Equal(new[] { "FORMDOM", "form.example.org(FORMDOM)", "ou=pcs,dc=form,dc=example,dc=org", "Main" },
                new[] { domain["Netbiosdomain"], domain["UniqueInformation"], domain["ous"], domain["sites"] });
            // On the edit form the NetBIOS field is named Netbiosdomain, not DomNetbios.
            SubmitTarget(domain, "DomDNS", "Netbiosdomain");
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysASDomains WHERE Servername = 'SCAN1' AND Domainname = @p0 AND Netbiosname = @p1 AND Description = @p2", "form.example.org", "FORMDOM", "hq")));
            // Saving the domain also stored its site and OU under SCAN1.
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysASSites WHERE Servername = 'SCAN1' AND Sitename = @p0 AND NetbiosName = @p1", "Main", "FORMDOM")));
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysASOU WHERE Servername = 'SCAN1' AND OU = @p0", "ou=pcs,dc=form,dc=example,dc=org")));
        }

        [Fact]
        public void ADomainsEditKeepsTheOusOfOtherDomainsAndABadChecksumKeepsTheDomain()
        {
            site.Scalar("INSERT INTO tsysASDomains (Servername, Domainname, Netbiosname) VALUES ('SCAN1', 'corp.example.com', 'CORP')");
            // Three OUs: one under corp.example.com, one under corp.example.org, and one under the
            // child domain eu.corp.example.com.
            site.Scalar("INSERT INTO tsysASOU (OU, Servername) VALUES ('ou=main,dc=corp,dc=example,dc=com', 'SCAN1'), " +
                "('ou=other,dc=corp,dc=example,dc=org', 'SCAN1'), ('ou=child,dc=eu,dc=corp,dc=example,dc=com', 'SCAN1')");
            string query = "action=actEditScanTarget&type=1&UniqueInfo=" + Uri.EscapeDataString("corp.example.com|||CORP");
            var domain = TargetForm(query, "Description", "main");
            // The edit form lists only the OU directly under this domain, not those under the .org
            // name or the child domain.
            Assert.Equal("ou=main,dc=corp,dc=example,dc=com", domain["ous"]);
            SubmitTarget(domain, "DomDNS", "Netbiosdomain");
            // Saving the edit leaves all three OUs in place, including the two that the form did
            // not show.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM tsysASOU WHERE Servername = 'SCAN1' AND OU IN ('ou=main,dc=corp,dc=example,dc=com', " +
                "'ou=other,dc=corp,dc=example,dc=org', 'ou=child,dc=eu,dc=corp,dc=example,dc=com')"));

            // Signing only the description gives a checksum that does not match the fields the
            // page checks. The answer still carries no error, yet the description stays "main".
            SubmitTarget(TargetForm(query, "Description", "forged"), "Description");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysASDomains WHERE Servername = 'SCAN1' AND Domainname = 'corp.example.com' AND Description = 'main'"));
        }

        [Fact]
        public void ComputerUserAndEventlogTargetsAreAddedAndEditedThroughTheirForms()
        {
            // The seven day time fields, which the non-log kinds sign after the target and domain.
            var days = new[] { "txtMon", "txtTue", "txtWed", "txtThu", "txtFri", "txtSat", "txtSun" };
            // Each kind gives its type number, its table, and the form field holding its target.
            // "Target" kinds take a computer name and "Adsi" kinds take an OU path.
            foreach (var kind in new[] { new[] { "7", "tsysAdsischedule", "Target" }, new[] { "8", "tsysAdsischedule", "Adsi" }, new[] { "9", "tsysUserSchedule", "Adsi" },
                new[] { "10", "tsysLogSchedule", "Target" }, new[] { "11", "tsysLogSchedule", "Adsi" } })
            {
                string target = kind[2] == "Target" ? "PC" + kind[0] : "OU=K" + kind[0] + ",DC=corp,DC=example", table = kind[1];
                var signed = new List<string> { kind[2], "DomNetbios" };
                // Log schedules sign the recurrence instead of the seven day times.
                signed.AddRange(table == "tsysLogSchedule" ? new[] { "txtRecurr" } : days);
                // Every kind is added with Monday ticked and a recurrence of 30 minutes.
                SubmitTarget(TargetForm("action=actaddscanningtarget&type=" + kind[0], kind[2], target, "DomNetbios", "CORP", "description", "k" + kind[0],
                    "chMon", "on", "txtRecurr", "30", "minhourip", "Minutes"), signed.ToArray());
                // The description is unique to this kind, so it finds the new schedule's id.
                string id = Convert.ToString(site.Scalar("SELECT ScheduleID FROM " + table + " WHERE Description = @p0", "k" + kind[0]));

                // Edit forms find a schedule by its ScheduleID.
                var edit = TargetForm("action=actEditScanTarget&type=" + kind[0] + "&UniqueInfo=" + id, "Description", "edited" + kind[0]);
                Assert.Equal(new[] { target, "CORP" }, new[] { edit[kind[2]], edit["Netbiosdomain"] });
                // The edit form names the NetBIOS field Netbiosdomain, so the second signed name
                // changes.
                signed[1] = "Netbiosdomain";
                SubmitTarget(edit, signed.ToArray());
                // Log schedules store the 30-minute recurrence as EveryXvalue 30 with EveryX 'M',
                // and the others store Monday as Day1 = 1.
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM " + table + " WHERE ScheduleID = @p0 AND Scantarget = @p1 AND Netbiosdomain = 'CORP' AND Description = @p2 AND Enabled = 1"
                    + (table == "tsysLogSchedule" ? " AND EveryXvalue = 30 AND EveryX = 'M'" : " AND Day1 = 1"), id, target, "edited" + kind[0])));
            }
        }

        [Fact]
        public void AnIpRangesAndAnAssetTypesOptionsStayAsStoredThroughTheirEditForms()
        {
            // Ticking chNoSSH and chPing stores NoSSH = 1 and DontPing = 1. The thirteen signed
            // names follow the order used by IpRange's checksum.
            SubmitTarget(TargetForm("action=actaddscanningtarget&type=3", "txtIpstart", "10.6.0.1", "txtIpend", "10.6.0.9", "chNoSSH", "on", "chPing", "on"),
                "txtIpstart", "txtIpend", "txtPingTimeout", "SSHPort", "txtMon", "txtTue", "txtWed", "txtThu", "txtFri", "txtSat", "txtSun", "txtRecurr", "SIPPort");
            // The edit changes only the description, to show that the options survive being loaded
            // into and resubmitted from the edit form.
            SubmitTarget(TargetForm("action=actEditScanTarget&type=3&UniqueInfo=10.6.0.1-10.6.0.9", "Description", "options"));
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = @p0 AND Description = @p1 AND NoSSH = 1 AND DontPing = 1 AND IPIgnoreWindows = 0", "10.6.0.1", "options")));

            // Uses the highest asset type present, whichever test added it.
            string type = Convert.ToString(site.Scalar("SELECT MAX(AssetType) FROM tsysAssetTypes"));
            SubmitTarget(TargetForm("action=actaddscanningtarget&type=5", "assetType", type, "DNSCheck", "on", "description", "types"));
            string id = Convert.ToString(site.Scalar("SELECT AssetGroupScanID FROM tsysAssetGroupScan WHERE Servername = 'SCAN1' AND AssetType = @p0", type));
            var edit = TargetForm("action=actEditScanTarget&type=5&UniqueInfo=" + id, "Description", "types2");
            // The stored DNS option comes back on the edit form as the ticked chDNSg box.
            Assert.Equal(new[] { type, "on" }, new[] { edit["assetType"], edit["chDNSg"] });
            SubmitTarget(edit);
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysAssetGroupScan WHERE AssetGroupScanID = @p0 AND AssetType = @p1 AND DNS = 1 AND Description = @p2", id, type, "types2")));
        }

        [Fact]
        public void AnIpRangeSavedAtAOneDigitHourOpensOnItsEditFormAndSchedule()
        {
            Assert.False((bool)JObject.Parse(Post("actaddscanningtarget", IpRange("10.5.0.1", "10.5.0.9")))["Error"]);
            int id = Count("SELECT IprangeID FROM tsysIPScanRanges WHERE Ipstart = '10.5.0.1'");
            var edit = admin.GetAsync(site.BaseUrl + Page + "?action=actEditScanTarget&type=3&UniqueInfo=10.5.0.1-10.5.0.9&servername=SCAN1").Result;
            Assert.Equal(HttpStatusCode.OK, edit.StatusCode);
            // The hour may be shown with or without a leading zero, so the pattern accepts both
            // 8:30:00 and 08:30:00.
            Assert.Matches("<th>Day1time</th><td>[^<]*1900 0?8:30:00", edit.Content.ReadAsStringAsync().Result);
            // The schedule page finds the range by its IprangeID.
            var schedule = admin.GetAsync(site.BaseUrl + "Scanning/ScanningMethods/ShowSchedule.aspx?type=IPrange&IprangeID=" + id).Result;
            Assert.Equal(HttpStatusCode.OK, schedule.StatusCode);
            Assert.Matches("<th>Day3time</th><td>[^<]*1900 0?8:30:00", schedule.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void AWorkgroupTwiceIsRefused()
        {
            // A server of its own, so that the LABGROUP workgroup added on SCAN1 in another test
            // does not collide with this one.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'WGSRV' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'WGSRV')");
            var workgroup = new Dictionary<string, string> { { "ScanningTarget", "2" }, { "Servername", "WGSRV" }, { "WorkgroupTxt", "LABGROUP" }, { "enabledcheck", "on" } };
            Assert.False((bool)JObject.Parse(Post("actaddscanningtarget", workgroup))["Error"]);
            var twice = JObject.Parse(Post("actaddscanningtarget", workgroup));
            Assert.True((bool)twice["Error"]);
            Assert.StartsWith("This workgroup already exists!", (string)twice["Emsg"]);
            // The refused second add left a single row.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysASWorkgroups WHERE Servername = 'WGSRV' AND Workgroup = 'LABGROUP'"));
        }

        JObject Import(string csv)
        {
            // A multipart postback carrying the server name and the CSV as an uploaded file.
            var form = new MultipartFormDataContent
            {
                { new StringContent(""), "__EVENTTARGET" }, { new StringContent("SCAN1"), "servername" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "FileUpload", "ranges.csv" }
            };
            var answer = admin.PostAsync(site.BaseUrl + Page + "?action=loadimportranges", form).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void IpRangesAreImportedFromAFileAndAFileWithAKnownRangeAddsNone()
        {
            // Eleven columns, which each data row below fills in order.
            const string Header = "Start IP,End IP,Description,Timeout,Do not ping,Save pinged,Ignore,OS ping,No SSH,SSH port,SIP port\n";
            var imported = Import(Header + "10.6.0.1,10.6.0.30,imported,2,0,0,0,0,0,22,5060\n");
            Assert.False((bool)imported["Error"], (string)imported["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Servername = 'SCAN1' AND Ipstart = '10.6.0.1' AND Ipend = '10.6.0.30' AND Description = 'imported'"));

            // One new range and one range that is already stored: the whole file is refused.
            var refused = Import(Header + "10.6.1.1,10.6.1.9,new,2,0,0,0,0,0,22,5060\n10.6.0.1,10.6.0.30,again,2,0,0,0,0,0,22,5060\n");
            Assert.True((bool)refused["Error"]);
            Assert.Contains("This IP range already exists.", (string)refused["Emsg"]);
            // The new range in the refused file was not stored either.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = '10.6.1.1'"));
        }

        [Fact]
        public void AnActiveDirectoryPathAndAWorkgroupBecomeTargets()
        {
            // The spaces after the commas are removed before storing, as the check below shows.
            string path = "OU=PCs, DC=corp, DC=example";
            // Signs the path, the NetBIOS name and the seven day times, with no recurrence.
            var adPath = JObject.Parse(Post("actaddscanningtarget", Schedule("ScanningTarget", "8", "Servername", "SCAN1", "Adsi", path,
                "DomNetbios", "CORP", "Description", "pcs", "chksm", Forms.Checksum(path + "CORP" + "8:30" + "12:00" + "8:30" + "12:00" + "12:00" + "12:00" + "12:00"))));
            Assert.False((bool)adPath["Error"], (string)adPath["Emsg"]);
            // A type 8 target is stored with Scantype 2.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAdsischedule WHERE Servername = 'SCAN1' AND Scantype = 2 AND Scantarget = 'OU=PCs,DC=corp,DC=example' AND Netbiosdomain = 'CORP' AND Day1 = 1"));

            var workgroup = JObject.Parse(Post("actaddscanningtarget", new Dictionary<string, string>
                { { "ScanningTarget", "2" }, { "Servername", "SCAN1" }, { "WorkgroupTxt", "LABGROUP" }, { "Description", "lab" }, { "enabledcheck", "on" } }));
            Assert.False((bool)workgroup["Error"], (string)workgroup["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysASWorkgroups WHERE Servername = 'SCAN1' AND Workgroup = 'LABGROUP' AND Enabled = 1"));

            // The workgroup's edit page shows its stored description.
            string edit = Get("action=actEditScanTarget&type=2&UniqueInfo=LABGROUP&Servername=SCAN1");
            Assert.Contains("<th>Description</th><td>lab</td>", edit);
        }

        [Fact]
        public void AnIpAndAnAssetTypeAreExcluded()
        {
            // The address is sent with leading zeros and the checksum is taken of it as sent.
            var ip = JObject.Parse(Post("ipexcludeadd", new Dictionary<string, string> { { "servername", "SCAN1" }, { "IPaddress", "192.168.001.010" }, { "chksm", Forms.Checksum("192.168.001.010") } }));
            // The answer and the stored row both hold the address without leading zeros,
            // 192.168.1.10.
            Assert.Equal("192.168.1.10", (string)ip["AddedRows"][0][0]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPExclude WHERE Servername = 'SCAN1' AND IPaddress = '192.168.1.10'"));

            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename) SELECT 97, 'Scanner' WHERE NOT EXISTS (SELECT 1 FROM tsysAssetTypes WHERE AssetType = 97)");
            // excludedTypes is a comma-terminated list of type numbers.
            var excluded = JObject.Parse(Post("addtypeexclusion", new Dictionary<string, string> { { "Servername", "SCAN1" }, { "excludedTypes", "97," } }));
            // The answer's row gives the excluded type's name in its second cell.
            Assert.Equal("Scanner", (string)excluded["AddedRows"][0][1]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAssetTypeExclude WHERE ServerName = 'SCAN1' AND AssetType = 97"));
        }

        [Fact]
        public void APreferredDomainControllerIsAddedOncePerNetbiosName()
        {
            // An id of 0 asks for a new entry.
            var form = new Dictionary<string, string> { { "id", "0" }, { "dns", "dc2.corp.example" }, { "netbios", "CORPDC" }, { "servername", "SCAN1" } };
            Assert.False((bool)JObject.Parse(Post("AddPreferredDomainController", form))["Error"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysDomainControllers WHERE ServerName = 'SCAN1' AND DomainNetbios = 'CORPDC' AND DomainControllerDns = 'dc2.corp.example'"));

            // A second domain controller under the same NetBIOS name is refused, and the first
            // stays stored.
            form["dns"] = "dc3.corp.example";
            var again = JObject.Parse(Post("AddPreferredDomainController", form));
            Assert.True((bool)again["Error"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysDomainControllers WHERE DomainNetbios = 'CORPDC'"));

            int id = Count("SELECT DomainControllerID FROM tsysDomainControllers WHERE DomainNetbios = 'CORPDC'");
            // The edit page shows the stored NetBIOS name and DNS name.
            Assert.Contains("<p id=\"domaincontroller\">CORPDC: dc2.corp.example</p>", Get("action=EditPreferredDomainController&id=" + id));
        }

        [Fact]
        public void TheScanningStatusShowsQueuedTargetsAndTheCloudTargetsErrors()
        {
            // ScanNow = 1 puts the workgroup in the scanning queue.
            site.Scalar("INSERT INTO tsysASWorkgroups (Servername, Workgroup, Enabled, ScanNow) VALUES ('SCAN1', 'QUEUED', 1, 1)");
            site.Scalar("INSERT INTO tsysAWSScanningRegion (RegionId, Servername, Enabled, ErrorText) VALUES (2, 'SCAN1', 1, 'Access denied')");
            var status = JObject.Parse(Get("action=scanmethodsstatus&server=SCAN1"));
            Assert.False((bool)status["Error"], (string)status["Emsg"]);
            // The workgroup appears as a row of type "2" whose status says it is in the scanning
            // queue.
            Assert.Contains(status["AddedRows"], r => (string)r[0] == "2" && (string)r[1] == "QUEUED" && ((string)r[2]).Contains("In scanning queue"));
            // The region's error text appears in the fifth cell of its row, next to a scan-now
            // control.
            Assert.Contains(status["AddedRows"], r => (string)r[0] == "12" && (string)r[4] == "Access denied" && ((string)r[2]).Contains("Scan now"));
        }

        [Fact]
        public void AScanningServerIsDeletedWithItsMappingsButNotTheHelpdeskMailServer()
        {
            site.Scalar("INSERT INTO tsysASServers (Servername, mailserver) VALUES ('MAILSRV', 1)");
            // A server flagged as the mail server cannot be deleted.
            var refused = JObject.Parse(Get("action=delserver&server=MAILSRV&UniqueInfo=MAILSRV"));
            Assert.StartsWith("Cannot remove the helpdesk mailserver.", (string)refused["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysASServers WHERE Servername = 'MAILSRV'"));

            site.Scalar("INSERT INTO tsysASServers (Servername) VALUES ('GONE')");
            site.Scalar("INSERT INTO tsysIPScanRanges (Servername, Ipstart, Ipend) VALUES ('GONE', '10.8.0.1', '10.8.0.9')");
            int rangeId = Count("SELECT IprangeID FROM tsysIPScanRanges WHERE Ipstart = '10.8.0.1'");
            site.Scalar("INSERT INTO tsysCredentials (Credname, CredType) VALUES ('gone-cred', 1)");
            // Maps the credential to the range by its id, with mapping type 3.
            site.Scalar("INSERT INTO tsysCredentialMapping (MappingType, TargetId, CredID) SELECT 3, @p0, CredID FROM tsysCredentials WHERE Credname = 'gone-cred'", rangeId);
            Assert.False((bool)JObject.Parse(Get("action=delserver&server=GONE"))["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysASServers WHERE Servername = 'GONE'"));
            // Deleting the server also removed the credential mapping of its range.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE TargetId = @p0", rangeId));
        }

        [Fact]
        public void TargetsArePutInTheScanQueue()
        {
            var queued = JObject.Parse(Get("action=addtoscanqueue&scanningserver=SCAN1&ping=1&scanningtext=" + Uri.EscapeDataString("10.9.0.1\n10.9.0.2;10.9.0.1")));
            Assert.False((bool)queued["Error"]);
            // The repeated address is queued only once, so two rows are left.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tsysscanqueue WHERE Servername = 'SCAN1' AND Type = 1 AND Scantarget LIKE '10.9.0.%'"));
        }

        [Fact]
        public void WarrantyRescansQueueActiveAssetsAndThoseWhoseLookupNeverSucceeded()
        {
            site.Scalar("INSERT INTO tblAssets (AssetName) VALUES ('WARRANTY1')");
            int asset = Count("SELECT AssetID FROM tblAssets WHERE AssetName = 'WARRANTY1'");
            site.Scalar("INSERT INTO tblAssetCustom (AssetID, State) VALUES (@p0, 1)", asset);
            site.Scalar("INSERT INTO tblWarranty (AssetId) VALUES (@p0)", asset);

            // The asset has a warranty row with no lookup result, so the failed-warranty rescan
            // queues it once.
            Get("action=rescanfailedwarranties");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysWarrantyQueue WHERE AssetID = @p0", asset));
            // Rescanning all warranties queues the active asset again, giving two queued rows.
            Get("action=rescanallwarranties");
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tsysWarrantyQueue WHERE AssetID = @p0 AND Queued IS NOT NULL", asset));
        }

        [Fact]
        public void BatchScanningWarnsOfARangeThatTakesTooLong()
        {
            var small = JObject.Parse(Get("action=batchscanning&scanningserver=SCAN1&scanningtext=" + Uri.EscapeDataString("10.4.0.1-10.4.0.20")));
            // A small range produces no warning.
            Assert.Equal("", (string)small["Emsg"]);
            var large = JObject.Parse(Get("action=batchscanning&scanningserver=SCAN1&scanningtext=" + Uri.EscapeDataString("10.4.0.1-10.4.0.20\n10.0.0.1-10.200.0.1")));
            // The warning names only the large range, and the small one listed before it passes
            // without comment.
            Assert.StartsWith("10.0.0.1-10.200.0.1: The estimated time frame to scan this ip range is: ", (string)large["Emsg"]);
            // Batch scanning is written to the configuration log.
            Assert.True(Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = 'Batch scanned targets. (Batch scanning)'") > 0);
        }

        [Fact]
        public void ScanTimesAreEstimatedFromTheServersThreads()
        {
            string time = Get("action=getscantime&ipstart=10.0.0.1&ipend=10.0.0.200&timeout=80&servername=SCAN1");
            // 200 addresses give 33 minutes and 20 seconds, which is 2000 seconds. The answer has
            // three comma-separated parts: the time, a code, and the range.
            Assert.Equal("0 days 0 hours 33 minutes 20 second(s),#000,10.0.0.1-10.0.0.200", time);
        }

        [Fact]
        public void TheActiveScanningIntervalIsSet()
        {
            Get("action=editASsettings&changed=interval&value=15&servername=SCAN1");
            // The value is stored as the server's ActiveScanningInterval.
            Assert.Equal(15, Count("SELECT ActiveScanningInterval FROM tsysASServers WHERE Servername = 'SCAN1'"));
            // The change is recorded in the configuration log under the name of the setting.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = 'Altered ''Check interval''. (Active scanning)'"));
        }
    }
}
