/*
 * Lists the agent-reported assets through the running site's JSON endpoint and its HTML page,
 * signed in as the administrator, and checks sorting, filtering, paging, totals and the error
 * reply. The constructor seeds four assets in two groups once. Every test then goes through List,
 * which checks for HTTP 200 and parses the body, and reads the asset names with Names. Of the four
 * seeded assets, the one with status 2 never appears, so the visible set is three.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>The assets that report through the agent (Scanning/Echo/, Echo.GetAllAssets) through the running site, as administrator.</summary>
    public class AgentAssetsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Relative path of the JSON listing; each request appends its query string to the site's
        /// base URL.
        /// </summary>
        const string Json = "Scanning/Echo/AssetsJson.aspx";

        readonly SiteFixture site;
        readonly HttpClient admin;

        public AgentAssetsTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // The lock and the count check seed the rows only once for the fixture's database,
            // even though the constructor runs for every test.
            lock (site)
            {
                if (Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblDalteLorAsset")) > 0)
                    return;
                site.Scalar("INSERT INTO tblDalteLorGroup (DalteLorGroupID, Name) VALUES ('11111111-1111-1111-1111-111111111111', 'Office'), ('22222222-2222-2222-2222-222222222222', 'Remote')");
                site.Scalar("INSERT INTO tblAssets (AssetID, AssetName, Domain, Username, IPAddress, SP, Description, LastDalteLor) VALUES " +
                    "(901, 'PC_A', 'LAB', 'ann', '10.0.0.1', 1, 'desk', '2026-12-01 10:00:00'), (902, 'PCXA', 'LAB', 'bob', '10.0.0.2', 0, 'laptop', '2026-12-03 10:00:00'), " +
                    "(903, 'MAC-C', 'HOME', 'cy', '10.0.0.3', NULL, 'mac', '2026-12-02 10:00:00'), (904, 'OLD-D', 'LAB', 'dan', '10.0.0.4', 0, 'gone', '2026-12-04 10:00:00')");
                site.Scalar("INSERT INTO tblOperatingsystem (AssetID, Caption) VALUES (901, 'Windows 10'), (902, 'Windows 11')");
                // Asset 904 (OLD-D) gets status 2, which the listing leaves out, even though its
                // last report, 2026-12-04, is the newest.
                site.Scalar("INSERT INTO tblDalteLorAsset (DalteLorAssetID, AssetID, DalteLorGroupID, Status, ComputerUnique, PartofDomain) VALUES " +
                    "('aaaaaaaa-0000-0000-0000-000000000001', 901, '11111111-1111-1111-1111-111111111111', 1, 'u1', 1), " +
                    "('aaaaaaaa-0000-0000-0000-000000000002', 902, '22222222-2222-2222-2222-222222222222', 0, 'u2', 1), " +
                    "('aaaaaaaa-0000-0000-0000-000000000003', 903, '11111111-1111-1111-1111-111111111111', 1, 'u3', 0), " +
                    "('aaaaaaaa-0000-0000-0000-000000000004', 904, '22222222-2222-2222-2222-222222222222', 2, 'u4', 1)");
            }
        }

        JObject List(string query)
        {
            // The call blocks on Result, so each request finishes before its assertions run.
            var answer = admin.GetAsync(site.BaseUrl + Json + "?" + query).Result;
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Reads the "Computer" field of each entry in the order the page returned them.
        /// </summary>
        static string[] Names(JObject list) => list["ReturnValue"]["Assets"].Select(a => (string)a["Computer"]).ToArray();

        [Fact]
        public void TheAgentAssetsAreListedOrderedFilteredAndPaged()
        {
            // Sort 6 with order desc goes by last report: PCXA on 12-03, then MAC-C on 12-02, then
            // PC_A on 12-01.
            var byLastReport = List("sort=6&order=desc");
            Assert.False((bool)byLastReport["Error"]);
            Assert.Equal(new[] { "PCXA", "MAC-C", "PC_A" }, Names(byLastReport));
            // The total is checked against the count of rows whose status is not 2, which is 3
            // here.
            Assert.Equal(Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblDalteLorAsset WHERE Status <> 2")), (int)byLastReport["ReturnValue"]["Total"]);
            var first = byLastReport["ReturnValue"]["Assets"][0];
            // The first entry also carries its group name, operating system caption and status,
            // taken from the other seeded tables.
            Assert.Equal("Remote", (string)first["DalteLorGroupName"]);
            Assert.Equal("Windows 11", (string)first["OScode"]);
            Assert.Equal(0, (int)first["Status"]);

            Assert.Equal(new[] { "PC_A", "MAC-C", "PCXA" }, Names(List("sort=4")));
            // Each sN parameter filters one column; s2=0 keeps only the asset with status 0.
            Assert.Equal(new[] { "PCXA" }, Names(List("s2=0")));
            Assert.Equal(new[] { "MAC-C" }, Names(List("s1=0&s2=1")));
            // PCXA is not returned, so the underscore in "pc_a" is matched as a literal character
            // rather than as a single-character wildcard. Case is still ignored.
            Assert.Equal(new[] { "PC_A" }, Names(List("s3=pc_a")));
            // Empty filters such as s4 and s8 are ignored, so only s3=PC narrows the list.
            Assert.Equal(new[] { "PC_A", "PCXA" }, Names(List("s3=PC&s4=&s8=")));

            // With two per page, the second page holds the third entry of the desc order, while
            // the total still counts all three matches.
            var secondPage = List("sort=6&order=desc&top=2&page=2");
            Assert.Equal(new[] { "PC_A" }, Names(secondPage));
            Assert.Equal(3, (int)secondPage["ReturnValue"]["Total"]);

            string page = admin.GetStringAsync(site.BaseUrl + "Scanning/Echo/Assets.aspx?s4=office").Result;
            // The HTML page filters by group name without regard to case; "office" matches the two
            // assets in the Office group.
            Assert.Contains("<span id=\"total\">2</span>", page);
            Assert.Contains("<td>MAC-C</td>", page);
            Assert.DoesNotContain("PCXA", page);
        }

        [Fact]
        public void TheLastReportFilterIsPagedOverItsMatches()
        {
            // The date filter keeps only PCXA, reported on 2026-12-03, and the total of 1 counts
            // the matches, not the whole list.
            var filtered = List("sort=6&order=asc&s6=2026-12-03&top=1&page=1");
            Assert.Equal(new[] { "PCXA" }, Names(filtered));
            Assert.Equal(1, (int)filtered["ReturnValue"]["Total"]);
        }

        [Fact]
        public void ASortOutsideTheListOrANonNumericStatusIsAnsweredWithTheErrorAndNoAssets()
        {
            // Sort column 99 does not exist and status "x" is not a number; both are answered with
            // HTTP 200 and an error flag rather than a failed request.
            foreach (string query in new[] { "sort=99", "s2=x" })
            {
                var answer = List(query);
                Assert.True((bool)answer["Error"]);
                Assert.False(string.IsNullOrEmpty((string)answer["Emsg"]));
                Assert.Empty(answer["ReturnValue"]["Assets"]);
                Assert.Equal(0, (int)answer["ReturnValue"]["Total"]);
            }
        }
    }
}
