/*
 * Drives the Azure overview widget through the site as administrator. The constructor seeds two
 * resource groups in different subscriptions, one holding a VM, NIC, network, subnet, NSG, rule
 * and disk, plus two placements (40 and 41) of control 90. Shown flattens every span's text into
 * one pipe-joined string, so a single assertion checks the whole tree and its order. One test
 * reads widget 40 with default settings. The other posts settings to 41 and checks that they are
 * stored and applied to 41 only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Web
{
    /// <summary>The Azure overview widget through the running site, as administrator, on stored resource groups.</summary>
    public class AzureOverviewTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// TabControlID is appended to pick the widget placement.
        /// </summary>
        const string Widget = "Widgets/AzureOverview.aspx?TabControlID=";
        readonly SiteFixture site;
        readonly HttpClient admin;

        public AzureOverviewTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
            // Any resource group at all counts as already seeded, so the inserts run once per
            // fixture database.
            if (Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM tblAzureResourceGroup")) > 0)
                return;
            // Disk 8 belongs to resource group 1 and is also attached to VM 5 as a data disk,
            // which is why "Disks (1)|disk-data" appears twice in the expected tree.
            foreach (string sql in new[]
            {
                "INSERT INTO tblAzureResourceGroup (Id, AssetId, Name, SubscriptionId) VALUES (1, 601, 'rg-web', 'sub-1'), (2, 602, 'rg-data', 'sub-2')",
                "INSERT INTO tblAzureVirtualMachine (Id, AssetId, AzureResourceGroupId, Name) VALUES (5, 603, 1, 'vm-web')",
                "INSERT INTO tblAzureNetworkInterface (AzureVirtualMachineId, Name) VALUES (5, 'nic-web')",
                "INSERT INTO tblAzureNetwork (Id, AzureResourceGroupId, Name) VALUES (3, 1, 'vnet-web')",
                "INSERT INTO tblAzureSubnet (AzureNetworkId, Name) VALUES (3, 'snet-front')",
                "INSERT INTO tblAzureNetworkSecurityGroup (Id, AzureResourceGroupId, Name) VALUES (4, 1, 'nsg-web')",
                "INSERT INTO tblAzureSecurityRule (AzureNetworkSecurityGroupId, Name) VALUES (4, 'allow-https')",
                "INSERT INTO tblAzureDisk (Id, AzureResourceGroupId, Name) VALUES (8, 1, 'disk-data')",
                "INSERT INTO tblAzureVirtualMachineDataDisk (AzureVirtualMachineId, AzureDiskId) VALUES (5, 8)",
                "INSERT INTO tsysWebTabControls (TabControlID, TabID, ControlID, RowID, ColumnID) VALUES (40, 1, 90, 1, 1), (41, 1, 90, 2, 1)"
            })
                site.Scalar(sql);
        }

        /// <summary>
        /// Captures only spans holding plain text:
        /// "&lt;span&gt;sub-1&lt;/span&gt;&lt;span&gt;rg-web&lt;/span&gt;" gives "sub-1|rg-web",
        /// while a span with nested tags is skipped.
        /// </summary>
        static string Shown(string page) => string.Join("|", Regex.Matches(page, "<span>([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value));

        [Fact]
        public void ResourceGroupsAreShownPerSubscriptionWithWhatTheyHold()
        {
            var answer = admin.GetAsync(site.BaseUrl + Widget + "40").Result;
            string page = answer.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            // The expected order lists sub-2 before sub-1, each with its counts in parentheses.
            // The check stops at the next "Subscriptions" text and ignores what follows.
            Assert.StartsWith("Subscriptions (2)|sub-2|Resource Groups (1)|rg-data|sub-1|Resource Groups (1)|rg-web|Virtual Machines (1)|vm-web|"
                + "Network Interfaces (1)|nic-web|Disks (1)|disk-data|Virtual Networks (1)|vnet-web|Subnets (1)|snet-front|Disks (1)|disk-data|"
                + "Network Security Groups (1)|nsg-web|Security Rules (1)|allow-https|Subscriptions", Shown(page));
            // With no saved settings, the security-rules box is rendered checked.
            Assert.Contains("name='showSecurityRules' style='vertical-align: middle' checked", page);
        }

        [Fact]
        public void SavedSettingsHideTheUncheckedSetsOfThatWidgetOnly()
        {
            // Only the boxes to keep are sent, because an unchecked box is absent from a posted
            // form; the missing keys end up stored as false. The posted height "80" is stored as
            // "auto".
            var form = new Dictionary<string, string>
            {
                { "save", "Save" }, { "showSubscriptions", "on" }, { "showResourceGroups", "on" }, { "showNetworks", "on" }, { "height", "80" }
            };
            string saved = admin.PostAsync(site.BaseUrl + Widget + "41", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            // The saved settings are read back as the XML text stored on placement 41.
            string state = (string)site.Scalar("SELECT Settings FROM tsysWebTabControls WHERE TabControlID = 41");

            Assert.Contains("<showVirtualMachines>false</showVirtualMachines>", state);
            Assert.Contains("<showNetworks>true</showNetworks>", state);
            Assert.Contains("<height>auto</height>", state);
            Assert.DoesNotContain("vm-web", saved);
            Assert.DoesNotContain("snet-front", saved);
            Assert.Contains("vnet-web", saved);
            // The showSubnets box is rendered without "checked", leaving two spaces before '>'.
            Assert.Contains("name='showSubnets' style='vertical-align: middle'  >", saved);
            // Placement 40 still shows the VM and subnet, so settings are kept per TabControlID.
            Assert.Contains("vm-web", admin.GetStringAsync(site.BaseUrl + Widget + "40").Result);
            Assert.Contains("snet-front", admin.GetStringAsync(site.BaseUrl + Widget + "40").Result);
        }
    }
}
