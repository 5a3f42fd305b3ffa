/*
 * Drives the configuration pages for product keys, relation types, asset types with SNMP mappings,
 * asset page options, asset groups and IP locations, signed in as the administrator. Some tests
 * post hand-built forms with an empty __EVENTTARGET and a checksum of the joined values. Others
 * fetch a page's HTML and submit one of its own forms through Forms, with some fields changed.
 * Each test checks the page's answer and then reads the database, and often the change log, to
 * confirm what the handler stored or removed. All tests share one fixture database, so rows they
 * seed are named to keep clear of each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// Product keys, relation types, asset types with their SNMP mapping, asset page options and asset
    /// groups with IP locations, through their configuration pages as the administrator.
    /// </summary>
    public class AssetConfigurationTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;
        readonly HttpClient admin;

        public AssetConfigurationTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>The pages' checksum of the posted values joined (Forms.Checksum).</summary>
        internal static string Checksum(params string[] values)
        {
            // The values are joined with no separator, in the order the page expects, before the
            // checksum is taken.
            return Forms.Checksum(string.Concat(values));
        }

        /// <summary>Posts a form of the page as its postback (the handlers act on a postback only).</summary>
        internal static string Post(SiteFixture site, HttpClient client, string path, params string[] fields)
        {
            // An empty __EVENTTARGET is always sent first so the page treats the request as a
            // postback.
            var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("__EVENTTARGET", "") };
            // Fields come in name/value pairs, so the array must have an even length; an odd one
            // fails on the missing value.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return client.PostAsync(site.BaseUrl + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        string Post(string path, params string[] fields) => Post(site, admin, path, fields);

        string Get(string path) => admin.GetStringAsync(site.BaseUrl + path).Result;

        /// <summary>
        /// Scalar results come back as whatever type the database returns, so they are converted to
        /// long for comparison.
        /// </summary>
        long Count(string sql, params object[] values) => Convert.ToInt64(site.Scalar(sql, values));

        [Fact]
        public void AProductKeySearchEntryIsAddedOnceWithItsChecksumAndDeleted()
        {
            const string page = "configuration/ProductKeys/ProductKeysActions.aspx";
            string[] key = { "Product", "Visio", "Regkey", "HKLM\\SOFTWARE\\Visio", "value", "DigitalProductId", "Type", "1", "Enabled", "on" };
            // The checksum covers the product, registry key and value, not the type or the enabled
            // flag.
            string added = Post(page + "?action=actproductkeyadd", key.Concat(new[] { "chksm", Checksum("Visio", "HKLM\\SOFTWARE\\Visio", "DigitalProductId") }).ToArray());
            Assert.Contains("\"Error\":false", added);
            // The stored row shows the posted type as SerialID 1, "on" as enabled, and Variations
            // defaulting to 0.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Product = 'Visio' AND SerialID = 1 AND Enabled = 1 AND Variations = 0"));
            Assert.Contains("HKLM\\SOFTWARE\\Visio", Get(page));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = 'Added product key: ''Visio''. (Scanned product keys)'"));

            // Posting the same entry again is refused with a message rather than adding a second
            // row.
            Assert.Contains("This Productname already exists!", Post(page + "?action=actproductkeyadd", key.Concat(new[] { "chksm", Checksum("Visio", "HKLM\\SOFTWARE\\Visio", "DigitalProductId") }).ToArray()));
            // A wrong checksum ("1") stores nothing, which the next count confirms.
            Post(page + "?action=actproductkeyadd", "Product", "Project", "Regkey", "HKLM\\P", "value", "Id", "Type", "1", "chksm", "1");
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Product = 'Project'"));

            Get(page + "?action=delTsysSerials&Product=Visio");
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Product = 'Visio'"));
        }

        [Fact]
        public void AProductKeyIsChangedDisabledAndDeletedThroughThePagesForms()
        {
            string url = site.BaseUrl + "configuration/ProductKeys/ProductKeysActions.aspx";
            site.Scalar("INSERT INTO TsysSerials (Product, Regkey, Value, SerialID) VALUES (@p0, @p1, @p2, 1)", "Acrobat", "HKLM\\A", "Id");
            // Fetches the page again on every call, so each submission starts from the page's
            // current HTML after the earlier changes.
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, marker, changes));
            Assert.Contains("\"Error\":false", submit("action=editTsysSerials", new[] { "Product", "Acrobat", "Regkey", "HKLM\\Adobe", "TValue", "Serial" }));
            // SerialID is changed to 2 through its own form, and the next form switches Variations
            // on.
            submit("action=SELECTeditTsysSerials", new[] { "Product", "Acrobat", "SerialID", "2" });
            submit("select name=\"Variations\"", new[] { "Product", "Acrobat" });
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Product = @p0 AND Regkey = @p1 AND Value = @p2 AND SerialID = 2 AND Variations = 1", "Acrobat", "HKLM\\Adobe", "Serial"));
            // Disabling all leaves no enabled row in the table; the next form then enables Acrobat
            // alone.
            submit("action=toggleAll", new[] { "enable", "false" });
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Enabled = 1"));
            submit("select name=\"Enabled\"", new[] { "Product", "Acrobat" });
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Enabled = 1 AND Product = @p0", "Acrobat"));
            submit("action=delTsysSerials", new[] { "Product", "Acrobat" });
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TsysSerials WHERE Product = @p0", "Acrobat"));
        }

        [Fact]
        public void ARelationTypeIsAddedFrom200AndAStandardOneStaysLocked()
        {
            const string page = "configuration/RelationalMapping/RelationalMappingActions.aspx";
            string added = Post(page + "?action=addrelationtype", "name", "Backs up", "reversename", "Backed up by", "icon10", "b10.png", "icon16", "b16.png",
                "chksm", Checksum("Backs up", "Backed up by", "b10.png", "b16.png"));
            Assert.Contains("\"Error\":false", added);
            // The first custom relation type gets ID 200, and Standard is 0.
            Assert.Equal(200L, Count("SELECT RelationTypeID FROM tsysAssetRelationTypes WHERE Name = 'Backs up' AND ReverseName = 'Backed up by' AND Standard = 0"));
            Assert.Contains("Backed up by", Get("configuration/RelationalMapping/RelationalMapping.aspx"));

            // Relation type 1 is a standard one: the rename to "Linked" is refused and the name
            // stays "Connected to".
            Assert.Contains("This item is locked!!!", Get(page + "?action=relationtypestable&RelationType=1&RelationTypename=Linked"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetRelationTypes WHERE RelationTypeID = 1 AND Name = 'Connected to'"));

            site.Scalar("INSERT INTO tblAssetRelations (Type) VALUES (200)");
            // One asset relation still uses type 200, so deletion is refused until that row is
            // removed.
            Assert.Contains("There is still 1 asset using this relation type.", Get(page + "?action=removerelationtype&RelationType=200"));
            site.Scalar("DELETE FROM tblAssetRelations WHERE Type = 200");
            Assert.Contains("\"Error\":false", Get(page + "?action=removerelationtype&RelationType=200"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysAssetRelationTypes WHERE RelationTypeID = 200"));
        }

        [Fact]
        public void ARelationTypeIsChangedAndDeletedThroughThePagesForms()
        {
            string url = site.BaseUrl + "configuration/RelationalMapping/RelationalMappingActions.aspx";
            // Type 201 is seeded with the same text as its name and its reverse name, and is not
            // standard, so it can be edited.
            site.Scalar("INSERT INTO tsysAssetRelationTypes (RelationTypeID, Name, ReverseName, Standard) VALUES (201, @p0, @p0, 0)", "Hosts");
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, marker, changes));
            Assert.Contains("\"Error\":false", submit("action=relationtypestable", new[] { "RelationType", "201", "RelationTypename", "Runs on",
                "RelationTypenameReverse", "Runs", "RelationTypeIcon10", "r10.png", "RelationTypeIcon16", "r16.png" }));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetRelationTypes WHERE RelationTypeID = 201 AND Name = @p0 AND ReverseName = @p1 AND RelationTypeIcon10 = @p2 AND RelationTypeIcon16 = @p3",
                "Runs on", "Runs", "r10.png", "r16.png"));
            Assert.Contains("\"Error\":false", submit("action=removerelationtype", new[] { "RelationType", "201", "relationtypename", "Runs on" }));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysAssetRelationTypes WHERE RelationTypeID = 201"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = @p0", "Deleted relation type: 'Runs on'. (Relation types)"));
        }

        [Fact]
        public void AnAssetTypeIsChangedAndDeletedAndAnOidMappingDeletedThroughThePagesForms()
        {
            string url = site.BaseUrl + "configuration/AssetMapping/AssetMappingActions.aspx";
            // The asset type and an OID mapping to it are seeded in one statement, so the mapping
            // can be removed before the type.
            site.Scalar("INSERT INTO tsysAssetTypes (AssetType, AssetTypename) VALUES (950, @p0); INSERT INTO tsysOIDlookup (OID, Itemtype, Model) VALUES (@p1, 950, @p2)",
                "Scanner", "1.3.6.1.4.1.1602.4.7", "Canon");
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, marker, changes));
            Assert.Contains("\"Error\":false", submit("action=edittsysassettypes", new[] { "AssetType", "950", "AssetTypename", "Document scanner",
                "AssetTypeIcon10", "s10.png", "AssetTypeIcon16", "s16.png", "AssetTypeIcon48", "s48.png" }));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetTypes WHERE AssetType = 950 AND AssetTypename = @p0 AND AssetTypeIcon10 = @p1 AND AssetTypeIcon16 = @p2 AND AssetTypeIcon48 = @p3",
                "Document scanner", "s10.png", "s16.png", "s48.png"));
            // The built-in type -1 cannot be renamed; it keeps the name "Windows".
            Assert.Contains("This item is locked!!!", submit("action=edittsysassettypes", new[] { "AssetType", "-1", "AssetTypename", "Linux" }));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetTypes WHERE AssetType = -1 AND AssetTypename = 'Windows'"));

            long lookup = Count("SELECT LookupID FROM tsysOIDlookup WHERE Model = 'Canon'");
            Assert.Contains("\"Error\":false", submit("action=removesnmp", new[] { "id", lookup.ToString() }));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysOIDlookup WHERE LookupID = @p0", lookup));
            site.Scalar("INSERT INTO tblAssets (AssetName, Assettype) VALUES ('SCAN-1', 950)");
            // A remaining asset of type 950 blocks the deletion until it is removed.
            Assert.Contains("There are still 1 Assets using this asset type.", submit("action=removeassettype", new[] { "AssetType", "950" }));
            site.Scalar("DELETE FROM tblAssets WHERE AssetName = 'SCAN-1'");
            Assert.Contains("\"Error\":false", submit("action=removeassettype", new[] { "AssetType", "950", "assetTypename", "Document scanner" }));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysAssetTypes WHERE AssetType = 950"));
            // The log entry uses the name sent with the delete form.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = @p0", "Deleted asset type 'Document scanner'. (Asset types)"));
        }

        [Fact]
        public void AnAssetTypeIsAddedFrom900AndAnSnmpModelMappedToItButNotAReservedOid()
        {
            const string page = "configuration/AssetMapping/AssetMappingActions.aspx";
            string added = Post(page + "?action=addassettype", "name", "Label printer", "icon10", "p10.png", "icon16", "p16.png", "icon48", "p48.png",
                "chksm", Checksum("Label printer", "p10.png", "p16.png", "p48.png"));
            Assert.Contains("\"Error\":false", added);
            long type = Count("SELECT AssetType FROM tsysAssetTypes WHERE AssetTypename = 'Label printer'");
            // Custom asset types are numbered from 900 up.
            Assert.True(type >= 900);

            // The new type is offered in the device form's type list under its own ID.
            Assert.Contains("<option value=\"" + type + "\">Label printer</option>", Get(page + "?action=adddevice"));
            const string oid = "1.3.6.1.4.1.11.2.3.9.1";
            // The checksum for a device covers only the OID and the model.
            Assert.Contains("\"Error\":false", Post(page + "?action=adddevice", "OID", oid, "model", "LaserJet", "assetType", type.ToString(), "chksm", Checksum(oid, "LaserJet")));
            Assert.Equal(type, Count("SELECT Itemtype FROM tsysOIDlookup WHERE OID = @p0 AND Model = 'LaserJet'", oid));
            Assert.Contains("LaserJet", Get(page));

            Assert.Contains("This OID already exists!", Post(page + "?action=adddevice", "OID", oid, "model", "LaserJet", "assetType", type.ToString(), "chksm", Checksum(oid, "LaserJet")));
            // The bare 1.3.6.1.4.1 prefix may not be mapped by itself.
            Assert.Contains("This OID is reserved.", Post(page + "?action=adddevice", "OID", "1.3.6.1.4.1", "model", "Any", "assetType", type.ToString(), "chksm", Checksum("1.3.6.1.4.1", "Any")));
            // Types below 900 cannot be removed through the page.
            Assert.Contains("Assettypes below 900 are reserved", Get(page + "?action=removeassettype&AssetType=-1"));
            // After the refused posts, only the LaserJet mapping remains in the lookup table.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysOIDlookup"));

            long lookup = Count("SELECT LookupID FROM tsysOIDlookup");
            // The mapping is removed before the type, as in the test above, so nothing still
            // points at the type when it is deleted.
            Assert.Contains("\"Error\":false", Get(page + "?action=removesnmp&id=" + lookup));
            Assert.Contains("\"Error\":false", Get(page + "?action=removeassettype&AssetType=" + type));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysAssetTypes WHERE AssetType = @p0", type));
        }

        [Fact]
        public void ACustomActionAndAnAssetStateAreAddedAndTheWolPortSaved()
        {
            const string page = "configuration/Assetpages/AssetpagesActions.aspx";
            string added = Post(page + "?action=addassetaction", "description", "Ping", "action", "ping {computer}", "sortorder", "1", "Icon", "run.png",
                "enabled", "on", "chksm", Checksum("Ping", "ping {computer}", "1"));
            Assert.Contains("\"Error\":false", added);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysactions WHERE Description = 'Ping' AND Action = 'ping {computer}' AND Icon = 'run.png' AND enabled = 1 AND ishyperlink = 0"));
            // With ishyperlink on, an action that is not a URL is refused.
            Assert.Contains("Action should be a URL", Post(page + "?action=addassetaction", "description", "Site", "action", "open site", "sortorder", "2", "Icon", "run.png",
                "ishyperlink", "on", "chksm", Checksum("Site", "open site", "2")));

            Assert.Contains("\"Error\":false", Post(page + "?action=addassetstate", "statename", "In repair", "chksm", Checksum("In repair")));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblState WHERE Statename = 'In repair'"));
            // State names are compared without regard to case.
            Assert.Contains("This State name already exists!", Post(page + "?action=addassetstate", "statename", "in repair", "chksm", Checksum("in repair")));
            Assert.Contains("State name is empty.", Post(page + "?action=addassetstate", "statename", "", "chksm", Checksum("")));
            // A wrong checksum is answered with the same message as an empty name.
            Assert.Contains("State name is empty.", Post(page + "?action=addassetstate", "statename", "Sold", "chksm", "1"));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM tblState"));

            // The save action takes the field ID and its value from the query string; ID
            // txtwolport stores the value as the WOL port.
            Get(page + "?action=save&id=txtwolport&val=7");
            Assert.Equal(7L, Count("SELECT wolport FROM tsysconfig"));
            string shown = Get(page);
            Assert.Contains("ping {computer}", shown);
            Assert.Contains("In repair", shown);
        }

        [Fact]
        public void ACustomActionASupportLinkAndAStateNoAssetUsesAreDeletedThroughThePagesForms()
        {
            string url = site.BaseUrl + "configuration/Assetpages/AssetpagesActions.aspx";
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, marker, changes));
            site.Scalar("INSERT INTO tsysactions (Description, Action, sortorder) VALUES (@p0, @p1, 9)", "Wake", "wol {computer}");
            site.Scalar("INSERT INTO tsysassetlinks VALUES (@p0, @p1)", "Acme", "http://support.acme/{serial}");
            site.Scalar("INSERT INTO tblState VALUES (77, @p0)", "Lent");
            // Asset 977 is given state 77, so the state is in use until that row is removed.
            site.Scalar("INSERT INTO tblAssetCustom (AssetID, State) VALUES (977, 77)");
            // The action is addressed by the ID the database gave it, read back by its
            // description.
            submit("action=deltsysactions", new[] { "actionid", Count("SELECT ActionID FROM tsysactions WHERE Description = @p0", "Wake").ToString(), "Description", "Wake" });
            submit("action=deltsysassetlinks", new[] { "Vendor", "Acme" });
            Assert.Contains("There are some assets which use this state!", submit("action=delstates", new[] { "State", "77", "statename", "Lent" }));
            site.Scalar("DELETE FROM tblAssetCustom WHERE AssetID = 977");
            Assert.Contains("\"Error\":false", submit("action=delstates", new[] { "State", "77", "statename", "Lent" }));
            // The three counts are summed, so any one item left behind fails the check.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysactions WHERE Description = @p0", "Wake") + Count("SELECT COUNT(*) FROM tsysassetlinks WHERE Vendor = @p0", "Acme")
                + Count("SELECT COUNT(*) FROM tblState WHERE State = 77"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tblConfigLog WHERE description = @p0", "Deleted Asset state 'Lent'. (Asset states)"));
        }

        [Fact]
        public void AStaticGroupGetsTwoAssetsAndLosesOne()
        {
            const string page = "configuration/Assetgroups/AssetgroupsActions.aspx";
            site.Scalar("INSERT INTO tblAssets (AssetName) VALUES ('STATIC-A'), ('STATIC-B')");
            // Both assets are read back by name, because their IDs come from the database.
            long a = Count("SELECT AssetID FROM tblAssets WHERE AssetName = 'STATIC-A'"), b = Count("SELECT AssetID FROM tblAssets WHERE AssetName = 'STATIC-B'");

            Assert.Contains("\"Error\":false", Post(page + "?action=frmaddgroup", "groupname", "Lab", "chksm", Checksum("Lab")));
            long group = Count("SELECT AssetGroupID FROM tblAssetGroups WHERE AssetGroup = 'Lab' AND Dynamic = 0");
            // Group names are compared without regard to case, so "LAB" clashes with "Lab".
            Assert.Contains("This Asset group already exists!", Post(page + "?action=frmaddgroup", "groupname", "LAB", "chksm", Checksum("LAB")));
            Post(page + "?action=frmaddgroup", "groupname", "Unchecked", "chksm", "1");
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tblAssetGroups WHERE AssetGroup = 'Unchecked'"));

            // Several asset IDs are joined with "|" in the data parameter.
            Get(page + "?action=addtogroup&ID=" + group + "&data=" + a + "|" + b);
            Get(page + "?action=delfromgroup&ID=" + group + "&data=" + a);
            // After one asset is removed, only b remains linked to the group.
            Assert.Equal(b, Count("SELECT AssetID FROM tblAssetGroupLink WHERE AssetGroupID = @p0", group));
            Assert.Contains("STATIC-B", Get(page));
        }

        [Fact]
        public void ADynamicGroupStartsWithItsStateFilterAndTakesAnother()
        {
            const string page = "configuration/Assetgroups/AssetgroupsActions.aspx";
            Assert.Contains("\"Error\":false", Post(page + "?action=adddynamicgroup", "groupname", "Printers", "chksm", Checksum("Printers")));
            long group = Count("SELECT AssetGroupID FROM tblAssetGroups WHERE AssetGroup = 'Printers' AND Dynamic = 1");
            // A new dynamic group starts with one filter: Compare 12, Operator 1, value '1'.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetGroupFilter WHERE AssetGroupID = @p0 AND Compare = 12 AND Operator = 1 AND CompareValue = '1'", group));

            string filter = Post(page + "?action=addFilter", "assetGroupID", group.ToString(), "filterType", "1", "operator", "3", "filter", "PRN");
            // The reply lists the filter with readable names: type 1 shows as "Asset Name" and
            // operator 3 as "Like".
            Assert.Contains("\"Asset Name\",\"Like\",\"PRN\"", filter);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetGroupFilter WHERE AssetGroupID = @p0 AND Compare = 1 AND Operator = 3 AND CompareValue = 'PRN'", group));
            Assert.Contains("<td>PRN</td>", Get(page + "?action=loadfilters&assetGroupID=" + group));
        }

        [Fact]
        public void GroupsTheirAssetsAndFiltersAreDeletedThroughThePagesForms()
        {
            string url = site.BaseUrl + "configuration/Assetgroups/AssetgroupsActions.aspx";
            // Group 60 is static and 61 is dynamic, with two filters seeded for 61 so that one can
            // be deleted and one left.
            site.Scalar("INSERT INTO tblAssetGroups (AssetGroupID, AssetGroup, Builtin, Dynamic) VALUES (60, @p0, 0, 0), (61, @p1, 0, 1);" +
                " INSERT INTO tsysAssetGroupFilter (AssetGroupID, Compare, Operator, CompareValue) VALUES (61, 12, 1, '1'), (61, 1, 3, 'PRN');" +
                " INSERT INTO tblAssets (AssetName) VALUES ('GROUP-A'), ('GROUP-B')", "Desks", "Printers 2");
            long a = Count("SELECT AssetID FROM tblAssets WHERE AssetName = 'GROUP-A'"), b = Count("SELECT AssetID FROM tblAssets WHERE AssetName = 'GROUP-B'");
            Func<string, string[], string> submit = (marker, changes) => Forms.Submit(admin, url, Forms.Of(admin.GetStringAsync(url).Result, marker, changes));
            submit("action=addtogroup", new[] { "ID", "60", "data", a + "|" + b });
            submit("action=delfromgroup", new[] { "ID", "60", "data", a.ToString() });
            Assert.Equal(b, Count("SELECT AssetID FROM tblAssetGroupLink WHERE AssetGroupID = 60"));
            submit("action=delfilter", new[] { "filterID", Count("SELECT FilterID FROM tsysAssetGroupFilter WHERE CompareValue = 'PRN'").ToString() });
            // Deleting the PRN filter by its ID leaves the group's other filter.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysAssetGroupFilter WHERE AssetGroupID = 61"));

            submit("action=delassetgroup", new[] { "groupID", "60" });
            submit("action=deldynassetgroup", new[] { "groupID", "61" });
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tblAssetGroups WHERE AssetGroupID IN (60, 61)"));
            // Deleting the groups also removes their asset links and their filters.
            Assert.Equal(0L, Count("SELECT (SELECT COUNT(*) FROM tblAssetGroupLink WHERE AssetGroupID = 60) + (SELECT COUNT(*) FROM tsysAssetGroupFilter WHERE AssetGroupID = 61)"));
        }

        [Fact]
        public void AnAdSiteIsImportedAsAnIpLocationAndTheShownLocationDeleted()
        {
            const string page = "configuration/Assetgroups/AssetgroupsActions.aspx";
            string url = site.BaseUrl + page;
            site.Scalar("INSERT INTO tblAssets (AssetName, IPNumeric) VALUES ('BRANCH-PC', 10001002007)");
            Func<string, string> import = options =>
            {
                var fields = Forms.Of(admin.GetStringAsync(url).Result, "action=importiplocationad", "tempSelectedOptions", options);
                fields[""] = "AssetgroupsActions.aspx?action=importiplocationad";
                return Forms.Submit(admin, url, fields);
            };
            // An empty selection is refused with a message.
            Assert.Contains("No IP locations selected!", import("{}"));
            Assert.Contains("\"Error\":false", import("{\"1\":\"Branch:10.1.2.0/24\"}"));
            long location = Count("SELECT LocationID FROM tsysIPLocations WHERE IPLocation = 'Branch' AND Realstart = '10.1.2.0' AND Realend = '10.1.2.255'");
            // The import also places assets inside the range into the new location.
            Assert.Equal(location, Count("SELECT LocationID FROM tblAssets WHERE AssetName = 'BRANCH-PC'"));

            string shown = url + "?action=editiplocation&startIP=10.1.2.0&endIP=10.1.2.255";
            // The form is taken from the edit view of that range, so the deletion applies to the
            // location shown there.
            Forms.Submit(admin, shown, Forms.Of(admin.GetStringAsync(shown).Result, "action=deliplocation"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM tsysIPLocations WHERE IPLocation = 'Branch'"));
            // Assets of a deleted location fall back to LocationID -1.
            Assert.Equal(-1L, Count("SELECT LocationID FROM tblAssets WHERE AssetName = 'BRANCH-PC'"));
        }

        [Fact]
        public void AnIpLocationIsImportedOnceAndItsAssetsPlacedInIt()
        {
            const string page = "configuration/Assetgroups/AssetgroupsActions.aspx";
            site.Scalar("INSERT INTO tblAssets (AssetName, IPNumeric) VALUES ('IN-RANGE', 192168001010)");
            // The share, user and password columns are empty, so only the name and the range are
            // used.
            string csv = "Name,StartIp,EndIp,Share,User,Password\nOffice,192.168.1.1,192.168.1.254,,,\n";
            Func<string> import = () =>
            {
                // The file is sent as multipart content in the FileText field, with the postback
                // marker alongside.
                var form = new MultipartFormDataContent { { new StringContent(""), "__EVENTTARGET" }, { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "FileText", "locations.csv" } };
                return admin.PostAsync(site.BaseUrl + page + "?action=importiplocation", form).Result.Content.ReadAsStringAsync().Result;
            };

            Assert.Contains("IP locations successfully imported.", import());
            long location = Count("SELECT LocationID FROM tsysIPLocations WHERE IPLocation = 'Office' AND Realstart = '192.168.1.1' AND Realend = '192.168.1.254'");
            Assert.Equal(location, Count("SELECT LocationID FROM tblAssets WHERE AssetName = 'IN-RANGE'"));

            // A second import of the same range is refused as an overlap and adds no row.
            Assert.Contains("There was an overlap with an existing IP range.", import());
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysIPLocations WHERE IPLocation LIKE 'Office%'"));
            Assert.Contains("192.168.1.254", Get(page + "?action=loadiplocations"));
        }

        [Fact]
        public void AnIpLocationFileWithoutTheShareColumnsIsImported()
        {
            const string page = "configuration/Assetgroups/AssetgroupsActions.aspx";
            // The header has only the first three columns, and the file still imports.
            var form = new MultipartFormDataContent { { new StringContent(""), "__EVENTTARGET" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("Name,StartIp,EndIp\nWarehouse,10.30.0.1,10.30.0.254\n")), "FileText", "locations.csv" } };
            Assert.Contains("IP locations successfully imported.", admin.PostAsync(site.BaseUrl + page + "?action=importiplocation", form).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM tsysIPLocations WHERE IPLocation = 'Warehouse' AND Realstart = '10.30.0.1' AND Realend = '10.30.0.254'"));
        }

        [Fact]
        public void AStateIsNotRenamedToTheNameOfAnotherState()
        {
            site.Scalar("INSERT INTO tblState VALUES (81, 'Loaned'), (82, 'Broken')");
            try
            {
                // Renaming state 82 to the existing "Loaned" is refused and its name is left as it
                // was.
                Assert.Contains("This State name already exists!", Get("configuration/Assetpages/AssetpagesActions.aspx?action=tblstates&State=82&value=Loaned&originalvalue=Broken"));
                Assert.Equal("Broken", site.Scalar("SELECT Statename FROM tblState WHERE State = 82"));
            }
            finally
            {
                // The seeded states are removed even if an assertion fails, so the shared database
                // does not keep them.
                site.Scalar("DELETE FROM tblState WHERE State IN (81, 82)");
            }
        }
    }
}
