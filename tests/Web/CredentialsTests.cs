/*
 * Drives the scanning-credential pages of a running site through one signed-in administrator
 * client from the class fixture, and checks each effect directly in the site's database with
 * site.Scalar. Action posts form fields to credentialsactions.aspx, with the action name and any
 * extra query in one string, and parses the JSON reply whose Error and Emsg fields the tests read.
 * All tests share the database, so each one uses its own credential names and IP ranges.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The scanning credentials through Scanning/Credentials and configuration/Credentials/SelectCredential.aspx,
    /// as the administrator: added (the password stored encoded), mapped to a target, chosen, unmapped and deleted.
    /// </summary>
    public class CredentialsTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;
        readonly HttpClient admin;

        public CredentialsTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Blocks on the async call with .Result, so each helper returns only after the site has
        /// answered.
        /// </summary>
        string Get(string url) => admin.GetStringAsync(site.BaseUrl + url).Result;

        JObject Action(string query, params KeyValuePair<string, string>[] fields)
        {
            // The query argument is appended raw after action=, so callers add parameters such as
            // &to= and &toid= to it themselves.
            var answer = admin.PostAsync(site.BaseUrl + "Scanning/Credentials/credentialsactions.aspx?action=" + query, new FormUrlEncodedContent(fields)).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        static KeyValuePair<string, string> F(string name, string value) => new KeyValuePair<string, string>(name, value);

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        [Fact]
        public void ACredentialIsAddedEncodedMappedToATargetChosenAndDeletedOnceUnmapped()
        {
            var added = Action("addcredential", F("credname", "lab-admin"), F("username", "LAB\\admin"), F("password", "Pl4in-Secret"), F("credtype", "1"));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The new row must carry a KeyHash. The next two checks show the Password column holds
            // neither the plain text nor any text containing it.
            int credId = Count("SELECT CredID FROM tsysCredentials WHERE Credname = 'lab-admin' AND CredType = 1 AND KeyHash IS NOT NULL");
            Assert.NotEqual("Pl4in-Secret", site.Scalar("SELECT Password FROM tsysCredentials WHERE CredID = @p0", credId));
            Assert.DoesNotContain("Pl4in-Secret", (string)site.Scalar("SELECT Password FROM tsysCredentials WHERE CredID = @p0", credId));

            site.Scalar("INSERT INTO tsysIPScanRanges (Servername, Ipstart, Ipend) VALUES ('CRED1', '10.7.0.1', '10.7.0.9')");
            int rangeId = Count("SELECT IprangeID FROM tsysIPScanRanges WHERE Ipstart = '10.7.0.1'");
            // selected[] carries the chosen credential ids, and to= and toid= name the target. The
            // mapping row written for an IP range is checked with MappingType 3.
            Assert.False((bool)Action("addcred&to=IPRange&toid=" + rangeId, F("selected[]", credId.ToString()))["Error"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE MappingType = 3 AND TargetId = @p0 AND CredID = @p1", rangeId, credId));

            Assert.Contains("<td>lab-admin</td><td>LAB\\admin</td><td>1</td>", Get("Scanning/Credentials/CurrentCredentials.aspx"));
            Assert.Contains("<td>IPRange</td><td>" + rangeId + "</td><td>1</td><td>lab-admin</td>", Get("Scanning/Credentials/CredentialsMappings.aspx"));
            Assert.Contains("<span>lab-admin</span>", Get("configuration/Credentials/SelectCredential.aspx?type=ipr&id=" + rangeId));

            // While the mapping row exists, the delete is refused with this message and the
            // credential row stays.
            var refused = Action("deletecredential", F("credid", credId.ToString()));
            Assert.Equal("This credential is still mapped to a scanning target.", (string)refused["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysCredentials WHERE CredID = @p0", credId));

            // Removing the range's mappings first lets the same delete succeed, and it leaves no
            // mapping rows for the credential.
            Action("delmapping&to=IPRange&toid=" + rangeId);
            Assert.False((bool)Action("deletecredential", F("credid", credId.ToString()))["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentials WHERE CredID = @p0", credId));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE CredID = @p0", credId));
        }

        [Fact]
        public void SelectCredentialMapsTheChosenCredentialAndTheStartPageChangesAndDeletesIt()
        {
            Assert.False((bool)Action("addcredential", F("credname", "range-admin"), F("username", "LAB\\admin"), F("password", "pw"), F("credtype", "1"))["Error"]);
            string credId = Count("SELECT CredID FROM tsysCredentials WHERE Credname = 'range-admin'").ToString();
            site.Scalar("INSERT INTO tsysIPScanRanges (Servername, Ipstart, Ipend) VALUES ('CRED2', '10.8.0.1', '10.8.0.9')");
            int rangeId = Count("SELECT IprangeID FROM tsysIPScanRanges WHERE Ipstart = '10.8.0.1'");

            string select = Get("configuration/Credentials/SelectCredential.aspx?type=ipr&id=" + rangeId);
            Assert.Contains("<li id=\"" + credId + "\"", select);
            // The select page's own script does the posting. The test takes the first $.post URL
            // from it, decodes HTML entities such as &amp;, and resolves it against the base
            // address so that a relative URL lands under the site.
            string post = WebUtility.HtmlDecode(Regex.Match(select, "\\$\\.post\\(\"([^\"]*)\"").Groups[1].Value);
            var mapped = admin.PostAsync(new Uri(new Uri(site.BaseUrl), post), new FormUrlEncodedContent(new[] { F("selected[]", credId) })).Result;
            Assert.False((bool)JObject.Parse(mapped.Content.ReadAsStringAsync().Result)["Error"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysCredentialMapping WHERE MappingType = 3 AND TargetId = @p0 AND CredID = @p1", rangeId, credId));

            string start = site.BaseUrl + "Scanning/Credentials/Default.aspx";
            Assert.False((bool)JObject.Parse(Forms.Submit(admin, start, Forms.Of(Get("Scanning/Credentials/Default.aspx"), "action=editcredential",
                "credid", credId, "credname", "range-admin2", "username", "LAB\\other")))["Error"]);
            Assert.Equal("LAB\\other", site.Scalar("SELECT Username FROM tsysCredentials WHERE Credname = 'range-admin2'"));
            // to=ipr is accepted here as well as to=IPRange. The mapping must go before the delete
            // below, or the delete is refused.
            Action("delmapping&to=ipr&toid=" + rangeId);
            Assert.False((bool)JObject.Parse(Forms.Submit(admin, start, Forms.Of(Get("Scanning/Credentials/Default.aspx"), "action=deletecredential", "credid", credId)))["Error"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysCredentials WHERE CredID = @p0", credId));
        }

        [Fact]
        public void ACredentialWithoutANameOrWithATakenNameIsRefused()
        {
            // A name made only of spaces counts as empty.
            var empty = Action("addcredential", F("credname", "  "), F("username", "u"), F("password", "p"), F("credtype", "1"));
            Assert.Equal("Please enter a name for the credential.", (string)empty["Emsg"]);

            Assert.False((bool)Action("addcredential", F("credname", "snmp-ro"), F("username", ""), F("password", "public"), F("credtype", "2"))["Error"]);
            // The upper-case name clashes with the stored lower-case one, so names are compared
            // without regard to case and only the first row is kept. Type 2 credentials are
            // accepted with an empty username.
            var taken = Action("addcredential", F("credname", "SNMP-RO"), F("username", ""), F("password", "x"), F("credtype", "2"));
            Assert.Equal("This credential name is already in use.", (string)taken["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysCredentials WHERE Credname = 'snmp-ro'"));
        }
    }
}
