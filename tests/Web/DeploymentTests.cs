/*
 * Tests drive the deployment pages of a running site over HTTP as the administrator, then check
 * the database through the fixture's Scalar queries. Most writes go through PostBack, which first
 * loads a page to copy its form action and view state, then posts the given fields and parses the
 * JSON answer. AddPackage, AddStep and AddConfiguration chain these posts to build each test's
 * data and return the new ids, read from the answer's AddedRows or from the table. The class
 * shares one SiteFixture, so asset group and scan server inserts are guarded with NOT EXISTS and
 * run harmlessly when the row is already there.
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
    /// <summary>Deployment's packages, steps, schedules, configurations and package shares through the running site, as administrator.</summary>
    public class DeploymentTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Relative page paths; every request prefixes them with site.BaseUrl, and PostBack also
        /// takes the folder part to resolve a form's action.
        /// </summary>
        const string Packages = "deployment/default.aspx";
        const string Schedules = "configuration/Deployment/DeploymentSchedules.aspx";
        const string Shares = "configuration/Deployment/PackageShares.aspx";

        readonly SiteFixture site;
        /// <summary>
        /// One administrator client is made in the constructor and reused by every request in the
        /// class.
        /// </summary>
        readonly HttpClient admin;

        public DeploymentTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Blocks on the task's Result; GetStringAsync throws for a non-success status, so a
        /// failing page stops the test here.
        /// </summary>
        string Get(string url) => admin.GetStringAsync(site.BaseUrl + url).Result;

        /// <summary>
        /// Throws if the body is not a JSON object, which is how an HTML error page shows up in the
        /// actions that answer in JSON.
        /// </summary>
        JObject GetJson(string url) => JObject.Parse(Get(url));

        /// <summary>Opens the page and posts its form back with these fields, as the browser does.</summary>
        JObject PostBack(string url, params string[] fields)
        {
            // The page is loaded first because the post needs the form's current action and view
            // state.
            string page = Get(url);
            // Takes the action of the first post form and HTML-decodes it, so "&amp;" in a query
            // becomes "&". If no form matches, the action is empty and the post goes to the page's
            // folder.
            string action = WebUtility.HtmlDecode(Regex.Match(page, "<form method=\"post\"[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            // The view state is sent back as found, or empty if the page has none.
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("__VIEWSTATE", Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value)
            };
            // Fields alternate name and value; an odd count throws on fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            // The action is relative to the page's folder: "deployment/default.aspx" gives
            // "deployment/", and a path without "/" gives "". A query is only joined on after
            // this, so its slashes never reach LastIndexOf for the URLs used here.
            string folder = url.Contains("/") ? url.Substring(0, url.LastIndexOf('/') + 1) : "";
            var answer = admin.PostAsync(site.BaseUrl + folder + action, new FormUrlEncodedContent(form)).Result;
            // The body is parsed whatever the status code is, so refusals are read from Error and
            // Emsg.
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        int AddPackage(string name)
        {
            // Posts a timeout of 1 hour 30 minutes, which the tests read back as a Timeout of 5400
            // (3600 + 1800), and run mode 2.
            var added = PostBack(Packages, "action", "addpackage", "packageName", name, "description", "d", "timeOutHours", "1",
                "timeOutMins", "30", "shutdownOption", "0", "runMode", "2");
            // On failure the server's own message becomes the assertion text.
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The package id is the fourth cell of the first added row.
            return (int)added["AddedRows"][0][3];
        }

        int AddStep(int package, string name, string success)
        {
            // success is the step number to go to on success; "2" from the first step points at
            // the second. The command is "run " plus the step name, which the import test reads
            // back.
            var added = PostBack(Packages + "?action=addStep&id=" + package, "stepName", name, "type", "2", "success", success, "fail", "-1",
                "command", "run " + name, "succesCodes", "0");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The step id is the second cell of the first added row, unlike packages.
            return (int)added["AddedRows"][0][1];
        }

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        /// <summary>
        /// Makes a weekly schedule and then a configuration that links the package, that schedule
        /// and asset group 1.
        /// </summary>
        int AddConfiguration(int package)
        {
            // The name carries the package id, so each configuration's schedule name is unique and
            // can be matched in lists and log texts.
            var schedule = PostBack(Schedules, "action", "addschedule", "name", "Nightly " + package, "startTime", "12/15/2026 02:00",
                "executionMode", "Weekly", "repeatWeekDays", "2,4", "WeekExecuteTimes", "once");
            Assert.False((bool)schedule["Error"], (string)schedule["Emsg"]);
            // The schedule id sits in the second cell of the first added row.
            int scheduleId = (int)schedule["AddedRows"][0][1];
            var config = PostBack(Schedules + "?action=addconfig", "package", package.ToString(), "runMode", "1", "assetType", "1",
                "assetGroup", "1", "executionPlan", "0", "schedule", scheduleId.ToString(), "retry", "0");
            Assert.False((bool)config["Error"], (string)config["Emsg"]);
            // The configuration id is taken as the highest PackageScheduleID, which holds only if
            // no other configuration is added between the post and this query.
            return Count("SELECT MAX(PackageScheduleID) FROM tsysPackageSchedule");
        }

        [Fact]
        public void AWeeklyScheduleRepeatingEveryFourHoursIsStoredAsFourHours()
        {
            string page = Get(Schedules);
            // Forms.Of gets the page, a marker text and field overrides; its result is indexed by
            // field name below.
            var form = Forms.Of(page, "name=\"executionMode\"", "name", "Every 4 hours", "startTime", "12/15/2026 02:00", "executionMode", "Weekly",
                "repeatWeekDays", "2,4", "WeekExecuteTimes", "repeat", "WeekInterval", "4");
            // The page's script leaves out the other modes' fields.
            foreach (Match m in Regex.Matches(page, "name=\"(\\w+)\" data-mode=\"(\\w+)\""))
                if (m.Groups[2].Value != "Weekly")
                    form[m.Groups[1].Value] = null;
            // Fields set to null are the other modes' fields that the page's script would leave
            // out.
            var answer = JObject.Parse(Forms.Submit(admin, site.BaseUrl + Schedules, form));
            Assert.False((bool)answer["Error"], (string)answer["Emsg"]);
            // The interval is stored in ticks: 4 × 36,000,000,000 = 144,000,000,000.
            Assert.Equal(4 * TimeSpan.TicksPerHour, Convert.ToInt64(site.Scalar("SELECT Interval FROM tsysSchedule WHERE ScheduleName = 'Every 4 hours'")));
        }

        [Fact]
        public void APackageGetsTwoStepsAndAMovedStepKeepsItsJumps()
        {
            int package = AddPackage("Editor");
            // 5400 seconds is the 1 h 30 min posted by AddPackage.
            Assert.Equal(5400, Count("SELECT Timeout FROM tsysPackages WHERE PackageName = 'Editor'"));
            // Install jumps to step 2, Cleanup, on success.
            int install = AddStep(package, "Install", "2");
            int cleanup = AddStep(package, "Cleanup", "-1");

            // stepNr and swapNr are the steps' current numbers, 2 and 1; the action swaps them.
            Get(Packages + "?action=changestepnr&packageID=" + package + "&stepID=" + cleanup + "&stepNr=2&swapID=" + install + "&swapNr=1");

            // Cleanup is now step 1 and Install step 2.
            Assert.Equal(1, Count("SELECT StepNr FROM tsysPackageSteps WHERE PackageStepID = @p0", cleanup));
            Assert.Equal(2, Count("SELECT StepNr FROM tsysPackageSteps WHERE PackageStepID = @p0", install));
            // Install still goes on to Cleanup on success, now step 1.
            Assert.Equal(1, Count("SELECT OnSuccess FROM tsysPackageSteps WHERE PackageStepID = @p0", install));
            // The reports link a package by its packageID.
            var link = admin.GetAsync(site.BaseUrl + Packages + "?packageID=" + package).Result;
            // The client does not follow redirects here, so the Found status and its Location can
            // be checked.
            Assert.Equal(HttpStatusCode.Found, link.StatusCode);
            Assert.EndsWith("/deployment/default.aspx?action=getsteps&id=" + package, link.Headers.Location.ToString());
            string steps = Get(Packages + "?action=getsteps&id=" + package);
            // [\s\S]* spans rows and line breaks, so the match proves that Cleanup's row comes
            // before Install's. Type 2 is listed as "Command".
            Assert.Matches("<td>1</td><td>Cleanup</td><td>Command</td>[\\s\\S]*<td>2</td><td>Install</td>", steps);
        }

        [Fact]
        public void APackageIsDuplicatedExportedAndImportedBackWithItsStepsAndConditions()
        {
            int package = AddPackage("Viewer");
            AddStep(package, "Run", "-1");
            // Type 5 is a condition step. In the C# literal "\\\\" becomes "\\" in the JSON, which
            // decodes to one backslash in the stored path.
            var condition = PostBack(Packages + "?action=addStep&id=" + package, "stepName", "Check", "type", "5", "success", "-1", "fail", "-1",
                "conditions", "{\"a\":[\"1\",\"new_1\",\"HKLM\\\\Software\\\\Viewer\",\"(default)\",null,\"1\"]}");
            Assert.False((bool)condition["Error"], (string)condition["Emsg"]);

            var copy = GetJson(Packages + "?action=duplicatepackage&packageid=" + package);
            // A duplicate reports its id in the same cell as an added package.
            int copyId = (int)copy["AddedRows"][0][3];
            // The copy is named with the "Copy - " prefix and keeps the run mode and both steps.
            Assert.Equal("Copy - Viewer", site.Scalar("SELECT PackageName FROM tsysPackages WHERE PackageID = @p0", copyId));
            Assert.Equal(2, Count("SELECT RunMode FROM tsysPackages WHERE PackageID = @p0", copyId));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tsysPackageSteps WHERE PackageID = @p0", copyId));

            // The export is renamed before import so the imported package can be told apart from
            // the original.
            string xml = Get(Packages + "?action=exportpackage&PackageID=" + package).Replace("<Name>Viewer</Name>", "<Name>Viewer again</Name>");
            var file = new ByteArrayContent(Encoding.UTF8.GetBytes(xml));
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/xml");
            // The XML goes up as a file part named "XML" with a text/xml content type.
            var upload = new MultipartFormDataContent { { file, "XML", "Viewer.xml" } };
            var imported = JObject.Parse(admin.PostAsync(site.BaseUrl + Packages + "?action=importpackage", upload).Result.Content.ReadAsStringAsync().Result);
            Assert.False((bool)imported["Error"], (string)imported["Emsg"]);
            int importedId = (int)imported["AddedRows"][0][3];

            // Run mode, timeout and the first step's command survive the export and import round
            // trip.
            Assert.Equal(2, Count("SELECT RunMode FROM tsysPackages WHERE PackageID = @p0", importedId));
            Assert.Equal(5400, Count("SELECT Timeout FROM tsysPackages WHERE PackageID = @p0", importedId));
            Assert.Equal("run Run", site.Scalar("SELECT Commandline FROM tsysPackageSteps WHERE PackageID = @p0 AND StepNr = 1", importedId));
            // The registry condition's "(default)" value name is kept as NULL.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysPackageStepConditions c JOIN tsysPackageSteps s ON s.PackageStepID = c.PackageStepID " +
                "WHERE s.PackageID = @p0 AND c.SpecificationTwo IS NULL AND c.Value = '1'", package));
            // The condition survives import with its type and path. "HKLM\\Software\\Viewer" in C#
            // is HKLM\Software\Viewer in SQL.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysPackageStepConditions c JOIN tsysPackageSteps s ON s.PackageStepID = c.PackageStepID " +
                "WHERE s.PackageID = @p0 AND s.StepName = 'Check' AND c.SpecificationOne = 'HKLM\\Software\\Viewer' AND c.ConditionTypeID = 1", importedId));
        }

        [Fact]
        public void APackageInUseIsDeletedOnlyWithItsConfigurationsAndTakesItsStepsAlong()
        {
            // Adds an asset group only when the table is empty, so the configuration has a group
            // to link.
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroup) SELECT 'Servers' WHERE NOT EXISTS (SELECT 1 FROM tblAssetGroups)");
            int package = AddPackage("Agent");
            AddStep(package, "Setup", "-1");
            AddConfiguration(package);

            // A package that a configuration uses is not deleted; the answer names the cascade
            // action instead.
            var refused = GetJson(Packages + "?action=delpackage&packageID=" + package + "&packagename=Agent");
            Assert.True((bool)refused["Error"]);
            Assert.Equal("Cascade", (string)refused["ErrorType"]);
            Assert.Equal("cascadePackage", (string)refused["Action"]);
            // The refused delete leaves the package in place.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysPackages WHERE PackageID = @p0", package));

            // The cascade removes the package together with its configurations.
            Get(Packages + "?action=cascadepackage&id=" + package);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackages WHERE PackageID = @p0", package));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackageSchedule WHERE PackageID = @p0", package));

            int unused = AddPackage("Unused");
            AddStep(unused, "Setup", "-1");
            // A package with no configuration is deleted directly, without a cascade.
            Assert.False((bool)GetJson(Packages + "?action=delpackage&packageID=" + unused + "&packagename=Unused")["Error"]);
            // Both deletions also removed their steps.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackageSteps WHERE PackageID IN (@p0, @p1)", package, unused));
        }

        [Fact]
        public void AScheduleAndAConfigurationForAnAssetGroupAreSavedAndListed()
        {
            // The schedules page lists the licensed assets option.
            Assert.Contains("Licensed assets", Get(Schedules));
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroup) SELECT 'Servers' WHERE NOT EXISTS (SELECT 1 FROM tblAssetGroups)");
            int package = AddPackage("Browser");
            int config = AddConfiguration(package);

            // The days "2,4" posted by AddConfiguration are stored as WeekDays 10, which is 2 + 8.
            Assert.Equal(10, Count("SELECT s.WeekDays FROM tsysSchedule s JOIN tsysPackageSchedule ps ON ps.ScheduleID = s.ScheduleID WHERE ps.PackageScheduleID = @p0", config));
            // RunMode is stored as 2 although AddConfiguration posted runMode 1. The configuration
            // is enabled and visible, links by asset group (LinkType 1), and records
            // 'Unauthenticated' as creator.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysPackageSchedule WHERE PackageScheduleID = @p0 AND PackageID = @p1 " +
                "AND AssetGroupID = 1 AND LinkType = 1 AND Enabled = 1 AND Visible = 1 AND RunMode = 2 AND Creator = 'Unauthenticated'", config, package));
            string list = Get(Schedules + "?action=loadconfigs");
            // Each row lists the configuration id, package, schedule and asset group in that
            // order.
            Assert.Matches("<td>" + config + "</td><td>Browser</td><td>Nightly " + package + "</td><td>Servers</td>", list);

            // A new start time marks the configuration changed.
            int schedule = Count("SELECT ScheduleID FROM tsysPackageSchedule WHERE PackageScheduleID = @p0", config);
            // Only the start time differs from the original schedule, apart from the name.
            var edited = PostBack(Schedules + "?action=editschedule&scheduleID=" + schedule, "name", "Early", "startTime", "12/15/2026 01:00",
                "executionMode", "Weekly", "repeatWeekDays", "2,4", "WeekExecuteTimes", "once");
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            Assert.Equal(1, Count("SELECT HasChanged FROM tsysPackageSchedule WHERE PackageScheduleID = @p0", config));

            // A schedule in use is refused just as a package in use is.
            var refused = GetJson(Schedules + "?action=delschedule&ScheduleID=" + schedule);
            Assert.Equal("Cascade", (string)refused["ErrorType"]);
            // The cascade removes both the configuration and the schedule.
            Get(Schedules + "?action=cascadeschedules&id=" + schedule);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackageSchedule WHERE PackageScheduleID = @p0", config));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysSchedule WHERE ScheduleID = @p0", schedule));
        }

        [Fact]
        public void AConfigurationsDisableAndDeleteLinksLogItsPackageAndSchedule()
        {
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroup) SELECT 'Servers' WHERE NOT EXISTS (SELECT 1 FROM tblAssetGroups)");
            int package = AddPackage("Cleanup"), config = AddConfiguration(package);
            // Reloads the list on each call and takes the href that holds "ID=" plus this
            // configuration's id and the given link text, HTML-decoded so "&amp;" becomes "&".
            Func<string, string> link = text => WebUtility.HtmlDecode(Regex.Match(Get(Schedules + "?action=loadconfigs"), "href=\"([^\"]*ID=" + config + "&[^\"]*)\">" + text + "<").Groups[1].Value);
            // The list's links are relative to configuration/Deployment/. Disable runs first,
            // while the configuration still exists, so both actions get logged.
            Get("configuration/Deployment/" + link("Disable"));
            Get("configuration/Deployment/" + link("Delete"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackageSchedule WHERE PackageScheduleID = @p0", config));
            // Both log texts must match exactly; the disable entry names the schedule first and
            // the delete entry names the package first.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description IN (@p0, @p1)",
                "Altered 'Enabled' checkbox of deployment configuration with schedule 'Nightly " + package + "' and package 'Cleanup' (Schedules).",
                "Deleted deployment configuration with package 'Cleanup' and schedule 'Nightly " + package + "' (Configurations)."));
        }

        [Fact]
        public void TheLastExecutedListShowsEachScanningServer()
        {
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroup) SELECT 'Servers' WHERE NOT EXISTS (SELECT 1 FROM tblAssetGroups)");
            int config = AddConfiguration(AddPackage("Runner"));
            // Two scan servers exist, but only SCAN1 gets an execution row.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCAN1' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCAN1')");
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCAN2' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCAN2')");
            site.Scalar("INSERT INTO tsysPackageExecution (PackageScheduleID, ScanServer, LastRun) VALUES (@p0, 'SCAN1', '2026-12-14 10:30:00')", config);

            string list = Get(Schedules + "?action=showlastexecuted&ConfigID=" + config);
            // LastRun is shown as month/day/year hours:minutes.
            Assert.Contains("<tr><td>SCAN1</td><td>12/14/2026 10:30</td></tr>", list);
            // A server with no execution row for the configuration is still listed, as "Never".
            Assert.Contains("<tr><td>SCAN2</td><td>Never</td></tr>", list);
        }

        [Fact]
        public void ThePackageSharesAreSavedWithEncodedPasswords()
        {
            // A new location is added, and its id is read as the highest LocationID.
            site.Scalar("INSERT INTO tsysIPLocations (StartIP, EndIP, IPLocation) VALUES ('10.0.0.1', '10.0.0.254', 'Office')");
            int location = Count("SELECT MAX(LocationID) FROM tsysIPLocations");
            string edit = Shares + "?action=editsharelocation&LocationID=" + location;

            // In C#, "\\\\files\\deploy" is the share \\files\deploy and "LAB\\deployer" is
            // LAB\deployer.
            var saved = PostBack(edit, "SharePackage", "\\\\files\\deploy", "ShareUsername", "LAB\\deployer", "SharePassword", "pw1");
            Assert.False((bool)saved["Error"], (string)saved["Emsg"]);
            Assert.Equal("\\\\files\\deploy", site.Scalar("SELECT PackageShare FROM tsysIPLocations WHERE LocationID = @p0", location));
            string stored = (string)site.Scalar("SELECT SharePassword FROM tsysIPLocations WHERE LocationID = @p0", location);
            // The stored password must be non-empty and differ from the plain text that was
            // posted.
            Assert.False(string.IsNullOrEmpty(stored) || stored == "pw1");

            // With a share set, an empty username is refused.
            Assert.Equal("Username can not be empty.", (string)PostBack(edit, "SharePackage", "\\\\files\\other", "ShareUsername", "", "SharePassword", "pw1")["Emsg"]);
            // Without a share no credentials are asked for.
            Assert.False((bool)PostBack(edit, "SharePackage", "", "ShareUsername", "", "SharePassword", "")["Error"]);
            // An empty share is saved as an empty string.
            Assert.Equal("", site.Scalar("SELECT PackageShare FROM tsysIPLocations WHERE LocationID = @p0", location));

            // editshare sets the default share and its credentials in tsysconfig.
            Assert.False((bool)PostBack(Shares + "?action=editshare", "share", "\\\\files\\default", "name", "LAB\\dep", "password", "pw2")["Error"]);
            Assert.Equal("LAB\\dep", site.Scalar("SELECT DefaultShareUsername FROM tsysconfig"));
            // The page shows the default share followed by the username in parentheses.
            Assert.Contains("\\\\files\\default (LAB\\dep)", Get(Shares));
        }

        [Fact]
        public void EmptyNamesAndUsersWithoutTheDeploymentRightAreRefused()
        {
            // A timeout of 0 h 30 min passes, so only the empty name is at fault.
            Assert.Equal("Name must be filled in!", (string)PostBack(Packages, "action", "addpackage", "packageName", "", "timeOutHours", "0",
                "timeOutMins", "30", "runMode", "-1")["Emsg"]);
            // 0 h 0 min is below the 1-minute minimum.
            Assert.Equal("Maximum duration must be at least 1 minute!", (string)PostBack(Packages, "action", "addpackage", "packageName", "Zero",
                "timeOutHours", "0", "timeOutMins", "0", "runMode", "-1")["Emsg"]);
            // A package that is not inserted is an error, not a row with id 0.
            Assert.True((bool)PostBack(Packages, "action", "addpackage", "timeOutHours", "1", "timeOutMins", "0", "runMode", "-1")["Error"]);
            int package = AddPackage("Named");
            Assert.Equal("Step name must be filled in!", (string)PostBack(Packages + "?action=addStep&id=" + package, "stepName", "", "type", "2",
                "success", "-1", "fail", "-1", "command", "x", "succesCodes", "0")["Emsg"]);
            Assert.Equal("There is no command!", (string)PostBack(Packages + "?action=addStep&id=" + package, "stepName", "s", "type", "2",
                "success", "-1", "fail", "-1", "command", "", "succesCodes", "0")["Emsg"]);
            Assert.Equal("Schedule name must be filled in", (string)PostBack(Schedules, "action", "addschedule", "name", "",
                "startTime", "12/15/2026 02:00", "executionMode", "Once")["Emsg"]);
            // The sum is 0 only if neither refused package nor either refused step was stored.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysPackages WHERE PackageName IN ('', 'Zero')") + Count("SELECT COUNT(*) FROM tsysPackageSteps WHERE PackageID = @p0", package));
            // A step that is not there, and a condition of no known type, are errors.
            var missing = new Dictionary<string, string> { { "__VIEWSTATE", "" }, { "stepID", "99999" }, { "stepName", "s" }, { "type", "2" },
                { "success", "-1" }, { "fail", "-1" }, { "command", "x" }, { "succesCodes", "0" } };
            // Posted directly with an empty view state, to a stepID that has no row.
            var edited = JObject.Parse(admin.PostAsync(site.BaseUrl + Packages + "?action=editStep&id=" + package, new FormUrlEncodedContent(missing)).Result.Content.ReadAsStringAsync().Result);
            Assert.True((bool)edited["Error"]);
            // A failed edit reports no rows.
            Assert.Empty(edited["AddedRows"]);
            // "x" is not a known condition type.
            Assert.True((bool)PostBack(Packages + "?action=addStep&id=" + package, "stepName", "Check", "type", "5", "success", "-1", "fail", "-1",
                "conditions", "{\"a\":[\"x\",\"new_1\",null,null,null,null]}")["Error"]);

            // The new account has no deployment right.
            site.AddAccount("LAB\\carol", "carol-pw");
            using (var user = site.NewClient())
            {
                // A successful sign-in answers with a redirect.
                Assert.Equal(HttpStatusCode.Found, site.SignIn(user, "LAB", "carol", "carol-pw").StatusCode);
                foreach (string page in new[] { Packages + "?action=loadpackages", Schedules + "?action=loadschedules" })
                {
                    var answer = user.GetAsync(site.BaseUrl + page).Result;
                    // Each load action sends the user without the right back to the main page
                    // instead of answering.
                    Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
                    Assert.EndsWith("/default.aspx", answer.Headers.Location.ToString());
                }
            }
        }
    }
}
