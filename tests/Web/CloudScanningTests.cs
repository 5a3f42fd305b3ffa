/*
 * Exercises the scanning-server actions page for four cloud target kinds, posted as type 12 (AWS
 * regions), 13 (Office 365), 14 (Azure) and 15 (Intune), on server CLOUD1. Save builds the add or
 * edit post with a default schedule and parses the page's JSON answer, which carries Error and
 * Emsg. ThroughForm instead fetches the page's own form and submits it with changes. After each
 * action the tests read back rows with Count and site.Scalar, and fetch the edit, ShowOptions and
 * ShowSchedule pages. Tests share one fixture database, so each uses its own names and
 * descriptions to find its rows.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The cloud scanning targets of a scanning server (AWS regions, Office 365, Azure, Intune) through
    /// Scanning/ScanningMethods/ScanningServerActions.aspx, as the administrator; their credentials kept encoded.
    /// </summary>
    public class CloudScanningTests : IClassFixture<SiteFixture>
    {
        const string Page = "Scanning/ScanningMethods/ScanningServerActions.aspx";
        /// <summary>
        /// GUID-shaped value reused as the Azure subscription id and as the Intune application id.
        /// </summary>
        const string Subscription = "0f8fad5b-d9cb-469f-a165-70867728950e";

        readonly SiteFixture site;
        readonly HttpClient admin;

        public CloudScanningTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // Insert-if-absent, since this runs before every test against the shared database.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'CLOUD1' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'CLOUD1')");
        }

        string Get(string query) => admin.GetStringAsync(site.BaseUrl + Page + "?" + query).Result;

        /// <summary>Adds a target of that kind as the add form posts it, scheduled on Mondays at 8:30; returns the answer.</summary>
        JObject Add(string kind, params string[] fields) => Save("actaddscanningtarget", kind, fields);

        /// <summary>
        /// Posts to the given action and parses the answer as JSON; a non-JSON reply makes
        /// JObject.Parse throw.
        /// </summary>
        JObject Save(string action, string kind, params string[] fields)
        {
            // The base form enables the target and checks Monday only, with an empty recurrence.
            var form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "ScanningTarget", kind }, { "servername", "CLOUD1" },
                { "enabledcheck", "on" }, { "chMon", "on" }, { "txtRecurr", "" } };
            // Monday gets 8:30 and the other days 12:00, though only Monday's box is on.
            foreach (var day in new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" })
                form["txt" + day] = day == "Mon" ? "8:30" : "12:00";
            // fields are name/value pairs; a null value removes the key. For example, ("chMon",
            // null, "chTue", "on") unchecks Monday and checks Tuesday. An odd count would index
            // past the end.
            for (int i = 0; i < fields.Length; i += 2)
            {
                if (fields[i + 1] == null)
                    form.Remove(fields[i]);
                else
                    form[fields[i]] = fields[i + 1];
            }
            var answer = admin.PostAsync(site.BaseUrl + Page + "?action=" + action, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        [Fact]
        public void AnAzureSubscriptionIsAddedWithItsResourceGroupFilterScannedNowAndDisabled()
        {
            // The resource group filter is sent comma-separated; Emsg becomes the failure message
            // if Error is set.
            var added = Add("14", "Target", Subscription, "description", "prod", "ResourceGroupFilter", "rg-web,rg-db");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int id = Count("SELECT ScanningTargetId FROM tsysAzureScanningTarget WHERE Servername = 'CLOUD1' AND Name = @p0", Subscription);
            // Day1 is set from the Monday box; the edit test later shows Day1 0 and Day2 1 after
            // moving to Tuesday.
            Assert.Equal(1, Count("SELECT Day1 FROM tsysScanSchedule s INNER JOIN tsysAzureScanningTarget t ON t.ScheduleId = s.ScheduleId WHERE t.ScanningTargetId = @p0", id));
            // "rg-web,rg-db" is split into two FilterType 2 rows, and the subscription itself is
            // stored as one FilterType 1 row.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tsysAzureScanningTargetFilter WHERE FilterType = 2 AND ScanningTargetId = @p0", id));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAzureScanningTargetFilter WHERE FilterType = 1 AND Filter = @p0 AND ScanningTargetId = @p1", Subscription, id));

            string edit = Get("action=actEditScanTarget&type=14&UniqueInfo=" + id + "&Servername=CLOUD1");
            // The edit view joins the stored groups back into the comma-separated text.
            Assert.Contains("<span id=\"resourcegroups\">rg-web,rg-db</span>", edit);
            Assert.Contains("<th>Description</th><td>prod</td>", edit);

            string options = admin.GetStringAsync(site.BaseUrl + "Scanning/ScanningMethods/ShowOptions.aspx?type=azure&targetId=" + id).Result;
            Assert.Contains("<td>2</td><td>rg-web</td>", options);
            Assert.Contains("<td>2</td><td>rg-db</td>", options);
            string schedule = admin.GetStringAsync(site.BaseUrl + "Scanning/ScanningMethods/ShowSchedule.aspx?type=azure&targetId=" + id).Result;
            Assert.Contains("<th>Day1</th><td>True</td>", schedule);
            Assert.Contains("<th>Day2</th><td>False</td>", schedule);

            // scantargetnow sets ScanNow to 1 on the target.
            Get("action=scantargetnow&type=14&UniqueInfo=" + id + "&Servername=CLOUD1");
            Assert.Equal(1, Count("SELECT ScanNow FROM tsysAzureScanningTarget WHERE ScanningTargetId = @p0", id));
            // The CHK action with Enabled=0 disables the target in place.
            Get("action=CHKactaddscanningtarget&TargetName=Azure&ScanServer=CLOUD1&Enabled=0&UniqueInfo=" + id);
            Assert.Equal(0, Count("SELECT Enabled FROM tsysAzureScanningTarget WHERE ScanningTargetId = @p0", id));
        }

        [Fact]
        public void AnAzureTargetWithoutASubscriptionIdIsRefused()
        {
            // A subscription that is not a GUID is refused and no target row is written.
            var refused = Add("14", "Target", "my-subscription", "description", "bad");
            Assert.True((bool)refused["Error"]);
            Assert.StartsWith("Subscription ID must be a GUID", (string)refused["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysAzureScanningTarget WHERE Name = 'my-subscription'"));
        }

        [Fact]
        public void AnIntuneTargetKeepsItsCredentialEncodedAndLosesItWhenDeleted()
        {
            // A username that is not an email address is refused before any credential is created,
            // as the intune-bad check below confirms.
            var refused = Add("15", "username", "not-a-mail", "credname", "intune-bad", "password", "s3cret-Intune", "applicationId", Subscription);
            Assert.Equal("Username must be an email address.", (string)refused["Emsg"]);

            var added = Add("15", "username", "scan@corp.example", "credname", "intune-cred", "password", "s3cret-Intune", "applicationId", Subscription, "description", "devices");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int id = Count("SELECT Id FROM tsysIntuneScanningTarget WHERE Servername = 'CLOUD1' AND Description = 'devices'");
            // The Intune credential is stored as CredType 13 with the application id.
            int credId = Count("SELECT CredID FROM tsysCredentials WHERE Credname = 'intune-cred' AND CredType = 13 AND Username = 'scan@corp.example' AND ApplicationId = @p0", Subscription);
            // The stored password differs from the posted one, and a KeyHash is recorded with it.
            Assert.NotEqual("s3cret-Intune", site.Scalar("SELECT Password FROM tsysCredentials WHERE CredID = @p0", credId));
            Assert.NotEqual(0, Count("SELECT COUNT(*) FROM tsysCredentials WHERE KeyHash IS NOT NULL AND CredID = @p0", credId));
            // The credential is linked to the target through a MappingType 15 row.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE MappingType = 15 AND TargetId = @p0 AND CredID = @p1", id, credId));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentials WHERE Credname = 'intune-bad'"));

            Assert.Contains("<th>Day1</th><td>True</td>", admin.GetStringAsync(site.BaseUrl + "Scanning/ScanningMethods/ShowSchedule.aspx?type=intune&targetId=" + id).Result);

            // Deleting the target also removes its credential and mapping rows.
            Get("action=actDelScanTarget&TargetName=Intune&UniqueInfo=" + id);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysIntuneScanningTarget WHERE Id = @p0", id));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentials WHERE CredID = @p0", credId));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE CredID = @p0", credId));
        }

        [Fact]
        public void AnOffice365TargetIsQueuedWithItsOwnCredentialWhoseNameIsTakenOnce()
        {
            // Adding an Office 365 target queues it with ScanNow 1 and creates a CredType 12
            // credential linked through its own table.
            var added = Add("13", "credname", "o365-cred", "username", "admin@corp.example", "password", "s3cret-O365", "description", "tenant");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int id = Count("SELECT ScanningTargetId FROM tsysO365ScanningTarget WHERE Servername = 'CLOUD1' AND Description = 'tenant' AND ScanNow = 1");
            int credId = Count("SELECT CredID FROM tsysCredentials WHERE Credname = 'o365-cred' AND CredType = 12");
            Assert.NotEqual("s3cret-O365", site.Scalar("SELECT Password FROM tsysCredentials WHERE CredID = @p0", credId));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysO365ScanningTargetCredential WHERE ScanningTargetId = @p0 AND CredId = @p1", id, credId));
            Assert.Contains("<th>Credname</th><td>o365-cred</td>", Get("action=actEditScanTarget&type=13&UniqueInfo=" + id + "&Servername=CLOUD1"));

            // A second target reusing the credential name is refused whole: no target row is added
            // either.
            var twice = Add("13", "credname", "o365-cred", "username", "other@corp.example", "password", "x", "description", "second");
            Assert.Equal("This credential name is already in use.", (string)twice["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysO365ScanningTarget WHERE Description = 'second'"));
        }

        /// <summary>Posts the page's add or edit form, asked with GET, with these changes; returns the answer.</summary>
        JObject ThroughForm(string query, params string[] changes)
        {
            // Servername is appended to the query. The fetched form, its ScanningTarget name and
            // the changes are passed to Forms.Of, and the result is submitted back to the same
            // url. Every use expects success.
            string url = site.BaseUrl + Page + "?" + query + "&Servername=CLOUD1";
            var answer = JObject.Parse(Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, "ScanningTarget", changes)));
            Assert.False((bool)answer["Error"], (string)answer["Emsg"]);
            return answer;
        }

        [Fact]
        public void CloudTargetsAreAddedAndEditedThroughThePagesForms()
        {
            ThroughForm("action=actaddscanningtarget&type=13", "credname", "o365-form", "username", "form@corp.example", "password", "s3cret", "description", "o365 form");
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysCredentials WHERE Credname = @p0 AND Username = @p1", "o365-form", "form@corp.example")));
            ThroughForm("action=actaddscanningtarget&type=15", "credname", "intune-form", "username", "form@corp.example", "password", "s3cret", "applicationId", Subscription, "description", "intune form");
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysCredentials WHERE Credname = @p0 AND ApplicationId = @p1", "intune-form", Subscription)));

            // Differs from Subscription, so the lookup by Name below finds only this target even
            // after the other Azure tests have run.
            string azure = "1f8fad5b-d9cb-469f-a165-70867728950e";
            ThroughForm("action=actaddscanningtarget&type=14", "Target", azure, "ResourceGroupFilter", "rg-form", "description", "azure form");
            string azureId = Convert.ToString(site.Scalar("SELECT ScanningTargetId FROM tsysAzureScanningTarget WHERE Name = @p0", azure));
            // The edit form names the field "Description", while the add form uses "description".
            ThroughForm("action=actEditScanTarget&type=14&UniqueInfo=" + azureId, "Description", "azure edited");
            // After the edit, the name and the rg-form filter row are kept alongside the new
            // description.
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysAzureScanningTarget t INNER JOIN tsysAzureScanningTargetFilter f ON f.ScanningTargetId = t.ScanningTargetId "
                + "WHERE t.ScanningTargetId = @p0 AND t.Name = @p1 AND t.Description = @p2 AND f.FilterType = 2 AND f.Filter = @p3", azureId, azure, "azure edited", "rg-form")));

            // awsregions carries region ids; one id adds one region row.
            ThroughForm("action=actaddscanningtarget&type=12", "awsregions", "5", "description", "aws form");
            string regionId = Convert.ToString(site.Scalar("SELECT ScanningRegionId FROM tsysAWSScanningRegion WHERE Servername = 'CLOUD1' AND RegionId = 5"));
            ThroughForm("action=actEditScanTarget&type=12&UniqueInfo=" + regionId, "Description", "aws edited");
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysAWSScanningRegion WHERE ScanningRegionId = @p0 AND RegionId = 5 AND Description = @p1", regionId, "aws edited")));
        }

        [Fact]
        public void TwoAwsRegionsAreScannedLeaveTheAddFormsListAndOneIsMovedAndRescheduled()
        {
            // "1,3" adds two enabled region rows, one per id.
            var added = Add("12", "awsregions", "1,3", "description", "two regions");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tsysAWSScanningRegion WHERE Servername = 'CLOUD1' AND RegionId IN (1, 3) AND Enabled = 1"));

            // The test expects us-east-1 and eu-west-1 to be gone from the add form's list while
            // us-west-2 is still offered.
            string form = Get("action=actaddscanningtarget&Servername=CLOUD1");
            Assert.Contains(">us-west-2</option>", form);
            Assert.DoesNotContain(">us-east-1</option>", form);
            Assert.DoesNotContain(">eu-west-1</option>", form);

            int scanningRegionId = Count("SELECT ScanningRegionId FROM tsysAWSScanningRegion WHERE Servername = 'CLOUD1' AND RegionId = 3");
            // Moves region row 3 to region 4, unchecks Monday and checks Tuesday. AddedRows[0][0]
            // in the answer holds the new region's name.
            var edited = Save("actEditScanTarget", "12", "UniqueInfo", scanningRegionId.ToString(), "awsregions", "4", "description", "frankfurt",
                "enabled", "on", "chMon", null, "chTue", "on");
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            Assert.Equal("eu-central-1", (string)edited["AddedRows"][0][0]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysAWSScanningRegion r INNER JOIN tsysScanSchedule s ON s.ScheduleId = r.ScheduleId WHERE r.ScanningRegionId = @p0 " +
                "AND r.RegionId = 4 AND r.Description = 'frankfurt' AND s.Day1 = 0 AND s.Day2 = 1", scanningRegionId));

        }
    }
}
