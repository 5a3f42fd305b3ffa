using System;
using System.Net.Http;
using Xunit;

namespace Tests.Web
{
    /// <summary>Licence compliance through its pages as the administrator: licences, their orders and documents, tracking, the product key.</summary>
    public class LicenseTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;
        readonly HttpClient admin;

        public LicenseTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        string Post(string path, params string[] fields) => AssetConfigurationTests.Post(site, admin, path, fields);

        string Get(string path) => admin.GetStringAsync(site.BaseUrl + path).Result;

        long Count(string sql) => Convert.ToInt64(site.Scalar(sql));

        [Fact]
        public void AProductKeyIsRefusedByTheLicenceRulesAndNotStored()
        {
            const string page = "configuration/Licenses/LicenseSaveKey.aspx";
            Assert.Contains("name=\"licensekey\"", Get(page));
            string answer = Post(page, "licensekey", "ABCDE-FGHIJ-KLMNO-PQRST");
            Assert.Contains("\"Error\":true", answer);
            Assert.Contains("This is an invalid Key.", answer);
            Assert.Equal("", site.Scalar("SELECT Licensekey FROM tsysconfig"));
        }
    }
}
