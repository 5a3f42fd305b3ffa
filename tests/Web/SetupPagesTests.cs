/*
 * Drives the site's setup pages over HTTP as the administrator and checks the results in the
 * database and in the rendered HTML. The pages covered are the performance-scanning targets, the
 * upgrade status page, the licence include, the custom actions help page and the first-run wizard.
 * The shared SiteFixture supplies the base URL, the signed-in clients and direct SQL through
 * Scalar. Tests that change global configuration rows restore them in finally blocks, because
 * every test in the class runs against the same site and database. SubmitTargetForm follows the
 * page's own two-step flow: it opens the target form, scrapes its hidden fields, and posts the
 * form back to its action URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Web
{
    /// <summary>Performance scanning targets, the upgrade page, the licence include and the custom actions help page, through the running site.</summary>
    public class SetupPagesTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Relative path of the performance-scanning actions endpoint. It serves both the target
        /// form and the enable and delete actions.
        /// </summary>
        const string Actions = "Scanning/PerformanceScanning/PerformanceActions.aspx";

        readonly SiteFixture site;
        /// <summary>
        /// Administrator client from the fixture. It is created once per test instance and used for
        /// every request that needs full rights.
        /// </summary>
        readonly HttpClient admin;

        public SetupPagesTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // xUnit runs the constructor before each test, while the fixture's database persists
            // across the class. The NOT EXISTS guards therefore keep assets 7 and 9 from being
            // inserted twice.
            site.Scalar("INSERT INTO tblAssets (AssetID, AssetName) SELECT 7, 'PC7' WHERE NOT EXISTS (SELECT 1 FROM tblAssets WHERE AssetID = 7)");
            site.Scalar("INSERT INTO tblAssets (AssetID, AssetName) SELECT 9, 'PC9' WHERE NOT EXISTS (SELECT 1 FROM tblAssets WHERE AssetID = 9)");
            // Inserts a group only while the table is empty. The edit step later chooses
            // assetGroup 1 and expects the text Servers, so it relies on this being the only
            // group.
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroup) SELECT 'Servers' WHERE NOT EXISTS (SELECT 1 FROM tblAssetGroups)");
        }

        /// <summary>
        /// Reads one scalar and converts it to int. It is used both for COUNT(*) results and for
        /// single column values such as Interval or Enabled.
        /// </summary>
        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        /// <summary>Opens the target form as the page's script does (a post naming the action) and posts it back with these fields.</summary>
        string SubmitTargetForm(Dictionary<string, string> open, Dictionary<string, string> fields)
        {
            // An edit names its TargetId in the body and gets no query string, while an add puts
            // the action in the query. Either way the open dictionary is also posted as the form
            // body.
            string form = admin.PostAsync(site.BaseUrl + Actions + (open.ContainsKey("TargetId") ? "" : "?action=" + open["action"]),
                new FormUrlEncodedContent(open)).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("id=\"perfTargetForm\"", form);
            // Takes the first form tag's action attribute and HTML-decodes it, so an encoded
            // ampersand such as &amp; becomes &. The decoded value is later appended to the
            // PerformanceScanning folder.
            string target = WebUtility.HtmlDecode(Regex.Match(form, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            var post = new Dictionary<string, string>();
            // Copies every hidden input whose type comes before name and value. The supplied
            // fields then override them, so a caller's value wins over any hidden default of the
            // same name.
            foreach (Match m in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\""))
                post[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            foreach (var f in fields)
                post[f.Key] = f.Value;
            var answer = admin.PostAsync(site.BaseUrl + "Scanning/PerformanceScanning/" + target, new FormUrlEncodedContent(post)).Result;
            // Requires a 200 on the post-back, so a redirect or server error fails here rather
            // than in the caller's content checks.
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            return answer.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void APerformanceTargetIsAddedEditedAndListed()
        {
            // targetGroupType 3 with an assets list produces a target whose group text is Assets.
            // An interval of 1 hour and 30 minutes comes back as the text 1 h 30 min.
            string added = SubmitTargetForm(new Dictionary<string, string> { { "action", "AddPerformanceTarget" } },
                new Dictionary<string, string> { { "Name", "Workstations" }, { "targetGroupType", "3" }, { "assets", "7,9" }, { "intervalHours", "1" }, { "intervalMin", "30" } });
            Assert.Contains("\"Error\":false", added);
            Assert.Contains("\"Workstations\",\"Assets\",\"7, 9\",\"1 h 30 min\"", added);
            int id = Convert.ToInt32(site.Scalar("SELECT TargetID FROM tblPerformanceTargets WHERE Name = 'Workstations'"));
            // The interval is stored in minutes: 1 × 60 + 30 = 90.
            Assert.Equal(90, Count("SELECT Interval FROM tblPerformanceTargets WHERE TargetID = @p0", id));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tblPerformanceTargetAssets WHERE TargetID = @p0", id));
            // The list page resolves asset ids 7 and 9 to the names seeded in the constructor.
            Assert.Contains("<td class=\"targetGroupCell lock\">PC7, PC9</td>", admin.GetStringAsync(site.BaseUrl + "Scanning/PerformanceScanning/Default.aspx").Result);

            // Because TargetId is present, SubmitTargetForm skips the query string. The edit also
            // switches the target from an asset selection to asset group 1.
            string edited = SubmitTargetForm(new Dictionary<string, string> { { "action", "EditPerformanceTarget" }, { "TargetId", id.ToString() } },
                new Dictionary<string, string> { { "Name", "Servers only" }, { "targetGroupType", "1" }, { "assetGroup", "1" }, { "intervalHours", "0" }, { "intervalMin", "15" } });
            Assert.Contains("\"TargetGroupText\":\"Servers\"", edited);
            Assert.Contains("\"IntervalText\":\"15 min\"", edited);
            // Selects the AssetGroupID value itself, so the result 1 shows that the row matched
            // every condition and that it points at group 1.
            Assert.Equal(1, Count("SELECT AssetGroupID FROM tblPerformanceTargets WHERE Name = 'Servers only' AND Interval = 15 AND TargetGroupType = 1 AND TargetID = @p0", id));
            // Moving the target to a group must remove its earlier per-asset rows.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblPerformanceTargetAssets WHERE TargetID = @p0", id));

            // Disables the target through the actions endpoint. The response is not read; only the
            // stored Enabled flag is checked.
            admin.PostAsync(site.BaseUrl + Actions, new FormUrlEncodedContent(new Dictionary<string, string>
                { { "action", "ChkTblPerformanceTargets" }, { "TargetId", id.ToString() }, { "Enabled", "0" } })).Wait();
            Assert.Equal(0, Count("SELECT Enabled FROM tblPerformanceTargets WHERE TargetID = @p0", id));

            string list = admin.GetStringAsync(site.BaseUrl + "Scanning/PerformanceScanning/Default.aspx").Result;
            Assert.Contains("<tr data-id=\"" + id + "\" class=\"groupRow\">", list);
            Assert.Contains("<td class=\"nameCell\" axis=\"name\">Servers only</td>", list);
            Assert.Contains("<td class=\"targetGroupCell lock\">Servers</td>", list);
            // With the target disabled, the list is expected to render a featureerror element.
            Assert.Contains("class=\"featureerror\"", list);

            admin.PostAsync(site.BaseUrl + Actions, new FormUrlEncodedContent(new Dictionary<string, string>
                { { "action", "DeletePerformanceTarget" }, { "TargetId", id.ToString() } })).Wait();
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblPerformanceTargets WHERE TargetID = @p0", id));
        }

        [Fact]
        public void AnEmptyAssetSelectionOrAShortIntervalIsRefused()
        {
            // Asset selection mode (type 3) with no assets key is refused with this message.
            string empty = SubmitTargetForm(new Dictionary<string, string> { { "action", "AddPerformanceTarget" } },
                new Dictionary<string, string> { { "Name", "Nothing" }, { "targetGroupType", "3" }, { "intervalHours", "0" }, { "intervalMin", "10" } });
            Assert.Contains("\"Emsg\":\"At least one asset should be selected when using an asset selection.\"", empty);
            // Four minutes is below the accepted minimum, so it is refused even though the asset
            // selection is valid.
            string quick = SubmitTargetForm(new Dictionary<string, string> { { "action", "AddPerformanceTarget" } },
                new Dictionary<string, string> { { "Name", "Quick" }, { "targetGroupType", "3" }, { "assets", "7" }, { "intervalHours", "0" }, { "intervalMin", "4" } });
            Assert.Contains("\"Emsg\":\"The interval must be at least 5 minutes.\"", quick);
            // Neither refused submission may leave a row behind.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblPerformanceTargets WHERE Name IN ('Nothing', 'Quick')"));
        }

        [Fact]
        public void TheUpgradePageReportsTheSchemaState()
        {
            // Clears the updating marker so the page reports the site as ready. The first field of
            // checkready then reads True and the schema field reads 5.
            site.Scalar("UPDATE tsysconfig SET ServerCurrentlyUpdating = NULL");
            Assert.Contains("<span id=\"schema\">5</span>", admin.GetStringAsync(site.BaseUrl + "UpgradeInProgress.aspx").Result);
            Assert.StartsWith("True,False,5,", admin.GetStringAsync(site.BaseUrl + "UpgradeInProgress.aspx?action=checkready").Result);

            // While any server name is set as currently updating, checkready reports False in its
            // first field. The finally block clears the marker so later tests see a ready site.
            site.Scalar("UPDATE tsysconfig SET ServerCurrentlyUpdating = 'SCAN1'");
            try
            {
                Assert.Equal("False,False,5,", admin.GetStringAsync(site.BaseUrl + "UpgradeInProgress.aspx?action=checkready").Result.Trim());
            }
            finally
            {
                site.Scalar("UPDATE tsysconfig SET ServerCurrentlyUpdating = NULL");
            }
        }

        [Fact]
        public void TheLicenceIncludeShowsTheUnlicensedEdition()
        {
            // req selects which licence requirement the include checks. 4 yields the not-available
            // notice and 0 yields no notice.
            Assert.Contains("This feature is NOT available in the AuditScript version", admin.GetStringAsync(site.BaseUrl + "Login/inclicense.aspx?req=4").Result);
            Assert.DoesNotContain("NOT available", admin.GetStringAsync(site.BaseUrl + "Login/inclicense.aspx?req=0").Result);
        }

        [Fact]
        public void TheCustomActionsHelpPageOpens()
        {
            Assert.Contains("Configure Custom actions", admin.GetStringAsync(site.BaseUrl + "configuration/CustomActions/ConfigureCustomActions.aspx").Result);
        }

        [Fact]
        public void AUserWithoutTheRightsIsSentHomeFromTheWizardAndTheCustomActionsPage()
        {
            // Registers an account with no granted rights on the site.
            site.AddAccount("LAB\\dora", "d0ra-pw");
            using (var client = site.NewClient())
            {
                // A successful sign-in answers with a 302 redirect.
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", "dora", "d0ra-pw").StatusCode);
                foreach (string page in new[] { "firstrun.aspx", "configuration/CustomActions/ConfigureCustomActions.aspx" })
                {
                    var answer = client.GetAsync(site.BaseUrl + page).Result;
                    Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
                    // Both the first-run wizard and the custom actions page send an account
                    // without rights to default.aspx instead of rendering.
                    Assert.EndsWith("default.aspx", answer.Headers.Location.ToString());
                }
            }
        }

        [Fact]
        public void TheFirstRunWizardShowsThisMachineAndStoresTheFirstCredentialEncrypted()
        {
            string host = Dns.GetHostName();
            site.Scalar("DELETE FROM tsysASServers");
            site.Scalar("INSERT INTO tsysASServers (Servername, DomainName, IsDomain, Currentuser, startIP, endIP, is64bit) VALUES (@p0, 'WORKGROUP', 0, @p1, '', '', 1)", host, host + "\\" + Environment.UserName);
            var interfaces = new List<string[]>();
            // Records each IPv4 address that has a subnet mask as one network row and also stores
            // it for the wizard to read. Interfaces without a mask, and IPv6 addresses, are
            // skipped.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation a in nic.GetIPProperties().UnicastAddresses)
                    if (a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null)
                    {
                        byte[] ip = a.Address.GetAddressBytes(), mask = a.IPv4Mask.GetAddressBytes(), start = new byte[4], end = new byte[4];
                        for (int i = 0; i < 4; i++)
                        {
                            start[i] = (byte)(ip[i] & mask[i]);
                            end[i] = (byte)(ip[i] | ~mask[i]);
                        }
                        interfaces.Add(new[] { nic.Name, new IPAddress(start).ToString(), new IPAddress(end).ToString() });
                        // Inserts the range just computed, taking it from the last entry added to
                        // the list.
                        site.Scalar("INSERT INTO tsysInitialNetworkInterfaces (Name, Ipstart, Ipend) VALUES (@p0, @p1, @p2)", nic.Name, interfaces[interfaces.Count - 1][1], interfaces[interfaces.Count - 1][2]);
                    }
            // Turns on first-run mode, which makes other pages redirect to the wizard.
            site.Scalar("UPDATE tsysconfig SET Firstrun = 1");

            // Any page, here the help desk client page, answers with a 302 to firstrun.aspx while
            // first-run mode is on.
            var sent = admin.GetAsync(site.BaseUrl + "helpdesk/client.aspx").Result;
            Assert.Equal(HttpStatusCode.Found, sent.StatusCode);
            Assert.EndsWith("firstrun.aspx", sent.Headers.Location.ToString());
            string wizard = admin.GetStringAsync(site.BaseUrl + "firstrun.aspx").Result;
            Assert.Contains("name=\"WinUsername\" class=\"stylish windowslogin usernamecheck medium\"  type=\"text\" value=\"" + host + "\\" + Environment.UserName + "\"", wizard);
            Assert.Contains("Enable Workgroup scanning? (recommended)", wizard);
            foreach (string[] nic in interfaces)
                Assert.Contains("class=\"startipwizard stylish\"  value=\"" + nic[1] + "\"", wizard);

            // The post sends an empty view state. Only __EVENTVALIDATION is scraped from the page,
            // HTML-decoded, and sent back with the chosen credential, SNMP community, one IP range
            // and dateformat 3.
            var form = new Dictionary<string, string>
            {
                { "__VIEWSTATE", "" }, { "WinUsername", "scanner" }, { "WinPass", "Secr3t!" }, { "SNMPcom", "private" },
                { "cbScanIP", "on" }, { "cbIPRange1", "on" }, { "txtIPStart1", "10.9.8.1" }, { "txtIPEnd1", "10.9.8.254" }, { "dateformat", "3" }
            };
            form["__EVENTVALIDATION"] = WebUtility.HtmlDecode(Regex.Match(wizard, "name=\"__EVENTVALIDATION\" id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Equal(HttpStatusCode.OK, admin.PostAsync(site.BaseUrl + "firstrun.aspx", new FormUrlEncodedContent(form)).Result.StatusCode);

            // A successful submit clears first-run mode.
            Assert.Equal(0, Count("SELECT Firstrun FROM tsysconfig"));
            // The plain user name is stored with a .\ prefix as the global Windows credential,
            // CredType 1.
            Assert.Equal(".\\scanner", site.Scalar("SELECT Username FROM tsysCredentials WHERE GlobalKey = 1 AND CredType = 1"));
            string stored = (string)site.Scalar("SELECT Password FROM tsysCredentials WHERE GlobalKey = 1 AND CredType = 1");
            Assert.False(string.IsNullOrEmpty(stored));
            // The stored password must be non-empty and must not contain the submitted text, and a
            // KeyHash must be present beside it.
            Assert.DoesNotContain("Secr3t!", stored);
            Assert.NotEqual(DBNull.Value, site.Scalar("SELECT KeyHash FROM tsysCredentials WHERE GlobalKey = 1 AND CredType = 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIPScanRanges WHERE Ipstart = '10.9.8.1' AND Ipend = '10.9.8.254' AND Enabled = 1"));
            // The test expects dateformat 3 to be stored as yyyy-MM-dd on the ..\Unauthenticated
            // web user row.
            Assert.Equal("yyyy-MM-dd", site.Scalar("SELECT DateFormat FROM tsysWebUsers WHERE Username = '..\\Unauthenticated'"));
        }

        [Fact]
        public void TheFirstRunWizardSavesTheChosenAwsRegionAndTheCloudTargetsToScanNow()
        {
            site.Scalar("UPDATE tsysconfig SET Firstrun = 1");
            string wizard = admin.GetStringAsync(site.BaseUrl + "firstrun.aspx").Result;
            // The region's numeric option value is read from the wizard rather than hard-coded. It
            // is later parsed with int.Parse, so a missing option would throw there.
            string region = Regex.Match(wizard, "<option value=\"(\\d+)\".*>eu-west-1</option>").Groups[1].Value, subscription = "0a0a0a0a-0000-0000-0000-000000000001";
            // Forms.Of receives the wizard HTML, a marker found in the wanted form, and
            // alternating field names and values. Forms.Submit then posts the result back to the
            // wizard.
            var form = Forms.Of(wizard, "id=\"awsRegionId\"", "AwsUsername", "AKIAEXAMPLE", "AwsPass", "aws-secret", "firstrunAwsRegion", region,
                "AzureDirectoryId", "azure-dir", "AzureAppId", "azure-app", "AzureAppSecret", "azure-secret", "AzureSubId", subscription,
                "IntuneUsername", "intune@example.org", "IntunePassword", "intune-pw", "IntuneAppId", "intune-app");
            Forms.Submit(admin, site.BaseUrl + "firstrun.aspx", form);
            // The AWS access key is stored as the global credential of CredType 10.
            Assert.Equal("AKIAEXAMPLE", site.Scalar("SELECT Username FROM tsysCredentials WHERE GlobalKey = 1 AND CredType = 10"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAWSScanningRegion WHERE RegionId = @p0 AND ScanNow = 1", int.Parse(region)));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAzureScanningTarget WHERE Name = @p0 AND ScanNow = 1", subscription));
            // Each submitted cloud target (the AWS region, the Azure subscription and Intune) must
            // be saved with ScanNow set to 1.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysIntuneScanningTarget WHERE ScanNow = 1"));
        }
    }
}
