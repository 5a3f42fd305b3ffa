/*
 * Drives the report pages of a running site over HTTP and checks both the HTML or JSON answers and
 * the database rows read back through site.Scalar. Tests that need rows call AddAssets with a
 * negative asset type of their own, so the shared fixture's database gives each test a separate
 * set of report rows. Grid fetches the JSON grid, by GET or, with a filter, by a form POST. Cells
 * pulls one column out of that grid with the tags stripped, and Save posts the editor's save
 * action and parses its JSON answer. Every test uses the administrator client, except the last
 * part of the refusal test, which signs in a freshly added account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>Reports through the running site: the viewer, its JSON grid, the report editor and saving a report.</summary>
    public class ReportTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The one fixture xUnit shares across every test in this class, so the database state
        /// persists from test to test.
        /// </summary>
        readonly SiteFixture site;

        public ReportTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>Three active assets of a type of their own, so that each test has its own report rows.</summary>
        Dictionary<string, long> AddAssets(int type)
        {
            // The type name is "Type" followed by the negated type, so a type of -2 gives "Type2".
            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon10) VALUES (@p0, @p1, 'windows.png')", type, "Type" + -type);
            // Maps each asset's AssetUnique to the AssetID it received, so a test can pick one
            // asset out by name.
            var ids = new Dictionary<string, long>();
            // The names and addresses are chosen so that orderings differ: by full name the order
            // is A\zeta, B\PC9, LAB\pc10, but by the part after the backslash it is pc10, PC9,
            // zeta. As text the addresses sort .10, .100, .9, but as numbers they sort .9, .10,
            // .100.
            foreach (var asset in new[] { new[] { "LAB\\pc10", "10.0.0.10" }, new[] { "B\\PC9", "10.0.0.9" }, new[] { "A\\zeta", "10.0.0.100" } })
            {
                // @p1 is used twice, so AssetUnique and AssetName both hold the domain-qualified
                // name.
                site.Scalar("INSERT INTO tblAssets (Assettype, AssetUnique, AssetName, IPAddress, Lastseen) VALUES (@p0, @p1, @p1, @p2, '2026-12-01 10:00:00')", type, asset[0], asset[1]);
                // Relies on the row just inserted having the largest AssetID, because no id is
                // returned by the INSERT.
                ids[asset[0]] = Convert.ToInt64(site.Scalar("SELECT MAX(AssetID) FROM tblAssets"));
                // State 1 is what makes the asset active, so it appears in the report.
                site.Scalar("INSERT INTO tblAssetCustom (AssetID, State) VALUES (@p0, 1)", ids[asset[0]]);
            }
            return ids;
        }

        /// <summary>
        /// With a filter such as "AssetName=PC", the text is split at '=' into one form field named
        /// AssetName with the value PC and posted. Without a filter the grid is fetched by GET.
        /// Only the first two parts of the split are used.
        /// </summary>
        JObject Grid(HttpClient client, string query, string filter = null)
        {
            string url = site.BaseUrl + "Report/reportjson.aspx?" + query;
            var answer = filter == null ? client.GetAsync(url).Result
                : client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { { filter.Split('=')[0], filter.Split('=')[1] } })).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        static string[] Cells(JObject grid, string column)
        {
            // Finds the column's position among the grid's Columns, and the column must be present
            // there.
            int i = grid["Columns"].Select(c => (string)c).ToList().IndexOf(column);
            // Removes every HTML tag, so a link cell such as "<a ...>PC9</a>" compares as plain
            // "PC9".
            return grid["AddedRows"].Select(r => Regex.Replace((string)r[i], "<[^>]*>", "")).ToArray();
        }

        /// <summary>
        /// An empty det asks for a new report. Passing the det of a saved report changes that
        /// report and returns the same det. The answer carries Error, Emsg and ReturnValues.
        /// </summary>
        static JObject Save(HttpClient client, SiteFixture site, string title, string query, string det = "")
        {
            var form = new Dictionary<string, string> { { "action", "savereport" }, { "title", title }, { "query", query }, { "det", det } };
            return JObject.Parse(client.PostAsync(site.BaseUrl + "configuration/Report/EditReportActions.aspx", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void AReportOpensWithItsParameterAndTitle()
        {
            using (var client = site.Administrator())
            {
                // The @devicetype query parameter is passed to the report as its parameter.
                string page = client.GetStringAsync(site.BaseUrl + "Report/report.aspx?det=Web50getdevicebytype&title=All+Type5+assets&@devicetype=-5").Result;
                Assert.Contains("<h1 id=\"reporttitle\">All Type5 assets</h1>", page);
                // The page embeds the grid's URL with '@' encoded as %40 and with the paging
                // defaults top=100 and page=1 appended.
                Assert.Contains("reportjson.aspx?det=Web50getdevicebytype&title=All+Type5+assets&%40devicetype=-5&top=100&page=1", page);
                // A product object is read-only: no link to the editor.
                Assert.DoesNotContain("editlink", page);
                // The page shows the number that this count query returns, followed by " assets.".
                Assert.Contains(site.Scalar("SELECT COUNT(AssetID) FROM tblAssets WHERE Assettype <> 208") + " assets.", page);
            }
        }

        [Fact]
        public void GridRowsAreFilteredOrderedByIPAndByAssetNameAndPaged()
        {
            AddAssets(-2);
            using (var client = site.Administrator())
            {
                string report = "det=Web50getdevicebytype&%40devicetype=-2";
                var byIp = Grid(client, report + "&top=10&page=1&orderby=IPAddress&order=asc");
                // Emsg carries the total row count as text, not an error message.
                Assert.Equal("3", (string)byIp["Emsg"]);
                Assert.Equal(new[] { "10.0.0.9", "10.0.0.10", "10.0.0.100" }, Cells(byIp, "IPAddress"));
                Assert.Equal(new[] { "10.0.0.100", "10.0.0.10", "10.0.0.9" }, Cells(Grid(client, report + "&top=10&page=1&orderby=IPAddress&order=desc"), "IPAddress"));

                // Asset names order by the part after the backslash, whatever the case.
                Assert.Equal(new[] { "pc10", "PC9", "zeta" }, Cells(Grid(client, report + "&top=10&page=1&orderby=AssetName&order=asc"), "AssetName"));
                // With two rows per page, page 2 holds only the third row in name order. Emsg
                // still reports all 3 rows.
                var second = Grid(client, report + "&top=2&page=2&orderby=AssetName&order=asc");
                Assert.Equal("3", (string)second["Emsg"]);
                Assert.Equal(new[] { "zeta" }, Cells(second, "AssetName"));

                // The posted filter matches "PC" regardless of case, so it keeps pc10 and PC9 and
                // drops zeta, and the total falls to 2.
                var filtered = Grid(client, report + "&top=10&page=1&orderby=AssetName&order=asc", "AssetName=PC");
                Assert.Equal("2", (string)filtered["Emsg"]);
                Assert.Equal(new[] { "pc10", "PC9" }, Cells(filtered, "AssetName"));
            }
            // The grid only reads data: the three assets are still there after every request.
            Assert.Equal(3, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblAssets WHERE Assettype = -2")));
        }

        [Fact]
        public void AnAssetNameCellLinksToItsAssetWithTheNameAfterTheDomain()
        {
            long id = AddAssets(-3)["B\\PC9"];
            using (var client = site.Administrator())
            {
                var grid = Grid(client, "det=Web50getdevicebytype&%40devicetype=-3&top=10&page=1&orderby=AssetName&order=asc");
                int column = grid["Columns"].Select(c => (string)c).ToList().IndexOf("AssetName");
                // Row 1 is PC9 because, in name order after the backslash, it comes between pc10
                // and zeta. The cell links by AssetID and shows only the name after the domain.
                Assert.Equal($"<a href='/asset.aspx?AssetID={id}' class='popup' rel='{id}'>PC9</a>", (string)grid["AddedRows"][1][column]);
            }
            // Only the displayed name drops the domain; the stored name keeps it.
            Assert.Equal("B\\PC9", site.Scalar("SELECT AssetName FROM tblAssets WHERE AssetID = @p0", id));
        }

        [Fact]
        public void AReportBuiltInTheEditorIsSavedThenOpenedAndChanged()
        {
            AddAssets(-4);
            using (var client = site.Administrator())
            {
                string editor = client.GetStringAsync(site.BaseUrl + "configuration/Report/EditReport.aspx").Result;
                // The editor lists each table with its columns, and tsysconfig is not among them.
                Assert.Contains("<li>tblAssets: AssetID, Assettype, AssetUnique, AssetName, IPAddress, Lastseen, Lasttried", editor);
                Assert.DoesNotContain("<li>tsysconfig", editor);

                var saved = Save(client, site, "Type4 assets", "Select tblAssets.AssetID, tblAssets.AssetName From tblAssets Where tblAssets.Assettype = -4");
                Assert.False((bool)saved["Error"], (string)saved["Emsg"]);
                string det = (string)saved["ReturnValues"]["Det"];
                // A saved report gets a det made of "web50rep" and 32 lowercase hex digits.
                Assert.Matches("^web50rep[0-9a-f]{32}$", det);
                // tsysreports finds a report by its det, stored in Reportquery.
                Assert.Equal("Type4 assets", site.Scalar("SELECT Reporttitle FROM tsysreports WHERE Reportquery = @p0", det));
                // The stored query has its leading "Select" replaced with "SELECT TOP 1000000 "
                // (note the double space).
                Assert.Equal("SELECT TOP 1000000  tblAssets.AssetID, tblAssets.AssetName From tblAssets Where tblAssets.Assettype = -4",
                    site.Scalar("SELECT query FROM tsysDBObjects WHERE DBobjName = @p0", det));

                string page = client.GetStringAsync(site.BaseUrl + "Report/report.aspx?det=" + det).Result;
                Assert.Contains("<h1 id=\"reporttitle\">Type4 assets</h1>", page);
                // Unlike the product object in the first test, a saved report links to its editor.
                Assert.Contains("configuration/Report/EditReport.aspx?det=" + det, page);
                Assert.Equal(new[] { "pc10", "PC9", "zeta" }, Cells(Grid(client, "det=" + det + "&top=10&page=1&orderby=AssetName&order=asc"), "AssetName"));
                // After the grid has been opened, tsysreports holds the row total of 3 for this
                // report.
                Assert.Equal(3, Convert.ToInt32(site.Scalar("SELECT Total FROM tsysreports WHERE Reportquery = @p0", det)));

                // Passing the det makes this an update of the same report, not a new one.
                var changed = Save(client, site, "Type4 names", "Select AssetName From tblAssets Where Assettype = -4", det);
                Assert.False((bool)changed["Error"], (string)changed["Emsg"]);
                Assert.Equal(det, (string)changed["ReturnValues"]["Det"]);
                Assert.Equal("Type4 names", site.Scalar("SELECT Reporttitle FROM tsysreports WHERE Reportquery = @p0", det));
                editor = client.GetStringAsync(site.BaseUrl + "configuration/Report/EditReport.aspx?det=" + det).Result;
                Assert.Contains("name=\"title\" value=\"Type4 names\"", editor);
                // The editor shows the stored query, with its added TOP, as the textarea's text.
                Assert.Contains(">SELECT TOP 1000000  AssetName From tblAssets Where Assettype = -4</textarea>", editor);
            }
        }

        [Fact]
        public void UnknownReportsBadQueriesOutsidersAndUsersWithoutTheRightAreRefused()
        {
            using (var client = site.Administrator())
            {
                // An unknown det gives Error and an empty AddedRows array.
                var unknown = Grid(client, "det=web50nosuchreport&top=10&page=1");
                Assert.True((bool)unknown["Error"]);
                Assert.Empty(unknown["AddedRows"]);

                // Kept so the end of this block can show that no refused save added a report.
                object before = site.Scalar("SELECT COUNT(*) FROM tsysreports");
                Assert.Equal("Title not filled in.", (string)Save(client, site, "", "Select AssetName From tblAssets")["Emsg"]);
                // A query naming a missing column is refused with Error.
                Assert.True((bool)Save(client, site, "Broken", "Select NoSuchColumn From tblAssets")["Error"]);
                // A second statement that changes data is refused even though the first statement
                // only selects.
                Assert.Equal("This report contains a statement that changes the database. Reports may only select data.",
                    (string)Save(client, site, "Two", "Select AssetName From tblAssets; DELETE FROM tsysreports")["Emsg"]);

                // Limits site access to the LAB\ReportAdmins group, after which the administrator
                // client gets the refusal text below.
                site.Scalar("UPDATE tsysconfig SET WebsiteAccess = 'LAB\\ReportAdmins'");
                // The finally block restores open access even if the assertion fails, so the other
                // tests sharing the fixture are not shut out.
                try
                {
                    var form = new Dictionary<string, string> { { "action", "savereport" }, { "title", "Outsider" }, { "query", "Select AssetName From tblAssets" } };
                    var refused = client.PostAsync(site.BaseUrl + "configuration/Report/EditReportActions.aspx", new FormUrlEncodedContent(form)).Result;
                    Assert.Contains("You do not have access to this website.", refused.Content.ReadAsStringAsync().Result);
                }
                finally
                {
                    site.Scalar("UPDATE tsysconfig SET WebsiteAccess = NULL");
                }
                // None of the refused saves, including the one refused for site access, left a row
                // behind.
                Assert.Equal(before, site.Scalar("SELECT COUNT(*) FROM tsysreports"));
            }

            // This account is not given the right to edit reports.
            site.AddAccount("LAB\\reader", "reader-pw");
            using (var client = site.NewClient())
            {
                // A successful sign-in answers with a redirect (302 Found).
                Assert.Equal(HttpStatusCode.Found, site.SignIn(client, "LAB", "reader", "reader-pw").StatusCode);
                var editor = client.GetAsync(site.BaseUrl + "configuration/Report/EditReport.aspx").Result;
                // The editor redirects a user without the right to default.aspx.
                Assert.Equal(HttpStatusCode.Found, editor.StatusCode);
                Assert.EndsWith("/default.aspx", editor.Headers.Location.ToString());
                var form = new Dictionary<string, string> { { "action", "savereport" }, { "title", "Reader's" }, { "query", "Select AssetName From tblAssets" } };
                // A direct save post by the same user is redirected in the same way.
                Assert.Equal(HttpStatusCode.Found, client.PostAsync(site.BaseUrl + "configuration/Report/EditReportActions.aspx", new FormUrlEncodedContent(form)).Result.StatusCode);
            }
            // The redirected save stored nothing under the reader's title.
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tsysreports WHERE Reporttitle = 'Reader''s'")));
        }
    }
}
