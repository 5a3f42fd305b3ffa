/*
 * Drives the running site over HTTP as administrator and checks each effect in the database
 * through the fixture's Scalar queries. Assets are inserted directly in the shape the scanning
 * service stores them, then listed, edited, related, queued, exported and deleted through
 * AssetActions.aspx, editasset.aspx and asset.aspx. Pages are handled like a browser: the page is
 * fetched first and its __VIEWSTATE is posted back with name/value pairs, and redirects are
 * checked through their Location header. xUnit shares one SiteFixture, and so one database, across
 * all tests of the class. Each test therefore uses its own asset names, and reference rows are
 * inserted only when missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>The asset list, the asset actions and the asset pages through the running site, as administrator.</summary>
    public class AssetTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The action endpoint: every call picks its operation with the action query parameter and
        /// mostly answers JSON with Error, Emsg and ReturnValues.
        /// </summary>
        const string Actions = "AssetActions.aspx";
        /// <summary>
        /// The repository root, four folders above the test binaries; the wake-on-LAN test starts a
        /// stub script found under it.
        /// </summary>
        static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        readonly SiteFixture site;
        readonly HttpClient admin;

        /// <summary>
        /// The fixture is built once for the whole class, so rows added by one test stay visible to
        /// the others.
        /// </summary>
        public AssetTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Blocks on the task, and throws if the site answers with a status that is not a success.
        /// </summary>
        string Get(string url) => admin.GetStringAsync(site.BaseUrl + url).Result;

        /// <summary>
        /// Converts a single scalar result, such as a COUNT or an id, to an int for assertions.
        /// </summary>
        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        /// <summary>A scanned Windows asset in the default location, as the scanning service stores it.</summary>
        int AddAsset(string name, string domain = "LAB")
        {
            // LocationID -1 is the default location shown on the asset page. The MAC set here
            // comes back later in the wake-on-LAN packet. AssetUnique is domain\name\1, the same
            // key the checksums are computed from.
            site.Scalar("INSERT INTO tblAssets (Assettype, AssetUnique, AssetName, Domain, LocationID, IPAddress, Mac, Scanserver) VALUES (-1, @p0, @p1, @p2, " +
                "-1, '127.0.0.1', '00:11:22:33:44:55', 'SCANNER')", domain + "\\" + name + "\\1", name, domain);
            // Takes the largest id as the row just inserted, which holds only while nothing else
            // inserts into tblAssets in between.
            int id = Count("SELECT MAX(AssetID) FROM tblAssets");
            // Every asset added here also gets its tblAssetCustom row with state 1; the delete
            // test expects such rows to go with the asset.
            site.Scalar("INSERT INTO tblAssetCustom (AssetID, State, Lastchanged) VALUES (@p0, 1, datetime('now'))", id);
            return id;
        }

        /// <summary>Opens the page and posts its form back with these fields, as the browser does.</summary>
        HttpResponseMessage PostBack(string url, params string[] fields)
        {
            // The GET supplies the __VIEWSTATE that the POST must carry back for the page to
            // accept the form.
            string page = Get(url);
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("__VIEWSTATE", Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value)
            };
            // Fields come as name, value, name, value. A name may repeat, as the mass edit does
            // with fieldselect, and an odd count throws at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return admin.PostAsync(site.BaseUrl + url, new FormUrlEncodedContent(form)).Result;
        }

        string PostText(string url, params string[] fields)
        {
            var answer = PostBack(url, fields);
            // Only a 200 passes; on failure the message shows the status and any redirect target,
            // for example when the site sends the user to sign in.
            Assert.True(answer.StatusCode == HttpStatusCode.OK, url + ": " + answer.StatusCode + " " + answer.Headers.Location);
            return answer.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// For actions that answer a posted form with JSON.
        /// </summary>
        JObject PostJson(string url, params string[] fields) => JObject.Parse(PostText(url, fields));

        [Fact]
        public void TheAssetListShowsTheAssetsAndASearchNarrowsIt()
        {
            AddAsset("LISTPC1");
            AddAsset("LISTPC2");
            AddAsset("OTHERBOX");
            // Sorts by column 1 descending, takes the first page of 10, and appends the search
            // text to s1. The answer's Emsg holds the match count as a string, and column 2 of
            // each row holds the asset name.
            string list = Actions + "?action=getallassets&orderby=1&order=desc&top=10&page=1&s52=-1&s1=";
            var all = JObject.Parse(Get(list + "LISTPC"));
            Assert.False((bool)all["Error"], (string)all["Emsg"]);
            Assert.Equal("2", (string)all["Emsg"]);
            Assert.Equal("LISTPC2", (string)all["AddedRows"][0][2]);
            Assert.Equal("LISTPC1", (string)all["AddedRows"][1][2]);
            // A lower-case search finds OTHERBOX, so the search ignores case.
            var one = JObject.Parse(Get(list + "other"));
            Assert.Equal("1", (string)one["Emsg"]);
            Assert.Equal("OTHERBOX", (string)one["AddedRows"][0][2]);
            // The search text is matched as typed: _ is no wildcard.
            Assert.Equal("0", (string)JObject.Parse(Get(list + "LIST_C"))["Emsg"]);
        }

        [Fact]
        public void AnAssetIsAddedAndEditedThroughItsForm()
        {
            // The chksm field must equal Forms.Checksum of the new key domain\name\1, or the save
            // is refused. The value 1 for assetgroups links the new asset to group 1.
            var added = PostBack("editasset.aspx?new=1", "AssetName", "FORMPC", "Assettype", "-1", "domain", "LAB", "IPAddress", "10.0.0.5",
                "macaddress", "", "description", "made", "scanserver", "", "state", "1", "manufacturer", "Acme", "model", "M1", "serial", "S1",
                "location", "Hall", "contact", "Ann", "assetgroups", "1", "chksm", Forms.Checksum("LAB\\FORMPC\\1"));
            int asset = Count("SELECT AssetID FROM tblAssets WHERE AssetUnique = 'LAB\\FORMPC\\1'");
            // A successful create redirects to the new asset's page.
            Assert.Equal("/asset.aspx?AssetID=" + asset, added.Headers.Location.ToString());
            Assert.Equal("10000000005", site.Scalar("SELECT IPNumeric FROM tblAssets WHERE AssetID = @p0", asset).ToString());
            // Joins the fields with the SQL || operator, so one string checks three custom columns
            // at once.
            Assert.Equal("Acme M1 Hall", site.Scalar("SELECT Manufacturer || ' ' || Model || ' ' || Location FROM tblAssetCustom WHERE AssetID = @p0", asset));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssetGroupLink WHERE AssetGroupID = 1 AND AssetID = @p0", asset));

            string form = "editasset.aspx?AssetID=" + asset;
            Assert.Contains("value=\"FORMPC\"", Get(form));
            // The save takes the checksum that the asset check before it returns.
            var check = JObject.Parse(Get(Actions + "?action=checkAssetValidity&assetid=" + asset + "&assetType=-1&mac=&assetunique=" + WebUtility.UrlEncode("LAB\\FORMPC\\1")));
            string[] edit = { "assetid", asset.ToString(), "AssetName", "FORMPC", "Assettype", "-1", "domain", "LAB", "IPAddress", "10.0.0.6", "macaddress", "",
                "description", "changed", "scanserver", "", "state", "1", "manufacturer", "Acme", "model", "M2", "serial", "S1", "location", "Hall",
                "contact", "Ann", "chksm", (string)check["ReturnValues"]["Checksum"] };
            // A successful edit redirects back to the edit form.
            Assert.Equal("/" + form, PostBack(form, edit).Headers.Location.ToString());
            Assert.Equal("changed 10.0.0.6", site.Scalar("SELECT Description || ' ' || IPAddress FROM tblAssets WHERE AssetID = @p0", asset));
            Assert.Equal("M2", site.Scalar("SELECT Model FROM tblAssetCustom WHERE AssetID = @p0", asset));

            // A wrong checksum changes nothing; a second asset with the same key is refused.
            edit[edit.Length - 1] = "1";
            // edit[13] is the description value. With chksm set to "1" just above, the save is
            // refused, and the description stays "changed".
            edit[13] = "wrong";
            Assert.Contains("Invalid checksum", PostText(form, edit));
            Assert.Equal("changed", site.Scalar("SELECT Description FROM tblAssets WHERE AssetID = @p0", asset));
            // The refusal comes back as a 200 page carrying the message rather than a redirect, so
            // PostText can read it.
            Assert.Contains("AssetUnique already exists", PostText("editasset.aspx?new=1", "AssetName", "FORMPC", "Assettype", "-1", "domain", "LAB",
                "IPAddress", "", "macaddress", "", "chksm", Forms.Checksum("LAB\\FORMPC\\1")));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssets WHERE AssetName = 'FORMPC'"));
        }

        [Fact]
        public void AnEditThroughThePagesFormKeepsTheFieldsItDidNotChange()
        {
            int asset = AddAsset("KEEPPC");
            // These rows are inserted only when missing, because the database is shared. They let
            // the scan server and state select lists offer the values this asset holds.
            site.Scalar("INSERT INTO tsysASServers (Servername) SELECT 'SCANNER' WHERE NOT EXISTS (SELECT 1 FROM tsysASServers WHERE Servername = 'SCANNER')");
            site.Scalar("INSERT INTO tblState (State, Statename) SELECT 2, 'Stolen' WHERE NOT EXISTS (SELECT 1 FROM tblState WHERE State = 2)");
            site.Scalar("UPDATE tblAssets SET FQDN = 'keeppc.lab', AssetNameLock = 1 WHERE AssetID = @p0", asset);
            site.Scalar("UPDATE tblAssetCustom SET State = 2, BarCode = 'B1', Department = 'IT', Building = 'A', Branchoffice = 'North', OrderNumber = 'O1', " +
                "PurchaseDate = '2026-03-04 00:00:00', DNSName = 'keeppc', Custom1 = 'c1', Custom20 = 'c20', PreventCleanup = 1, SystemSKU = 'SKU1', LocationLock = 1 WHERE AssetID = @p0", asset);
            // Replays the edit form exactly as the page renders it, so fields the test leaves
            // alone go back with their shown values.
            string url = "editasset.aspx?AssetID=" + asset, page = Get(url);
            var form = new Dictionary<string, string>();
            // Like a browser, posts a checkbox as "on" only when checked and leaves it out
            // otherwise. Every other input posts its HTML-decoded value attribute.
            foreach (Match m in Regex.Matches(page, "<input [^>]*name=\"([^\"]*)\"[^>]*>"))
                if (!m.Value.Contains("type=\"checkbox\"") || m.Value.Contains(" checked"))
                    form[m.Groups[1].Value] = m.Value.Contains("type=\"checkbox\"") ? "on" : WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            // Singleline lets the option list span lines. A select posts its selected option's
            // value, or the option's text when it has no value attribute.
            foreach (Match m in Regex.Matches(page, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var selected = Regex.Match(m.Groups[2].Value, "<option(?: value=\"([^\"]*)\")? selected>([^<]*)<");
                if (selected.Success)
                    form[m.Groups[1].Value] = selected.Groups[1].Success ? selected.Groups[1].Value : selected.Groups[2].Value;
            }
            foreach (Match m in Regex.Matches(page, "<textarea name=\"([^\"]*)\">([^<]*)</textarea>"))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            form["description"] = "edited";
            // The form's own chksm is replaced by the checksum of the asset's key, so the save is
            // accepted.
            form["chksm"] = Forms.Checksum("LAB\\KEEPPC\\1");
            // A user relation's start-date field left empty keeps its date.
            site.Scalar("INSERT INTO tblAssetUserRelations (Username, Userdomain, AssetID, Type, StartDate) VALUES ('ann', 'lab', @p0, 1, '2026-02-01 00:00:00')", asset);
            // The relation is inserted after the page was read, so its start-date field is added
            // by hand as startdate plus the RelationID, and left empty.
            form["startdate" + Count("SELECT MAX(RelationID) FROM tblAssetUserRelations")] = "";
            // Flattens the dictionary into the name, value pairs that PostBack expects.
            Assert.Equal("/" + url, PostBack(url, form.SelectMany(f => new[] { f.Key, f.Value }).ToArray()).Headers.Location.ToString());
            // Only the description changes. FQDN, the name lock and the scan server, as well as
            // every custom field checked below, keep their stored values.
            Assert.Equal("edited|keeppc.lab|1|SCANNER", site.Scalar("SELECT Description || '|' || FQDN || '|' || AssetNameLock || '|' || Scanserver FROM tblAssets WHERE AssetID = @p0", asset));
            Assert.Equal("2|B1|IT|A|North|O1|2026-03-04|keeppc|c1|c20|1|SKU1|1", site.Scalar("SELECT State || '|' || BarCode || '|' || Department || '|' || Building || '|' || " +
                "Branchoffice || '|' || OrderNumber || '|' || date(PurchaseDate) || '|' || DNSName || '|' || Custom1 || '|' || Custom20 || '|' || PreventCleanup || '|' || " +
                "SystemSKU || '|' || LocationLock FROM tblAssetCustom WHERE AssetID = @p0", asset));
            Assert.Equal("2026-02-01", site.Scalar("SELECT date(StartDate) FROM tblAssetUserRelations WHERE AssetID = @p0", asset));
        }

        [Fact]
        public void TheAssetPageShowsTheAssetAndItsMenu()
        {
            int asset = AddAsset("PAGEPC");
            site.Scalar("INSERT INTO tblOperatingsystem (AssetID, Caption) VALUES (@p0, 'Microsoft Windows 11 Pro')", asset);
            site.Scalar("UPDATE tblAssets SET Memory = 8192, OScode = '10.0.22631' WHERE AssetID = @p0", asset);
            site.Scalar("INSERT INTO tblAssetComments (AssetID, Comment, AddedBy) VALUES (@p0, 'c', 'x')", asset);
            string page = Get("asset.aspx?AssetID=" + asset);
            // Line endings are normalised on both sides, so the title check holds whether the page
            // uses \r\n or \n.
            Assert.Contains("<title>\r\n\tPAGEPC\r\n</title>".Replace("\r\n", "\n"), page.Replace("\r\n", "\n"));
            Assert.Contains("<li class=\"seltext\"><a href=\"/asset.aspx?AssetID=" + asset + "\">", page);
            Assert.Contains(">Software</a>", page);
            // The one comment inserted above is counted, and no documents.
            Assert.Contains("Documents: 0, comments: 1", page);
            Assert.Contains("<tr><th>IP location</th><td>Default location</td></tr>", page);

            // An ESXi host reads its scanned VMware data: its guests and its cluster's datacenter.
            int host = AddAsset("ESXI1");
            // Makes the second asset type 18. The type row is added only when missing, so the page
            // can show the type.
            site.Scalar("UPDATE tblAssets SET Assettype = 18 WHERE AssetID = @p0", host);
            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon16) SELECT 18, 'VMware', 'vmware16.png' WHERE NOT EXISTS (SELECT 1 FROM tsysAssetTypes WHERE AssetType = 18)");
            site.Scalar("INSERT INTO tblVmwareDatacenters (VcenterID, Name) VALUES (1, 'DC1')");
            // Links the host to the newest datacenter. The guest row below points at the newest
            // tblVmwareInfo row, the one just inserted, and names the first asset as the guest.
            site.Scalar("INSERT INTO tblVmwareInfo (AssetID, HostName, DatacenterID) VALUES (@p0, 'esxi1', (SELECT MAX(DatacenterID) FROM tblVmwareDatacenters))", host);
            site.Scalar("INSERT INTO tblVmwareGuest (AssetID, HostID, Name) VALUES (@p0, (SELECT MAX(VmwareID) FROM tblVmwareInfo), 'PAGEPC')", asset);
            Assert.Contains(">ESXi server</a>", Get("asset.aspx?AssetID=" + host));
            Assert.Contains(">VMware Guest</a>", Get("asset.aspx?AssetID=" + asset));
        }

        [Fact]
        public void AnUnknownOrMergedAssetIsNotShown()
        {
            int asset = AddAsset("MERGEDPC");
            // Id 99990 belongs to no asset and is recorded as merged into the new one, so opening
            // it redirects there.
            site.Scalar("INSERT INTO tblAssetMergeLinks (OldAssetID, NewAssetID) VALUES (99990, @p0)", asset);
            Assert.Equal("/asset.aspx?AssetID=" + asset, admin.GetAsync(site.BaseUrl + "asset.aspx?AssetID=99990").Result.Headers.Location.ToString());
            var unknown = admin.GetAsync(site.BaseUrl + "asset.aspx?AssetID=99991").Result;
            Assert.Equal("/AssetNotFound.aspx", unknown.Headers.Location.ToString());
            // A non-numeric id is not turned into a not-found redirect; the page fails with a
            // server error.
            Assert.Equal(HttpStatusCode.InternalServerError, admin.GetAsync(site.BaseUrl + "asset.aspx?AssetID=x1").Result.StatusCode);
        }

        [Fact]
        public void ACommentIsAddedEditedAndDeleted()
        {
            int asset = AddAsset("COMMENTPC");
            // The comment text holds a newline and an ampersand, to show how they are stored and
            // echoed.
            var added = PostJson(Actions + "?action=addcomment&assetId=" + asset, "txtcomment", "First line\nsecond & third");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The echoed comment is HTML-encoded, and its newline becomes <br />.
            Assert.Equal("First line<br />second &amp; third", (string)added["ReturnValues"]["comment"]);
            int id = (int)added["ReturnValues"]["id"];
            // The author recorded for the comment is checked as the exact stored string.
            Assert.Equal("..\\Unauthenticated", site.Scalar("SELECT AddedBy FROM tblAssetComments WHERE CommentID = @p0", id));

            Assert.Contains("First line", Get(Actions + "?action=editcomment&commentId=" + id));
            var edited = PostJson(Actions + "?action=editcomment&commentId=" + id, "txtcomment", "Changed");
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            Assert.Equal("Changed", site.Scalar("SELECT Comment FROM tblAssetComments WHERE CommentID = @p0", id));
            // A 4001-character comment is refused with Error set.
            Assert.True((bool)PostJson(Actions + "?action=editcomment&commentId=" + id, "txtcomment", new string('x', 4001))["Error"]);

            // Deletion is a plain GET, and the test checks the row instead of the answer.
            Get(Actions + "?action=delcomment&commentId=" + id);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblAssetComments WHERE CommentID = @p0", id));
        }

        [Fact]
        public void ADocumentIsUploadedDownloadedAndDeleted()
        {
            int asset = AddAsset("DOCPC");
            string url = Actions + "?action=addDoc&assetId=" + asset;
            string page = Get(url);
            // The upload is a multipart post carrying the page's __VIEWSTATE, the document name
            // and the file under fileup.
            var file = new ByteArrayContent(Encoding.UTF8.GetBytes("the manual"));
            var upload = new MultipartFormDataContent
            {
                { new StringContent(Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value), "__VIEWSTATE" },
                { new StringContent("Manual"), "docname" },
                { file, "fileup", "manual.txt" }
            };
            string answer = admin.PostAsync(site.BaseUrl + url, upload).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("closeIframe", answer);
            // The stored name is the typed name plus the uploaded file's extension: Manual and
            // manual.txt give Manual.txt.
            string guid = (string)site.Scalar("SELECT Docguid FROM tblAssetDocs WHERE AssetID = @p0 AND Docname = 'Manual.txt'", asset);
            Assert.NotNull(guid);

            var download = admin.GetAsync(site.BaseUrl + Actions + "?action=getDoc&assetId=" + asset + "&docId=" + guid).Result;
            Assert.Equal("the manual", download.Content.ReadAsStringAsync().Result);
            // The download names the stored file in Content-Disposition.
            Assert.Contains("Manual.txt", download.Content.Headers.ContentDisposition.ToString());

            Get(Actions + "?action=delDoc&assetId=" + asset + "&docId=" + guid);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblAssetDocs WHERE AssetID = @p0", asset));
            // The file lived in the site's DOCS folder as guid_name, and the delete removes it
            // from disk as well as from tblAssetDocs.
            Assert.False(File.Exists(Path.Combine(site.Site, "DOCS", guid + "_Manual.txt")));
        }

        [Fact]
        public void AnAssetGetsARelationAGroupAndALocationOnAMap()
        {
            int parent = AddAsset("RELPARENT");
            int child = AddAsset("RELCHILD");
            // AddRelation(s) is a JSON map of the selected asset ids to names. With assetOrUser
            // set to 1, assetOrUserData is the parent asset id.
            Assert.Equal("ok", PostText(Actions + "?action=addrelation", "AddRelation(s)", "{\"" + child + "\":\"RELCHILD\"}", "typeSelect", "1",
                "startdate", "12/01/2026", "assetOrUser", "1", "assetOrUserData", parent.ToString(), "comments", "cable"));
            // The typed start date is read month first, as the stored date shows.
            Assert.Equal("2026-12-01", site.Scalar("SELECT date(StartDate) FROM tblAssetRelations WHERE ParentAssetID = @p0 AND ChildAssetID = @p1 AND Type = 1", parent, child));
            // Choosing a parent that is also among the selected assets is refused with this exact
            // message.
            Assert.Equal("Could not complete the action: the selected parent asset was found in the group of selected assets.",
                PostText(Actions + "?action=addrelation", "AddRelation(s)", "{\"" + parent + "\":\"x\"}", "typeSelect", "1", "startdate", "",
                    "assetOrUser", "1", "assetOrUserData", parent.ToString(), "comments", ""));

            // A relation without a start date starts today.
            Assert.Equal("ok", PostText(Actions + "?action=addrelation", "AddRelation(s)", "{\"" + child + "\":\"RELCHILD\"}", "typeSelect", "1",
                "startdate", "", "assetOrUser", "0", "assetOrUserData", "bob|||lab", "comments", ""));
            // With assetOrUser 0 the data names a user, and the relation lands in
            // tblAssetUserRelations instead.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), site.Scalar("SELECT date(StartDate) FROM tblAssetUserRelations WHERE AssetID = @p0 AND Username = 'bob'", child));

            PostBack(Actions + "?action=addtogroup", "AddToGroupSelect", "1", "AddToGroup", "{\"" + child + "\":\"RELCHILD\"}");
            // The second, identical request adds no second link, so repeated adds to a group are
            // ignored.
            PostBack(Actions + "?action=addtogroup", "AddToGroupSelect", "1", "AddToGroup", "{\"" + child + "\":\"RELCHILD\"}");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssetGroupLink WHERE AssetGroupID = 1 AND AssetID = @p0", child));

            // An assetid of -1 with a location name makes savemap create the location. Relations
            // places the -1 entry at 40;60, and relationsadd places the parent asset on it.
            var map = JObject.Parse(admin.PostAsync(site.BaseUrl + Actions + "?action=savemap", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "Relations", "{\"-1\":\"40;60\"}" }, { "delete", "[]" }, { "relationsadd", "-1|" + parent + ";" }, { "assetid", "-1" }, { "location", "Server room" }
            })).Result.Content.ReadAsStringAsync().Result);
            Assert.False((bool)map["Error"], (string)map["Emsg"]);
            // The new location is found as a type-66 asset named after the location.
            int room = Count("SELECT AssetID FROM tblAssets WHERE Assettype = 66 AND AssetName = 'Server room'");
            // Membership in a location is a type-14 relation from the location to the asset, with
            // the map position in posX and posY.
            Assert.Equal("40;60", site.Scalar("SELECT posX || ';' || posY FROM tblAssetRelations WHERE Type = 14 AND ParentAssetID = @p0 AND ChildAssetID = @p1", room, parent));

            var located = PostJson(Actions + "?action=addtolocation&assetid=" + child, "locationSelect", room.ToString());
            Assert.False((bool)located["Error"], (string)located["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssetRelations WHERE Type = 14 AND ParentAssetID = @p0 AND ChildAssetID = @p1", room, child));
            // Removing the location deletes every type-14 relation of the child.
            Get(Actions + "?action=removelocation&assetid=" + child);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblAssetRelations WHERE Type = 14 AND ChildAssetID = @p0", child));
        }

        [Fact]
        public void RescansAndWakeOnLanAreQueuedAndTheWakeOnLanPacketIsSent()
        {
            int asset = AddAsset("QUEUEPC");
            // AssetIDS maps each asset id to its scan server, and a rescan becomes a Type 2 queue
            // row for that server.
            Get(Actions + "?action=rescans&AssetIDS=" + WebUtility.UrlEncode("{\"" + asset + "\":\"SCANNER\"}"));
            Assert.Equal("SCANNER", site.Scalar("SELECT Servername FROM tsysscanqueue WHERE Type = 2 AND Scantarget = @p0", asset));

            // Port 0 lets the system pick a free loopback port. Writing it into wolport sends the
            // wake-on-LAN packet to this listener.
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                site.Scalar("UPDATE tsysconfig SET wolport = @p0", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
                Get(Actions + "?action=wol&AssetIDS=" + WebUtility.UrlEncode("{\"" + asset + "\":\"SCANNER\"}"));
                Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysscanqueue WHERE Type = 5 AND Scantarget = @p0", asset));

                // The stub script works through the queued Type 5 rows for server SCANNER in the
                // site's database and sends the packets.
                var sender = Process.Start(new ProcessStartInfo("python3", string.Join(" ", Path.Combine(Repo, "stubs", "ScanQueue", "wakeonlan.py"),
                    "--db", Path.Combine(site.Site, "App_Data", "ralvorix.sdf"), "--server", "SCANNER")) { UseShellExecute = false });
                Assert.True(sender.WaitForExit(60000));
                var received = listener.ReceiveAsync();
                Assert.True(received.Wait(30000));
                byte[] packet = received.Result.Buffer;
                // A magic packet is six 0xFF bytes followed by the MAC sixteen times: 6 + 16 × 6 =
                // 102 bytes, with the MAC that AddAsset stored.
                Assert.Equal(102, packet.Length);
                Assert.Equal("FFFFFFFFFFFF" + string.Concat(Enumerable.Repeat("001122334455", 16)), BitConverter.ToString(packet).Replace("-", ""));
            }
            // Sending consumes the wake-on-LAN rows, while the earlier rescan row is left in the
            // queue.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tsysscanqueue WHERE Type = 5"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tsysscanqueue WHERE Type = 2 AND Scantarget = @p0", asset));
        }

        [Fact]
        public void QrCodesNeedASerialWhenTheyShowIt()
        {
            int asset = AddAsset("QRPC");
            // The asset list is a JSON array of ids, and fields[5] is the typeselect value.
            string[] fields = { "Ok", "[\"" + asset + "\"]", "hostname", "assets.lab", "typeselect", "1", "ToAppend", "x", "orientation", "1",
                "papertype", "A4", "color", "black", "url", "" };
            var label = JArray.Parse(PostText(Actions + "?action=qrcodes", fields));
            // The answer is the label settings as an array of eight strings, compared as a whole.
            Assert.Equal(new[] { "1", "2", "x", "black", "A4", "", "", "" }, label.ToObject<string[]>());
            // With typeselect 3 the label needs a serial, and this asset has none.
            fields[5] = "3";
            Assert.Equal("No serial found.", (string)PostJson(Actions + "?action=qrcodes", fields)["Emsg"]);
        }

        [Fact]
        public void TheMassEditFormListsTheCustomFields()
        {
            // Renaming Custom03 in tsysCustomNames changes the label the mass-edit form shows,
            // while the field keeps its name.
            site.Scalar("UPDATE tsysCustomNames SET DisplayName = 'Rack' WHERE CustomName = 'Custom03'");
            string page = Get(Actions + "?action=assetfieldschange");
            Assert.Contains("<input type=\"checkbox\" name=\"fieldselect\" value=\"Custom03\" />Rack</label>", page);
            // Each field's new value is posted as xx followed by the field name.
            Assert.Contains("<input name=\"xxCustom03\" />", page);
        }

        [Fact]
        public void MassEditChangesTwoAssetsAndLocksTheField()
        {
            int a = AddAsset("MASS1");
            int b = AddAsset("MASS2");
            // fieldselect is repeated once per field to change. ChangeField(s) maps the selected
            // asset ids to names.
            var edited = PostJson(Actions + "?action=assetfieldschange", "fieldselect", "Location", "fieldselect", "Custom03",
                "ChangeField(s)", "{\"" + a + "\":\"MASS1\",\"" + b + "\":\"MASS2\"}", "xxLocation", "Floor 2", "xxCustom03", "R12");
            Assert.False((bool)edited["Error"], (string)edited["Emsg"]);
            // Editing Location also sets LocationLock. The Custom03 field is stored in column
            // Custom3.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tblAssetCustom WHERE Location = 'Floor 2' AND LocationLock = 1 AND Custom3 = 'R12' AND AssetID IN (@p0, @p1)", a, b));
        }

        [Fact]
        public void AnAssetIsDeletedWithItsRelationsAndItsAgentDisabled()
        {
            int asset = AddAsset("GONEPC");
            int other = AddAsset("STAYPC");
            site.Scalar("INSERT INTO tblAssetRelations (ParentAssetID, ChildAssetID, Type) VALUES (@p0, @p1, 1)", other, asset);
            const string agent = "bbbbbbbb-0000-0000-0000-000000000001";
            // An agent row bound to the asset, with Status 1 and ComputerUnique gone1, to see what
            // the delete does to it.
            site.Scalar("INSERT INTO tblDalteLorAsset (DalteLorAssetID, AssetID, Status, ComputerUnique, PartofDomain) VALUES (@p0, @p1, 1, 'gone1', 1)", agent, asset);
            var deleted = JObject.Parse(Get(Actions + "?action=delete&assetid=" + asset));
            Assert.False((bool)deleted["Error"], (string)deleted["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblAssets WHERE AssetID = @p0", asset));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM tblAssetRelations WHERE ChildAssetID = @p0", asset));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssets WHERE AssetID = @p0", other));
            // The delete writes one tblConfigLog entry naming the asset.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description LIKE '%GONEPC%'"));
            // The agent row is kept but unbound: AssetID becomes null and Status 0.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblDalteLorAsset WHERE DalteLorAssetID = @p0 AND Status = 0 AND AssetID IS NULL", agent));
            var agents = JObject.Parse(Get("Scanning/Echo/AssetsJson.aspx?s5=gone1"))["ReturnValue"]["Assets"];
            // Filtered with s5 set to the agent's ComputerUnique, the agent list holds exactly one
            // agent, with Status 0.
            Assert.Equal(new[] { 0 }, agents.Select(a => (int)a["Status"]).ToArray());
        }

        [Fact]
        public void AnAwsVpcAndAnEc2InstanceOpenOnTheirAssetPages()
        {
            // Both asset types are inserted without IP, MAC or scan server, and each page must
            // still open with a 200 and the asset name.
            foreach (int type in new[] { 76, 78 })
            {
                site.Scalar("INSERT INTO tblAssets (Assettype, AssetUnique, AssetName, Domain, LocationID) VALUES (@p0, @p1, 'cloud', 'AWS', -1)", type, "AWS\\cloud\\" + type);
                int asset = Count("SELECT MAX(AssetID) FROM tblAssets");
                site.Scalar("INSERT INTO tblAssetCustom (AssetID, State, Lastchanged) VALUES (@p0, 1, datetime('now'))", asset);
                var page = admin.GetAsync(site.BaseUrl + "asset.aspx?AssetID=" + asset).Result;
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Contains("cloud", page.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void ADeletedAssetTakesItsRowsAlongAndIsAddedBackWithItsMac()
        {
            string[] device = { "AssetName", "MACPC", "Assettype", "-1", "domain", "LAB", "IPAddress", "", "macaddress", "00:AA:BB:CC:DD:EE",
                "description", "", "scanserver", "", "state", "1", "manufacturer", "", "model", "", "serial", "", "location", "", "contact", "",
                "assetgroups", "1", "chksm", Forms.Checksum("LAB\\MACPC\\1") };
            // The new asset gets a MAC, which is stored in tblAssetMacAddress.
            PostBack("editasset.aspx?new=1", device);
            int asset = Count("SELECT AssetID FROM tblAssets WHERE AssetUnique = 'LAB\\MACPC\\1'");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblAssetMacAddress WHERE Mac = '00:AA:BB:CC:DD:EE' AND AssetID = @p0", asset));

            Assert.False((bool)JObject.Parse(Get(Actions + "?action=delete&assetid=" + asset))["Error"]);
            // The three counts are added in one query, so a 0 means the delete left no custom,
            // group-link or MAC row.
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT (SELECT COUNT(*) FROM tblAssetCustom WHERE AssetID = @p0) + " +
                "(SELECT COUNT(*) FROM tblAssetGroupLink WHERE AssetID = @p0) + (SELECT COUNT(*) FROM tblAssetMacAddress WHERE AssetID = @p0)", asset)));

            var back = PostBack("editasset.aspx?new=1", device);
            // Re-adding the same key and MAC must redirect to the new asset. Without a redirect
            // Location is null, and the comparison fails.
            Assert.Equal("/asset.aspx?AssetID=" + Count("SELECT AssetID FROM tblAssets WHERE AssetUnique = 'LAB\\MACPC\\1'"), back.Headers.Location?.ToString());
        }

        [Fact]
        public void TheAssetLimitAndUsersWithoutTheAssetRightAreRefused()
        {
            int limitpc = AddAsset("LIMITPC");
            // A disconnected SNMP MAC row that the unprivileged removeDisconnected call below must
            // leave in place.
            site.Scalar("INSERT INTO tblSNMPAssetMac (AssetID, AssetMacAddress, online) VALUES (@p0, '00:11:22:33:44:66', 0)", limitpc);
            // No licence key can be read here, so the unlicensed limit of no assets applies.
            Assert.True((bool)JObject.Parse(Get(Actions + "?action=aboveassetlimit"))["Error"]);

            // A second account without the asset right.
            site.AddAccount("LAB\\dave", "dave-pw");
            using (var user = site.NewClient())
            {
                Assert.Equal(HttpStatusCode.Found, site.SignIn(user, "LAB", "dave", "dave-pw").StatusCode);
                // The list request is answered with a redirect instead of data.
                var answer = user.GetAsync(site.BaseUrl + Actions + "?action=getallassets&orderby=1&order=asc&top=10&page=1&s52=-1").Result;
                Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
                int before = Count("SELECT COUNT(*) FROM tsysscanqueue");
                // The rescan request must queue nothing, so the queue count is compared before and
                // after.
                user.GetAsync(site.BaseUrl + Actions + "?action=rescans&AssetIDS=" + WebUtility.UrlEncode("{\"1\":\"SCANNER\"}")).Wait();
                Assert.Equal(before, Count("SELECT COUNT(*) FROM tsysscanqueue"));
                // The request is redirected, and the MAC row stays.
                Assert.Equal(HttpStatusCode.Found, user.GetAsync(site.BaseUrl + Actions + "?action=removeDisconnected&assetid=" + limitpc).Result.StatusCode);
                Assert.Equal(1, Count("SELECT COUNT(*) FROM tblSNMPAssetMac WHERE AssetID = @p0", limitpc));
            }
        }
    }
}
