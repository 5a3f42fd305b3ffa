/*
 * Drives the licence pages of the running site as the administrator and checks each action by
 * reading the database through the fixture. Each test posts or gets an action of
 * LicenseActions.aspx, LicenseTracking.aspx or LicenseSaveKey.aspx, then counts or reads rows with
 * site.Scalar. Ids read back this way feed the later steps of the same test. The fixture and its
 * database are shared by every test of the class, so a count over a whole table holds only while
 * no other test leaves rows in it.
 */
using System;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests.Web
{
    /// <summary>Licence compliance through its pages as the administrator: licences, their orders and documents, tracking, the product key.</summary>
    public class LicenseTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Every licence action is chosen by the action query parameter on this one page.
        /// </summary>
        const string Page = "configuration/Licenses/LicenseActions.aspx";
        readonly SiteFixture site;
        readonly HttpClient admin;

        public LicenseTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Hands the alternating name and value strings to AssetConfigurationTests.Post, together
        /// with this fixture and client, and returns the answer text.
        /// </summary>
        string Post(string path, params string[] fields) => AssetConfigurationTests.Post(site, admin, path, fields);

        string Get(string path) => admin.GetStringAsync(site.BaseUrl + path).Result;

        /// <summary>
        /// Converts the fixture's scalar to long; used both for COUNT(*) results and for reading
        /// back the id of a row just added.
        /// </summary>
        long Count(string sql, params object[] values) => Convert.ToInt64(site.Scalar(sql, values));

        [Fact]
        public void ASoftwareLicenceGetsAnOrderAndADocumentThatDownloadsBackAndIsDeletedWithIt()
        {
            // selected is a JSON array of [name, version] pairs; with id -1 and to=licenses, the
            // answer must carry "Error":false.
            Assert.Contains("\"Error\":false", Post(Page + "?action=addsoftware", "id", "-1", "to", "licenses", "selected", "[[\"Acrobat Reader\",\"11.0\"]]"));
            long id = Count("SELECT LicenseidID FROM tblLicenses WHERE softwareName = 'Acrobat Reader'");
            // The version from the pair lands in a sublicence row of the new licence.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblSublicenses WHERE LicenseidID = @p0 AND softwareVersion = '11.0'", id));
            // Posting the same name and version again is refused with this message instead of
            // adding a second row.
            Assert.Contains("the same software was already added to a license",
                Post(Page + "?action=addsoftware", "id", "-1", "to", "licenses", "selected", "[[\"Acrobat Reader\",\"11.0\"]]"));

            Assert.Contains("\"Error\":false", Post(Page + "?action=addorder", "id", id.ToString(), "to", "licenses", "Orderdate", "12/1/2026",
                "Ordernumber", "PO-7", "Nrlicenses", "5", "Priceperlicense", "12.50", "Licensekey", "K-1", "Comments", "first"));
            // The posted 12.50 compares equal to 12.5, and the month/day/year order date comes
            // back as that day at midnight, so both were parsed before they were stored.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblSublicensesOrders WHERE LicenseidID = @p0 AND Nrlicenses = 5 AND Priceperlicense = 12.5 AND Orderdate = '2026-12-01 00:00:00'", id));
            Assert.Contains("Invalid order date.", Post(Page + "?action=addorder", "id", id.ToString(), "to", "licenses", "Orderdate", "someday", "Nrlicenses", "1", "Priceperlicense", "1"));
            Assert.Contains("The price cannot be negative.", Post(Page + "?action=addorder", "id", id.ToString(), "to", "licenses", "Orderdate", "12/1/2026", "Nrlicenses", "1", "Priceperlicense", "-3"));
            // Counted over the whole table: after the two refused orders, one with a date that
            // does not parse and one with a price below zero, the good order is still the only
            // row.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblSublicensesOrders"));

            // docname "contract" with the upload scan.txt is looked up below as contract.txt: the
            // uploaded file's extension is added to the given name.
            var form = new MultipartFormDataContent { { new StringContent(""), "__EVENTTARGET" }, { new StringContent(id.ToString()), "id" },
                { new StringContent("licenses"), "to" }, { new StringContent("contract"), "docname" }, { new StringContent("signed"), "doccomment" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("the contract")), "fileupload", "scan.txt" } };
            Assert.Contains("\"Error\":false", admin.PostAsync(site.BaseUrl + Page + "?action=adddoc", form).Result.Content.ReadAsStringAsync().Result);
            // Doclink is the handle that getdocs lists and that getdocfile takes as its id.
            string link = (string)site.Scalar("SELECT Doclink FROM tblSublicenseDocs WHERE LicenseidID = @p0 AND Docname = 'contract.txt' AND Comments = 'signed'", id);
            Assert.Contains(link, Get(Page + "?action=getdocs&id=" + id));
            Assert.Equal("the contract", Get(Page + "?action=getdocfile&id=" + link));

            // A single GET deletes the licence together with its sublicences, orders and
            // documents.
            Get(Page + "?action=dellicense&LicenseidID=" + id);
            // The four whole-table counts must add up to zero.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tblLicenses") + Count("SELECT COUNT(*) FROM tblSublicenses") + Count("SELECT COUNT(*) FROM tblSublicensesOrders") + Count("SELECT COUNT(*) FROM tblSublicenseDocs"));
        }

        [Fact]
        public void AnOsAndASqlServerLicenceAreAddedAndShownInTheTrackingLists()
        {
            Assert.Contains("\"Error\":false", Post(Page + "?action=addos", "id", "-1", "selected", "[\"Debian 12\"]"));
            // The join proves that the OS name is written both to the licence row and to its
            // sublicence row.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblOsLicenses l JOIN tblOssubLicenses s ON s.OSLicenseidID = l.OSLicenseidID WHERE l.OS = 'Debian 12' AND s.OS = 'Debian 12'"));
            Assert.Contains("the same OS was already added to a license", Post(Page + "?action=addos", "id", "-1", "selected", "[\"Debian 12\"]"));

            Assert.Contains("\"Error\":false", Post(Page + "?action=addsqllicense", "selected", "SQL Server 2019 Standard"));
            long sql = Count("SELECT LicenseID FROM tblSqlLicenses WHERE Name = 'SQL Server 2019 Standard' AND LicenseType = 1");
            // With to=sql and type=server, the same addorder action writes into
            // tblSqlLicensesServerOrders.
            Assert.Contains("\"Error\":false", Post(Page + "?action=addorder", "id", sql.ToString(), "to", "sql", "type", "server", "Orderdate", "3/15/2026",
                "Ordernumber", "PO-9", "Nrlicenses", "2", "Priceperlicense", "900"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblSqlLicensesServerOrders WHERE LicenseID = @p0 AND Nrlicenses = 2", sql));

            string tracking = Get("configuration/Licenses/LicenseTracking.aspx");
            Assert.Contains("<td>Debian 12</td>", tracking);
            Assert.Contains("<td>SQL Server 2019 Standard</td>", tracking);
        }

        [Fact]
        public void ThePagesFormsAddServersToASqlServerLicenceAndDeleteThemAndEachKindOfLicence()
        {
            string url = site.BaseUrl + Page;
            // Each call downloads the actions page again, picks the form found by the marker text,
            // applies the name and value changes, and submits the form to the page URL.
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(Get(Page), marker, changes));
            site.Scalar("INSERT INTO tblLicenses (softwareName) VALUES (@p0)", "Visio");
            site.Scalar("INSERT INTO tblOsLicenses (OS) VALUES (@p0)", "Windows 11 Pro");
            site.Scalar("INSERT INTO tblSqlLicenses (Name, LicenseType) VALUES (@p0, 1)", "SQL Server 2022 Standard");
            long sql = Count("SELECT LicenseID FROM tblSqlLicenses WHERE Name = @p0", "SQL Server 2022 Standard");
            // The selected triple of version, edition and asset name is stored as one server row
            // named "2022 Standard" with AssetName DB1, and is found below by those values.
            Assert.Contains("\"Error\":false", submit("action=addsqlserver", new[] { "", "LicenseActions.aspx?action=addsqlserver", "id", sql.ToString(), "selected", "[[\"2022\",\"Standard\",\"DB1\"]]" }));
            long server = Count("SELECT SubServerID FROM tblSqlSubServers WHERE LicenseID = @p0 AND Name = @p1 AND AssetName = @p2", sql, "2022 Standard", "DB1");
            // The server is deleted before the licence it belongs to. After that, each remaining
            // kind is deleted by its own id field through its own form.
            submit("action=delsqlserver", new[] { "SubServerID", server.ToString() });
            submit("action=delsqllicense", new[] { "LicenseID", sql.ToString() });
            submit("action=deloslicense", new[] { "LicenseidID", Count("SELECT OSLicenseidID FROM tblOsLicenses WHERE OS = @p0", "Windows 11 Pro").ToString() });
            submit("action=dellicense", new[] { "LicenseidID", Count("SELECT LicenseidID FROM tblLicenses WHERE softwareName = @p0", "Visio").ToString() });
            // Each count is narrowed to the rows this test added, so a zero sum shows that all
            // four deletes worked.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tblSqlSubServers WHERE SubServerID = @p0", server) + Count("SELECT COUNT(*) FROM tblSqlLicenses WHERE LicenseID = @p0", sql)
                + Count("SELECT COUNT(*) FROM tblOsLicenses WHERE OS = @p0", "Windows 11 Pro") + Count("SELECT COUNT(*) FROM tblLicenses WHERE softwareName = @p0", "Visio"));

            // The answer echoes the new software as name, publisher, version, which is not the
            // order in which the fields were posted.
            Assert.Contains("[\"Visio\",\"Microsoft\",\"2021\"]", submit("action=addnewsoftlicense", new[] { "name", "Visio", "version", "2021", "publisher", "Microsoft" }));
            Assert.Contains("[\"Windows 11 Pro\"]", submit("action=addnewos", new[] { "addOS", "Windows 11 Pro" }));
        }

        [Fact]
        public void AProductKeyIsRefusedByTheLicenceRulesAndNotStored()
        {
            const string page = "configuration/Licenses/LicenseSaveKey.aspx";
            Assert.Contains("name=\"licensekey\"", Get(page));
            string answer = Post(page, "licensekey", "ABCDE-FGHIJ-KLMNO-PQRST");
            Assert.Contains("\"Error\":true", answer);
            Assert.Contains("This is an invalid Key.", answer);
            // The configured key still reads as the empty string, so the refused key was not
            // written.
            Assert.Equal("", site.Scalar("SELECT Licensekey FROM tsysconfig"));
        }
    }
}
