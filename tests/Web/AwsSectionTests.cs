/*
 * Checks the AWS asset pages and the controller behind them against one fixed set of stored rows.
 * The rows are an EC2 instance (asset 501, AwsInstanceId 11) in container 7 (asset 502), with two
 * volumes, one interface, one security group with one permission and IP range, and two subnets.
 * AwsRows.Statements is shared by both test classes. The site tests run it once against the
 * running site's database and then fetch pages as administrator, counting licence notices. The
 * controller tests append it to the AWS tables cut from schema.sql, build a fresh database for
 * every test, and inspect the object graph that each flag combination loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using GARTATRO;
using GARTATRO.Controllers.Aws;
using GARTATRO.DAL;
using GARTATRO.Models.AWS;
using Xunit;

namespace Tests.Web
{
    /// <summary>Rows of an EC2 instance (asset 501) in its VPC (asset 502), as the AWS scan stores them.</summary>
    static class AwsRows
    {
        /// <summary>
        /// Parent rows come before the rows that point at their ids: container 7, then instance 11,
        /// group 3 before its link and permission 4, permission 4 before its IP range, subnet 9
        /// before its IPv6 block. The assertions rely on these fixed ids. vol-1 is 8589934592 bytes
        /// (8 GiB) and encrypted, vol-2 is 1 GiB and not encrypted, and subnet-1 alone is default
        /// for its zone.
        /// </summary>
        public static readonly string[] Statements =
        {
            "INSERT INTO tblAWSContainer (AwsContainerId, AssetId) VALUES (7, 502)",
            "INSERT INTO tblAWSInstance (AwsInstanceId, AssetId, AwsContainerId, Name, InstanceId, Region, State, LastChanged) VALUES (11, 501, 7, 'web', 'i-0abc', 'eu-west-1', 'running', '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSVolume (AwsInstanceId, VolumeId, Size, VolumeType, Encrypted, LastChanged) VALUES (11, 'vol-1', 8589934592, 'gp3', 1, '2026-01-02 03:04:05'), (11, 'vol-2', 1073741824, 'io1', 0, '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSNetworkInterface (AwsInstanceId, NetworkInterfaceId, PrivateIpAddress, SourceDestCheck, AttachTime, LastChanged) VALUES (11, 'eni-1', '10.0.0.5', 1, '2026-01-02 03:04:05', '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSSecurityGroup (AwsSecurityGroupId, AwsContainerId, GroupId, Name, LastChanged) VALUES (3, 7, 'sg-1', 'web-sg', '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSInstanceSecurityGroup (AwsInstanceId, AwsSecurityGroupId) VALUES (11, 3)",
            "INSERT INTO tblAWSSecurityGroupPermission (AwsSecurityGroupPermissionId, AwsSecurityGroupId, FromPort, ToPort, IpProtocol, LastChanged) VALUES (4, 3, 443, 443, 'tcp', '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSSecurityGroupPermissionIpRange (AwsSecurityGroupPermissionId, CidrIp, Decription, LastChanged) VALUES (4, '0.0.0.0/0', 'anyone', '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSSubnet (AwsSubnetId, AwsContainerId, SubnetId, CidrBlock, DefaultForAz, LastChanged) VALUES (9, 7, 'subnet-1', '10.0.0.0/24', 1, '2026-01-02 03:04:05'), (10, 7, 'subnet-2', '10.0.1.0/24', 0, '2026-01-02 03:04:05')",
            "INSERT INTO tblAWSSubnetIpv6CidrBlock (AwsSubnetId, Ipv6CidrBlock, State, LastChanged) VALUES (9, '2001:db8::/64', 'associated', '2026-01-02 03:04:05')"
        };
    }

    /// <summary>The AWS asset sections through the running site, as administrator. The site has no licence key, so the code's unlicensed rule applies: no access to features.</summary>
    public class AwsSectionTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Relative path appended straight to site.BaseUrl by Get.
        /// </summary>
        const string Sections = "Asset/Aws/SummarySections/";
        readonly SiteFixture site;
        readonly HttpClient admin;

        /// <summary>
        /// xUnit builds a new instance for every test while SiteFixture is shared across the class,
        /// so this runs before each test.
        /// </summary>
        public AwsSectionTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // The instance row for asset 501 marks the seed as already written, so a later test in
            // the class does not insert duplicate rows.
            if (Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblAWSInstance WHERE AssetId = 501")) == 0)
                foreach (string sql in AwsRows.Statements)
                    site.Scalar(sql);
        }

        /// <summary>
        /// Blocks on the request with .Result; url is relative and is concatenated to BaseUrl as
        /// given.
        /// </summary>
        HttpResponseMessage Get(string url) => admin.GetAsync(site.BaseUrl + url).Result;

        /// <summary>
        /// Counts the licence-notice sentences for feature 19, with its parentheses escaped for the
        /// regex; for example, a page where three sections are refused gives 3.
        /// </summary>
        static int Notices(string page) => Regex.Matches(page, "not included in your licence \\(feature 19\\)").Count;

        [Fact]
        public void InstanceSectionsShowTheFeatureNoticeInPlaceOfTheStoredRows()
        {
            // Instance page for asset 501; its three section headings must still render even
            // though each body is replaced by the notice.
            var answer = Get(Sections + "AwsEc2Instance.aspx?assetId=501");
            string page = answer.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Contains("<strong>Interfaces</strong>", page);
            Assert.Contains("<strong>Volumes</strong>", page);
            Assert.Contains("<strong>Security groups</strong>", page);
            Assert.Equal(3, Notices(page));
            // Neither stored volume nor interface ids may leak into the refused sections.
            Assert.DoesNotContain("vol-1", page);
            Assert.DoesNotContain("eni-1", page);
            // The refusal only hides data: both volume rows for instance 11 are still in the
            // database.
            Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblAWSVolume WHERE AwsInstanceId = 11")));
        }

        [Fact]
        public void VpcSectionsShowTheFeatureNoticeForEachStoredSet()
        {
            // VPC page for the container asset 502; each of its three sets gets its own notice.
            string page = Get(Sections + "AwsEc2VPC.aspx?assetId=502").Content.ReadAsStringAsync().Result;

            Assert.Contains("<strong>Subnets</strong>", page);
            Assert.Contains("<strong>Security groups</strong>", page);
            Assert.Contains("<strong>Instances</strong>", page);
            Assert.Equal(3, Notices(page));
            Assert.DoesNotContain("subnet-1", page);
            // The unlicensed page is expected to carry no toggleAllBtn.
            Assert.DoesNotContain("toggleAllBtn", page);
        }

        [Fact]
        public void HardwarePageOpensFromTheAssetMenuAndShowsOnlyTheNetworkUnlicensed()
        {
            // The hardware page needs a real asset row, so asset 501 and its type are created
            // once, on the first run of this test.
            if (Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblAssets WHERE AssetID = 501")) == 0)
            {
                // INSERT ... SELECT ... WHERE NOT EXISTS adds asset type 78 only if no row with
                // that type already exists.
                site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon16) SELECT 78, 'AWS EC2 instance', 'aws_instance16.png' WHERE NOT EXISTS (SELECT 1 FROM tsysAssetTypes WHERE AssetType = 78)");
                // The C# escapes make the stored AssetUnique AWS\web\1.
                site.Scalar("INSERT INTO tblAssets (AssetID, Assettype, AssetUnique, AssetName, Domain, LocationID, Scanserver) VALUES (501, 78, 'AWS\\web\\1', 'web', 'AWS', -1, 'SCANNER')");
                site.Scalar("INSERT INTO tblAssetCustom (AssetID, State, Lastchanged) VALUES (501, 1, datetime('now'))");
                // Gives eni-1 a MAC so the network section has one to show at the later assertion;
                // this runs only in the branch that creates the asset.
                site.Scalar("UPDATE tblAWSNetworkInterface SET MacAddress = '0A:1B:2C:3D:4E:5F' WHERE NetworkInterfaceId = 'eni-1'");
            }
            // Kept HTML-encoded (&amp;) because the menu assertions match the href text literally;
            // requests decode it first, so "&amp;subdet=" becomes "&subdet=".
            const string Page = "hardwareawsinstance.aspx?AssetID=501&amp;maindet=awsinstance&amp;cfgname=aws&amp;subdet=";
            string menu = Get("asset.aspx?AssetID=501").Content.ReadAsStringAsync().Result;
            // The menu links the main instance view with long=1 and the Volumes section with
            // long=0.
            Assert.Contains("href=\"/" + Page + "AwsInstance&amp;long=1\"", menu);
            Assert.Contains("<a href=\"/" + Page + "AWSVolumes&amp;long=0\">Volumes</a>", menu);

            // The network section is the one part of the hardware page that is not gated by the
            // licence.
            var network = Get(WebUtility.HtmlDecode(Page) + "AWSNetwork&long=0");
            string shown = network.Content.ReadAsStringAsync().Result;
            Assert.Equal(HttpStatusCode.OK, network.StatusCode);
            Assert.Contains("<strong>Network Interfaces</strong>", shown);
            Assert.Contains(">10.0.0.5</td>", shown);
            Assert.Contains(">0A:1B:2C:3D:4E:5F</td>", shown);
            // No notice at all on the network section, while its private IP and MAC are shown in
            // table cells.
            Assert.Equal(0, Notices(shown));

            // Every other subdet must give exactly one notice and none of the stored values: the
            // state "running", vol-1 or web-sg.
            foreach (string section in new[] { "AWSInstance&long=1", "AWSVolumes&long=0", "AWSSecurityGroups&long=0" })
            {
                string refused = Get(WebUtility.HtmlDecode(Page) + section).Content.ReadAsStringAsync().Result;
                Assert.Equal(1, Notices(refused));
                Assert.DoesNotContain("running", refused);
                Assert.DoesNotContain("vol-1", refused);
                Assert.DoesNotContain("web-sg", refused);
            }
            // The gated sections leave the stored instance untouched.
            Assert.Equal("i-0abc", site.Scalar("SELECT InstanceId FROM tblAWSInstance WHERE AssetId = 501"));

            // An unknown asset id gives 302 to /AssetNotFound.aspx; asserting Found depends on the
            // administrator client returning the redirect instead of following it.
            var unknown = Get("hardwareawsinstance.aspx?AssetID=99991&maindet=awsinstance&subdet=AWSNetwork&long=0");
            Assert.Equal(HttpStatusCode.Found, unknown.StatusCode);
            Assert.Equal("/AssetNotFound.aspx", unknown.Headers.Location.ToString());
        }

        [Fact]
        public void UnknownOrMalformedAssetIdsAreRefused()
        {
            // Unknown numeric ids on Volumes and Interfaces, and the non-numeric id "x" on
            // SecurityGroups, all end in a server error.
            Assert.Equal(HttpStatusCode.InternalServerError, Get(Sections + "Volumes.aspx?assetId=999").StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Get(Sections + "Interfaces.aspx?assetId=999").StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Get(Sections + "SecurityGroups.aspx?assetId=x").StatusCode);

            // The VPC section handles an unknown asset differently: 200 with a body that is empty
            // after trimming whitespace. This matches the empty container the controller returns
            // for asset 999.
            var vpc = Get(Sections + "AwsEc2VPC.aspx?assetId=999");
            Assert.Equal(HttpStatusCode.OK, vpc.StatusCode);
            Assert.Equal("", vpc.Content.ReadAsStringAsync().Result.Trim());
        }
    }

    /// <summary>What the AWS sections read: the controller over the stored rows, on a fresh database from schema.sql's AWS tables.</summary>
    [Collection("Web DB")]
    public class AwsControllerTests
    {
        /// <summary>
        /// Built once per test instance; the tests expect it to read the database the constructor
        /// rebuilds.
        /// </summary>
        readonly AwsController controller = new AwsController(new AwsRepository());

        /// <summary>
        /// Runs before every test, so each test starts from the same fresh rows. The "Web DB"
        /// collection keeps xUnit from running these tests in parallel with the other classes in
        /// that collection.
        /// </summary>
        public AwsControllerTests()
        {
            // Four levels up from the test output directory to the web project's schema file; this
            // depends on the build output layout.
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/App_Data/schema.sql"));
            // Line comments are removed first, then the text is split on ';' and each statement
            // trimmed. Only statements beginning CREATE TABLE tblAWS or ALTER TABLE tblAWS are
            // kept: "CREATE TABLE tblAWSVolume (...)" is kept, "CREATE TABLE tblAssets (...)" is
            // dropped. The match is case-sensitive.
            var tables = Regex.Replace(schema, "--[^\n]*", "").Split(';').Select(s => s.Trim()).Where(s => Regex.IsMatch(s, "^(CREATE|ALTER) TABLE tblAWS"));
            // Schema statements go ahead of the seed rows so the tables exist before the inserts.
            WebDb.Fresh(tables.Concat(AwsRows.Statements).ToArray());
        }

        [Fact]
        public void InstanceComesWithTheExtrasAskedFor()
        {
            // Nine flags choose which related sets are loaded; all true gives the whole graph, all
            // false only the instance itself.
            AwsInstance full = controller.GetAwsInstanceAndExtrasByAwsAssetId(501, true, true, true, true, true, true, true, true, true);
            AwsInstance bare = controller.GetAwsInstanceAndExtrasByAwsAssetId(501, false, false, false, false, false, false, false, false, false);

            Assert.Equal("i-0abc", full.InstanceId);
            // Volumes come back in vol-1, vol-2 order with Encrypted and the 64-bit Size mapped
            // from the stored columns.
            Assert.Equal(new[] { "vol-1", "vol-2" }, full.AwsVolumes.Select(v => v.VolumeId));
            Assert.True(full.AwsVolumes[0].Encrypted);
            Assert.Equal(8589934592L, full.AwsVolumes[0].Size);
            Assert.Equal("10.0.0.5", full.AwsNetworkInterfaces.Single().PrivateIpAddress);
            var group = full.AwsInstanceSecurityGroups.Single().AwsSecurityGroups.Single();
            Assert.Equal("web-sg", group.Name);
            Assert.Equal("anyone", group.AwsSecurityGroupPermissions.Single().AwsSecurityGroupPermissionIpRanges.Single().Decription);
            Assert.Equal(2, full.AwsContainer.AwsSubnets.Count);
            Assert.Equal("2001:db8::/64", full.AwsContainer.AwsSubnets.Single(s => s.SubnetId == "subnet-1").AwsSubnetIpv6CidrBlocks.Single().Ipv6CidrBlock);

            // With every flag off, the collections are empty rather than null, but AwsContainer is
            // null.
            Assert.Empty(bare.AwsVolumes);
            Assert.Empty(bare.AwsInstanceSecurityGroups);
            Assert.Null(bare.AwsContainer);

            // As hardwareawsinstance.aspx asks: the security groups with their permissions and IP ranges only.
            AwsInstance groups = controller.GetAwsInstanceAndExtrasByAwsAssetId(501, true, false, false, false, false, false, false, false, true);
            // Only the first and ninth flags are set here, and the volume and interface
            // collections stay empty, so those sets hang on other flags.
            Assert.Equal("0.0.0.0/0", groups.AwsInstanceSecurityGroups.Single().AwsSecurityGroups.Single().AwsSecurityGroupPermissions.Single()
                .AwsSecurityGroupPermissionIpRanges.Single().CidrIp);
            Assert.Empty(groups.AwsVolumes);
            Assert.Empty(groups.AwsNetworkInterfaces);
        }

        [Fact]
        public void VpcComesWithItsSubnetsGroupsAndInstances()
        {
            // The container variant takes eleven flags; all true loads subnets, groups and
            // instances with their own extras.
            AwsContainer vpc = controller.GetAwsContainerByAssetId(502, true, true, true, true, true, true, true, true, true, true, true);

            Assert.Equal(new[] { "subnet-1", "subnet-2" }, vpc.AwsSubnets.Select(s => s.SubnetId));
            Assert.True(vpc.AwsSubnets[0].DefaultForAz);
            // subnet-2 has no IPv6 block and comes back with an empty list, not null.
            Assert.Empty(vpc.AwsSubnets[1].AwsSubnetIpv6CidrBlocks);
            Assert.Equal(443, vpc.AwsSecurityGroups.Single().AwsSecurityGroupPermissions.Single().FromPort);
            // Instances under the container carry their volumes too, two for instance 11.
            Assert.Equal(2, vpc.AwsInstances.Single().AwsVolumes.Count);
            // This lookup takes the container id 7, not the asset id 502.
            Assert.Equal(11, controller.GetAwsContainerByAwsContainerId(7, true).AwsInstances.Single().AwsInstanceId);
        }

        [Fact]
        public void UnknownAssetsGiveNoInstanceAndAnEmptyContainer()
        {
            // An unknown asset gives a null instance, and an unknown container id gives a null
            // container.
            Assert.Null(controller.GetAwsInstanceAndExtrasByAwsAssetId(999, true, true, true, true, true, true, true, true, true));
            Assert.Null(controller.GetAwsContainerByAwsContainerId(999, true));
            // By asset id, an unknown asset still gives a container object, with AwsContainerId 0
            // and empty sets, so callers must test the id rather than null.
            AwsContainer none = controller.GetAwsContainerByAssetId(999, true, true, true, true, true, true, true, true, true, true, true);
            Assert.Equal(0, none.AwsContainerId);
            Assert.Empty(none.AwsSubnets);
            Assert.Empty(none.AwsInstances);
        }
    }
}
