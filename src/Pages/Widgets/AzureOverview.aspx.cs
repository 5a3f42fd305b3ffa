/*
 * Builds an Azure inventory widget. On each load it reads per-widget settings from the host page's
 * XML state and fetches resource groups with their subscription data. It turns them into a tree of
 * DisplayPrintItem nodes (subscription, resource group, then VMs, networks, disks and security
 * groups with their children) and a parallel tree of ConfigurationPrintItem checkboxes. When the
 * host reports a save, the posted checkbox values and height are written to state first, so the
 * settings read right after already reflect them. The Settings field is shared by every Configure
 * method and must be filled before they run, and the two Render methods turn the trees recursively
 * into nested HTML divs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using GARTATRO;
using GARTATRO.Controllers.Azure;
using GARTATRO.DAL;
using GARTATRO.Models.Azure;

/// <summary>
/// Widget code-behind; the request's handler, also a BaseControl, owns the persisted state that
/// this control reads and writes.
/// </summary>
public class Widgets_AzureOverview : BaseControl
{
    private const string CheckboxNamePrefix = "show";

    /// <summary>
    /// Each node kind has a Name, used as an extra CSS class on its rendered div, an icon file
    /// under images/ and a display label. The checkbox keys are separate literals written in
    /// SaveConfiguration and ConfigureConfigurationPrintItems.
    /// </summary>
    private const string ResourceGroupName = "ResourceGroups";
    private const string ResourceGroupImage = "azureResourceGroup.png";
    private const string ResourceGroupText = "Resource Groups";

    private const string SubscriptionName = "Subscriptions";
    private const string SubscriptionImage = "subscription.png";
    private const string SubscriptionText = "Subscriptions";

    private const string VirtualMachineName = "VirtualMachines";
    private const string VirtualMachineImage = "azureVm.png";
    private const string VirtualMachineText = "Virtual Machines";

    private const string NetworkInterfaceImage = "azureNetworkInterface.png";
    private const string NetworkInterfaceText = "Network Interfaces";
    private const string NetworkInterfaceName = "NetworkInterfaces";

    private const string DiskImage = "azureDisk.png";
    private const string DiskText = "Disks";

    private const string SecurityGroupImage = "networkSecurityGroup.png";
    private const string SecurityGroupText = "Network Security Groups";

    private const string ExtensionImage = "azureExtension.png";
    private const string ExtensionText = "Extensions";

    private const string NetworkText = "Virtual Networks";
    private const string NetworkImage = "azureVirtualNetwork.png";
    private const string NetworkName = "Networks";

    private const string ResourceGroupDiskName = "ResourceGroupDisks";
    private const string SecurityGroupName = "SecurityGroups";
    private const string VirtualMachineDiskName = "VirtualMachineDisks";
    private const string ExtensionName = "Extensions";
    private const string SubnetImage = "azureSubnet.png";
    private const string SubnetName = "Subnets";
    private const string SubnetText = "Subnets";
    private const string SecurityRuleImage = "azureSecurityRule.png";
    private const string SecurityRuleName = "SecurityRules";
    private const string SecurityRuleText = "Security Rules";

    /// <summary>
    /// Filled in Page_Load; both lists start empty, so rendering them before a load produces an
    /// empty string.
    /// </summary>
    public List<DisplayPrintItem> DisplayPrintItems = new List<DisplayPrintItem>();
    public List<ConfigurationPrintItem> ConfigPrintItems = new List<ConfigurationPrintItem>();
    /// <summary>
    /// Shared by all Configure methods; starts with every section shown and is replaced by
    /// GetSettings during Page_Load.
    /// </summary>
    public AzureWidgetSettings Settings = new AzureWidgetSettings();

    private AzureController _azureController;

    protected Button save;
    protected HtmlForm widgetForm;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new controller and repository are created on every request; nothing is kept between
        // loads.
        _azureController = new AzureController(new AzureRepository());

        // The request's handler supplies the form action and the save flag and holds the state
        // XML; the cast throws if the handler is not a BaseControl.
        var bc = (BaseControl) HttpContext.Current.CurrentHandler;

        // Posts the widget form back to the address the host supplies.
        widgetForm.Action = bc.FormAction;

        // Saving comes before GetSettings so that the state reload there picks up the values just
        // written.
        if (bc.IsSaveState())
        {
            SaveConfiguration(bc);
        }

        // Resource groups are keyed by SubscriptionId. Each key becomes one subscription node
        // whose label is the id itself, and the dictionary's count is the number shown on the
        // Subscriptions container.
        var resourceGroupsPerSubscription =
            _azureController.GetResourceGroupsWithSubData()
                .GroupBy(x => x.SubscriptionId)
                .ToDictionary(x => x.Key, x => x.ToList());

        // Order matters: both Configure calls read Settings, so it has to be loaded first.
        Settings = GetSettings(bc);
        DisplayPrintItems = ConfigureSubscriptionPrintItems(resourceGroupsPerSubscription);
        ConfigPrintItems = ConfigureConfigurationPrintItems();
    }

    private void SaveConfiguration(BaseControl bc)
    {
        // Replaces any earlier state wholesale, so only the keys added below survive the save.
        bc.State = new XElement("state", "");

        // A checked checkbox with no value attribute posts "on". Unchecked and disabled boxes are
        // not posted at all, so their key reads null and is stored false. These key names must
        // match the checkbox names emitted by ConfigureConfigurationPrintItems.
        bc.State.Add(new XElement("showSubscriptions", Request["showSubscriptions"] == "on"));
        bc.State.Add(new XElement("showResourceGroups", Request["showResourceGroups"] == "on"));
        bc.State.Add(new XElement("showVirtualMachines", Request["showVirtualMachines"] == "on"));
        bc.State.Add(new XElement("showNetworkInterfaces", Request["showNetworkInterfaces"] == "on"));
        bc.State.Add(new XElement("showVirtualMachineDisks", Request["showVirtualMachineDisks"] == "on"));
        bc.State.Add(new XElement("showExtensions", Request["showExtensions"] == "on"));
        bc.State.Add(new XElement("showNetworks", Request["showNetworks"] == "on"));
        bc.State.Add(new XElement("showResourceGroupDisks", Request["showResourceGroupDisks"] == "on"));
        bc.State.Add(new XElement("showSecurityGroups", Request["showSecurityGroups"] == "on"));
        bc.State.Add(new XElement("showSecurityRules", Request["showSecurityRules"] == "on"));
        bc.State.Add(new XElement("showSubnets", Request["showSubnets"] == "on"));

        bc.State.Add(new XElement("defaultexpanded", Request["defaultexpanded"] == "on"));
        // Height stays 0 when the field is missing or TryParse fails; for example, "abc" leaves 0.
        var height = 0;
        if (!String.IsNullOrEmpty(Request["height"]))
        {
            Int32.TryParse(Request["height"], out height);
        }
        // Only heights above 100 are kept. "250" is stored as 250, while "80", "100" or an
        // unparsable value become "auto", which GetSettings reads back as 0.
        bc.State.Add(new XElement("height", height > 100 ? height.ToString() : "auto"));

        // Persists the rebuilt state through the host.
        bc.SaveState();
    }

    /// <summary>
    /// Turns the persisted XML into settings. Each missing element falls back to true, or to 0 for
    /// height, so state saved without a given key still shows that section. A present element must
    /// hold text bool.Parse or Int32.Parse accepts, otherwise the parse throws.
    /// </summary>
    private AzureWidgetSettings GetSettings(BaseControl bc)
    {
        // Reloads state from the host, which also brings in anything SaveConfiguration just
        // stored.
        bc.LoadState();

        if (bc.State != null)
        {
            return new AzureWidgetSettings
            {
                DefaultExpanded =
                    bc.State.Element("defaultexpanded") != null ? bool.Parse(bc.State.Element("defaultexpanded").Value) : true,
                Height = bc.State.Element("height") != null && bc.State.Element("height").Value != "auto"
                    ? Int32.Parse(bc.State.Element("height").Value)
                    : 0,
                ShowExtension = bc.State.Element("showExtensions") != null ? bool.Parse(bc.State.Element("showExtensions").Value) : true,
                ShowNetwork = bc.State.Element("showNetworks") != null ? bool.Parse(bc.State.Element("showNetworks").Value) : true,
                ShowNetworkInterface =
                    bc.State.Element("showNetworkInterfaces") != null ? bool.Parse(bc.State.Element("showNetworkInterfaces").Value) : true,
                ShowResourceGroup =
                    bc.State.Element("showResourceGroups") != null ? bool.Parse(bc.State.Element("showResourceGroups").Value) : true,
                ShowResourceGroupDisk =
                    bc.State.Element("showResourceGroupDisks") != null
                        ? bool.Parse(bc.State.Element("showResourceGroupDisks").Value)
                        : true,
                ShowSecurityGroup =
                    bc.State.Element("showSecurityGroups") != null ? bool.Parse(bc.State.Element("showSecurityGroups").Value) : true,
                ShowSubscription =
                    bc.State.Element("showSubscriptions") != null ? bool.Parse(bc.State.Element("showSubscriptions").Value) : true,
                ShowVirtualMachine =
                    bc.State.Element("showVirtualMachines") != null ? bool.Parse(bc.State.Element("showVirtualMachines").Value) : true,
                ShowVirtualMachineDisk =
                    bc.State.Element("showVirtualMachineDisks") != null
                        ? bool.Parse(bc.State.Element("showVirtualMachineDisks").Value)
                        : true,
                ShowSecurityRule =
                    bc.State.Element("showSecurityRules") != null
                        ? bool.Parse(bc.State.Element("showSecurityRules").Value)
                        : true,
                ShowSubnet =
                    bc.State.Element("showSubnets") != null
                        ? bool.Parse(bc.State.Element("showSubnets").Value)
                        : true
            };
        }

        // With no state at all the constructor defaults apply: every section shown, expanded,
        // height 0.
        return new AzureWidgetSettings();
    }

    /// <summary>
    /// Builds a one-element list: a container labelled with the count, e.g. three disk names give
    /// "Disks (3)", holding one leaf per name. Leaves carry only text and icon, no Name, and an
    /// empty list still yields a container labelled "(0)".
    /// </summary>
    private List<DisplayPrintItem> ConfigureSimplePrintItems(List<string> itemNames, string collectionText,
        string collectionName, string iconPath)
    {
        var returnValue = new List<DisplayPrintItem>();
        var itemsCreated = new List<DisplayPrintItem>();

        foreach (var itemName in itemNames)
        {
            itemsCreated.Add(new DisplayPrintItem
            {
                Text = itemName,
                IconPath = iconPath,
                Show = Settings.DefaultExpanded,
                IsToggleOpen = Settings.DefaultExpanded
            });
        }

        returnValue.Add(new DisplayPrintItem
        {
            Name = collectionName,
            Text = string.Format("{0} ({1})", collectionText, itemNames.Count),
            IconPath = iconPath,
            Show = Settings.DefaultExpanded,
            Children = itemsCreated,
            IsToggleOpen = Settings.DefaultExpanded
        });

        return returnValue;
    }

    /// <summary>
    /// Wraps one node per subscription under a single Subscriptions container. Resource groups are
    /// built only when ShowResourceGroup is on; otherwise the subscriptions render as childless
    /// nodes without a toggle icon.
    /// </summary>
    public List<DisplayPrintItem> ConfigureSubscriptionPrintItems(Dictionary<string,List<ResourceGroup>> resourceGroupsPerSubscription)
    {
        var returnValue = new List<DisplayPrintItem>();

        var childCreated = new List<DisplayPrintItem>();

        foreach (var subscription in resourceGroupsPerSubscription)
        {
            var childChildCreated = Settings.ShowResourceGroup ? ConfigureResourceGroupPrintItems(subscription.Value) : new List<DisplayPrintItem>();

            childCreated.Add(new DisplayPrintItem
            {
                Name = SubscriptionName,
                Text = subscription.Key,
                IconPath = SubscriptionImage,
                Show = Settings.DefaultExpanded,
                Children = childChildCreated,
                IsToggleOpen = Settings.DefaultExpanded
            });
        }

        // With subscriptions switched off, an empty list is returned and nothing of the tree is
        // rendered. The container's Show is always true, so when DefaultExpanded is false the top
        // level stays visible while everything below it is hidden.
        if (Settings.ShowSubscription)
        {
            returnValue.Add(new DisplayPrintItem
            {
                Name = "SubscriptionsContainer",
                Text = string.Format("{0} ({1})", SubscriptionText, resourceGroupsPerSubscription.Count),
                IconPath = SubscriptionImage,
                Show = true,
                Children = childCreated,
                IsToggleOpen = Settings.DefaultExpanded
            });
        }

        return returnValue;
    }

    /// <summary>
    /// Produces a "Resource Groups (n)" container with one node per group. Each group gets sections
    /// in a fixed order: virtual machines, virtual networks, disks, security groups. A section is
    /// added only when its collection is non-empty and its setting is on, so a group with nothing
    /// enabled renders as a leaf without a toggle icon.
    /// </summary>
    public List<DisplayPrintItem> ConfigureResourceGroupPrintItems(List<ResourceGroup> resourceGroups)
    {
        var returnValue = new List<DisplayPrintItem>();

        var itemsCreated = new List<DisplayPrintItem>();

        foreach (var resourceGroup in resourceGroups)
        {
            var childCreated = new List<DisplayPrintItem>();

            if (resourceGroup.VirtualMachines.Count > 0 && Settings.ShowVirtualMachine)
            {
                childCreated.AddRange(ConfigureVirtualMachinePrintItems(resourceGroup.VirtualMachines));
            }

            if (resourceGroup.Networks.Count > 0 && Settings.ShowNetwork)
            {
                childCreated.AddRange(ConfigureNetworkPrintItems(resourceGroup.Networks));
            }

            if (resourceGroup.Disks.Count > 0 && Settings.ShowResourceGroupDisk)
            {
                // Resource-group disks get their own Name, ResourceGroupDisks, so their divs carry
                // a different CSS class from VM data disks.
                childCreated.AddRange(ConfigureSimplePrintItems(resourceGroup.Disks.Select(x => x.Name).ToList(),
                    DiskText,
                    ResourceGroupDiskName,
                    DiskImage));
            }

            if (resourceGroup.NetworkSecurityGroups.Count > 0 && Settings.ShowSecurityGroup)
            {
                childCreated.AddRange(ConfigureSecurityGroupPrintItems(resourceGroup.NetworkSecurityGroups));
            }

            itemsCreated.Add(new DisplayPrintItem
            {
                Name = ResourceGroupName,
                Text = resourceGroup.Name,
                IconPath = ResourceGroupImage,
                Show = Settings.DefaultExpanded,
                Children = childCreated,
                IsToggleOpen = Settings.DefaultExpanded
            });
        }

        returnValue.Add(new DisplayPrintItem
        {
            Name = "ResourceGroupsContainer",
            Text = string.Format("{0} ({1})", ResourceGroupText, resourceGroups.Count),
            IconPath = ResourceGroupImage,
            Show = Settings.DefaultExpanded,
            Children = itemsCreated,
            IsToggleOpen = Settings.DefaultExpanded
        });

        return returnValue;
    }

    /// <summary>
    /// Same pattern one level down. Each VM node may hold network interface, data disk and
    /// extension sections, each a count container from ConfigureSimplePrintItems, added only when
    /// non-empty and enabled.
    /// </summary>
    public List<DisplayPrintItem> ConfigureVirtualMachinePrintItems(List<AzureVirtualMachine> virtualMachines)
    {
        var returnValue = new List<DisplayPrintItem>();

        var itemsCreated = new List<DisplayPrintItem>();

        foreach (var virtualMachine in virtualMachines)
        {
            var childCreated = new List<DisplayPrintItem>();

            if (virtualMachine.NetworkInterfaces.Count > 0 && Settings.ShowNetworkInterface)
            {
                childCreated.AddRange(ConfigureSimplePrintItems(
                        virtualMachine.NetworkInterfaces.Select(x => x.Name).ToList(),
                    NetworkInterfaceText,
                    NetworkInterfaceName,
                    NetworkInterfaceImage));
            }

            if (virtualMachine.DataDisks.Count > 0 && Settings.ShowVirtualMachineDisk)
            {
                // Data disk names come from each entry's Disk, not from the entry itself.
                childCreated.AddRange(ConfigureSimplePrintItems(virtualMachine.DataDisks.Select(x => x.Disk.Name).ToList(),
                    DiskText,
                    VirtualMachineDiskName,
                    DiskImage));
            }

            if (virtualMachine.Extensions.Count > 0 && Settings.ShowExtension)
            {
                childCreated.AddRange(ConfigureSimplePrintItems(virtualMachine.Extensions.Select(x => x.Name).ToList(),
                    "Extensions",
                    "Extensions",
                    ExtensionImage));
            }

            itemsCreated.Add(new DisplayPrintItem
            {
                Name = VirtualMachineName,
                Text = virtualMachine.Name,
                IconPath = VirtualMachineImage,
                Show = Settings.DefaultExpanded,
                Children = childCreated,
                IsToggleOpen = Settings.DefaultExpanded
            });
        }

        returnValue.Add(new DisplayPrintItem
        {
            Name = "VirtualMachinesContainer",
            Text = string.Format("{0} ({1})", VirtualMachineText, virtualMachines.Count),
            IconPath = VirtualMachineImage,
            Show = Settings.DefaultExpanded,
            Children = itemsCreated,
            IsToggleOpen = Settings.DefaultExpanded
        });

        return returnValue;
    }

    /// <summary>
    /// Each security group node holds a "Security Rules (n)" container when ShowSecurityRule is on.
    /// The container is built even when a group has no rules, giving "Security Rules (0)"; with the
    /// setting off, the group node has no children.
    /// </summary>
    private List<DisplayPrintItem> ConfigureSecurityGroupPrintItems(List<NetworkSecurityGroup> securityGroups)
    {
        var returnValue = new List<DisplayPrintItem>();

        var childCreated = new List<DisplayPrintItem>();

        foreach (var securityGroup in securityGroups)
        {
            childCreated.Add(new DisplayPrintItem
            {
                Name = SecurityGroupName,
                Text = securityGroup.Name,
                IconPath = SecurityGroupImage,
                Show = Settings.DefaultExpanded,
                IsToggleOpen = Settings.DefaultExpanded,
                Children = Settings.ShowSecurityRule
                ? ConfigureSimplePrintItems(securityGroup.SecurityRules.Select(subnet => subnet.Name).ToList(),
                    SecurityRuleText,
                    SecurityRuleName,
                    SecurityRuleImage)
                : new List<DisplayPrintItem>()
            });
        }

        returnValue.Add(new DisplayPrintItem
        {
            Name = SecurityGroupName,
            Text = string.Format("{0} ({1})", SecurityGroupText, securityGroups.Count),
            Children = childCreated,
            IconPath = SecurityGroupImage,
            Show = Settings.DefaultExpanded,
            IsToggleOpen = Settings.DefaultExpanded
        });

        return returnValue;
    }

    /// <summary>
    /// Mirrors the security-group builder for virtual networks and their subnets. With ShowSubnet
    /// on, a network without subnets still gets a "Subnets (0)" container.
    /// </summary>
    private List<DisplayPrintItem> ConfigureNetworkPrintItems(List<Network> networks)
    {
        var returnValue = new List<DisplayPrintItem>();

        var childCreated = new List<DisplayPrintItem>();

        foreach (var network in networks)
        {
            childCreated.Add(new DisplayPrintItem
            {
                Name = NetworkName,
                Text = network.Name,
                IconPath = NetworkImage,
                Show = Settings.DefaultExpanded,
                IsToggleOpen = Settings.DefaultExpanded,
                Children = Settings.ShowSubnet
                ? ConfigureSimplePrintItems(network.Subnets.Select(subnet => subnet.Name).ToList(),
                    SubnetName,
                    SubnetName,
                    SubnetImage)
                : new List<DisplayPrintItem>()
            });
        }

        returnValue.Add(new DisplayPrintItem
        {
            Text = string.Format("{0} ({1})", NetworkText, networks.Count),
            Children = childCreated,
            IconPath = NetworkImage,
            Show = Settings.DefaultExpanded,
            IsToggleOpen = Settings.DefaultExpanded
        });

        return returnValue;
    }

    /// <summary>
    /// Builds the checkbox tree for the settings view, nested like the display tree: Subscriptions,
    /// then Resource Groups, then VMs (interfaces, disks, extensions), Networks (subnets),
    /// resource-group Disks and Security Groups (rules). IsChecked comes from the current Settings.
    /// The nesting matters when rendering, because an unchecked parent disables all of its
    /// descendants.
    /// </summary>
    public List<ConfigurationPrintItem> ConfigureConfigurationPrintItems()
    {
        var returnValue = new List<ConfigurationPrintItem>();

        var vmPrintItems = new List<ConfigurationPrintItem>
        {
            new ConfigurationPrintItem
            {
                // Name doubles as the posted field name. Renaming it here without also changing
                // SaveConfiguration and GetSettings would make the setting fall back to its
                // default.
                Name = "showNetworkInterfaces",
                Text = NetworkInterfaceText,
                IconPath = NetworkInterfaceImage,
                IsChecked = Settings.ShowNetworkInterface
            },
            new ConfigurationPrintItem
            {
                Name = "showVirtualMachineDisks",
                Text = DiskText,
                IconPath = DiskImage,
                IsChecked = Settings.ShowVirtualMachineDisk
            },
            new ConfigurationPrintItem
            {
                Name = "showExtensions",
                Text = ExtensionText,
                IconPath = ExtensionImage,
                IsChecked = Settings.ShowExtension
            }
        };

        var networkPrintItems = new List<ConfigurationPrintItem>
        {
            new ConfigurationPrintItem
            {
                Name = "showSubnets",
                Text = SubnetText,
                IconPath = SubnetImage,
                IsChecked = Settings.ShowSubnet
            }
        };

        var securityGoupPrintItems = new List<ConfigurationPrintItem>
        {
            new ConfigurationPrintItem
            {
                Name = "showSecurityRules",
                Text = SecurityRuleText,
                IconPath = SecurityRuleImage,
                IsChecked = Settings.ShowSecurityRule
            }
        };

        var resourceGroupPrintItems = new List<ConfigurationPrintItem>
        {
            new ConfigurationPrintItem
            {
                Name = "showVirtualMachines",
                Text = VirtualMachineText,
                IconPath = VirtualMachineImage,
                Children = vmPrintItems,
                IsChecked = Settings.ShowVirtualMachine
            },
            new ConfigurationPrintItem
            {
                Name = "showNetworks",
                Text = NetworkText,
                IconPath = NetworkImage,
                IsChecked = Settings.ShowNetwork,
                Children = networkPrintItems
            },
            new ConfigurationPrintItem
            {
                Name = "showResourceGroupDisks",
                Text = DiskText,
                IconPath = DiskImage,
                IsChecked = Settings.ShowResourceGroupDisk
            },
            new ConfigurationPrintItem
            {
                Name = "showSecurityGroups",
                Text = SecurityGroupText,
                IconPath = SecurityGroupImage,
                IsChecked = Settings.ShowSecurityGroup,
                Children = securityGoupPrintItems
            }
        };

        var subscriptionGroupPrintItems = new List<ConfigurationPrintItem>
        {
            new ConfigurationPrintItem
            {
                Name = "showResourceGroups",
                Text = ResourceGroupText,
                IconPath = ResourceGroupImage,
                Children = resourceGroupPrintItems,
                IsChecked = Settings.ShowResourceGroup
            }
        };

        returnValue.Add(new ConfigurationPrintItem
        {
            Name = "showSubscriptions",
            Text = SubscriptionText,
            IconPath = SubscriptionImage,
            Children = subscriptionGroupPrintItems,
            IsChecked = Settings.ShowSubscription
        });

        return returnValue;
    }

    /// <summary>
    /// Emits one div per node with its children rendered recursively inside it, so hiding a node
    /// also hides its subtree. Name, IconPath and Text are HTML-encoded before being written.
    /// </summary>
    public string RenderDisplayPrintItems(List<DisplayPrintItem> printItems, int nestingLevel = 0)
    {
        var builder = new StringBuilder();

        var itemsRendered = 0;
        foreach (var printItem in printItems)
        {
            // Incremented before rendering, so it equals the current item's 1-based position;
            // comparing it with the list count picks the connector image.
            itemsRendered++;

            // Name becomes an extra CSS class; nodes with Show false get an inline display: none.
            builder.Append("<div class='itemBlock " + HttpUtility.HtmlEncode(printItem.Name) + "' style='" +
                              (!printItem.Show ? "display: none;" : string.Empty) +
                              "'>");

            // Indents with one 32-pixel blank image per level, so level 2 gets two spacers, 64
            // pixels.
            for (var j = 0; j < nestingLevel; j++)
            {
                builder.Append(
                    "<img src='images/blank.png' width='32' height='16'/>");
            }

            if (nestingLevel > 0)
            {
                // Siblings before the last get ar1.gif and the last gets ar3.gif. With three
                // children, the first two draw ar1 and the third ar3; top-level items draw
                // neither.
                builder.Append(itemsRendered < printItems.Count
                    ? "<img src='images/ar1.gif' width='16' height='16' style='vertical-align: middle;margin: 2px;'/>"
                    : "<img src='images/ar3.gif' width='16' height='16' style='vertical-align: middle;margin: 2px;'/>");
            }

            // Only nodes with children get a toggle image. IsToggleOpen picks collapse.gif with
            // data-collapsed='false' or expand.gif with data-collapsed='true'.
            if (printItem.Children.Count > 0)
            {
                if (printItem.IsToggleOpen)
                {
                    builder.Append("<img src='" + General.PathPrefix() +
                                      "images/collapse.gif' width='9' height='9' class='collapseRegion' data-collapsed='false' style='vertical-align: middle;margin: 2px;'>");
                }
                else
                {
                    builder.Append("<img src='" + General.PathPrefix() +
                                      "images/expand.gif' width='9' height='9' class='collapseRegion' data-collapsed='true' style='vertical-align: middle;margin: 2px;'>");
                }
            }

            builder.Append("<img src='" + General.PathPrefix() + "images/" +
                              HttpUtility.HtmlEncode(printItem.IconPath) +
                              "' width='16' height='16' style='vertical-align: middle;margin: 2px;'>");

            builder.Append("<span>" + HttpUtility.HtmlEncode(printItem.Text) + "</span>");

            // Recurses one level deeper; an empty Children list returns an empty string, which
            // ends the recursion.
            builder.Append(RenderDisplayPrintItems(printItem.Children, nestingLevel + 1));

            builder.Append("</div>");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Renders the checkbox tree the same way as the display tree, one div per node with its
    /// children nested inside. disableCheckbox is passed down so that, once any ancestor is
    /// unchecked, every checkbox below it is drawn disabled.
    /// </summary>
    public string RenderConfigurationPrintItems(List<ConfigurationPrintItem> printItems, int nestingLevel = 0, bool disableCheckbox = false)
    {
        var builder = new StringBuilder();
        var itemsRendered = 0;

        foreach (var printItem in printItems)
        {
            itemsRendered++;
            builder.Append("<div class='itemBlock " + HttpUtility.HtmlEncode(printItem.Name) + "'>");
            // Name goes into the name attribute, so a checked box posts "on" under that key. A
            // disabled box is never marked checked, whatever IsChecked holds.
            builder.Append("<input type='checkbox' class='showCheckbox' name='" + printItem.Name +
                           "' style='vertical-align: middle' " +
                           (printItem.IsChecked && !disableCheckbox ? "checked" : string.Empty) + " " +
                           (disableCheckbox ? "disabled" : string.Empty) + ">");

            for (var j = 0; j < nestingLevel; j++)
            {
                builder.Append(
                    "<img src='images/blank.png' width='32' height='16'/>");
            }

            if (nestingLevel > 0)
            {
                builder.Append(itemsRendered < printItems.Count
                    ? "<img src='images/ar1.gif' width='16' height='16' style='vertical-align: middle;margin: 2px;'/>"
                    : "<img src='images/ar3.gif' width='16' height='16' style='vertical-align: middle;margin: 2px;'/>");
            }

            builder.Append("<img src='" + General.PathPrefix() + "images/" + HttpUtility.HtmlEncode(printItem.IconPath) +
                              "' width='16' height='16' style='vertical-align: middle;margin: 2px;'>");

            builder.Append("<span>" + HttpUtility.HtmlEncode(printItem.Text) + "</span>");

            // Once true, the flag stays true for the whole subtree. If showResourceGroups is
            // unchecked, the VM, network, disk and security-group boxes and all their children are
            // disabled. Disabled inputs are not posted, so the next save stores them false.
            builder.Append(RenderConfigurationPrintItems(printItem.Children, nestingLevel + 1, !printItem.IsChecked ? true : disableCheckbox));

            builder.Append("</div>");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Label, CSS class name and icon file shared by both tree kinds.
    /// </summary>
    public abstract class PrintItem
    {
        public string Text { get; set; }
        public string Name { get; set; }
        public string IconPath { get; set; }
    }

    public class DisplayPrintItem : PrintItem
    {
        public string Url { get; set; }
        public bool Show { get; set; }
        public bool IsToggleOpen { get; set; }
        public List<DisplayPrintItem> Children { get; set; }

        /// <summary>
        /// Show starts true and Children empty, so the renderer can always read Children.Count.
        /// IsToggleOpen stays false unless it is set.
        /// </summary>
        public DisplayPrintItem()
        {
            Show = true;
            Children = new List<DisplayPrintItem>();
        }
    }

    /// <summary>
    /// Checkbox node; Children starts empty so the recursive render stops at leaves.
    /// </summary>
    public class ConfigurationPrintItem : PrintItem
    {
        public bool IsChecked { get; set; }
        public List<ConfigurationPrintItem> Children { get; set; }

        public ConfigurationPrintItem()
        {
            Children = new List<ConfigurationPrintItem>();
        }
    }

    /// <summary>
    /// Per-widget flags read from the saved state; each Show flag gates one section of the display
    /// tree and one checkbox's initial state.
    /// </summary>
    public class AzureWidgetSettings
    {
        public bool ShowSubscription { get; set; }
        public bool ShowResourceGroup { get; set; }
        public bool ShowVirtualMachine { get; set; }
        public bool ShowNetworkInterface { get; set; }
        public bool ShowVirtualMachineDisk { get; set; }
        public bool ShowExtension { get; set; }
        public bool ShowNetwork { get; set; }
        public bool ShowResourceGroupDisk { get; set; }
        public bool ShowSecurityGroup { get; set; }
        public bool ShowSubnet { get; set; }
        public bool ShowSecurityRule { get; set; }
        public bool DefaultExpanded { get; set; }
        /// <summary>
        /// Saved height when it was above 100, or 0 when it was stored as "auto" or never saved.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// These defaults match the fallbacks in GetSettings: every section on, expanded, height 0.
        /// </summary>
        public AzureWidgetSettings()
        {
            ShowSubscription = true;
            ShowResourceGroup = true;
            ShowVirtualMachine = true;
            ShowNetworkInterface = true;
            ShowVirtualMachineDisk = true;
            ShowExtension = true;
            ShowNetwork = true;
            ShowResourceGroupDisk = true;
            ShowSecurityGroup = true;
            ShowSubnet = true;
            ShowSecurityRule = true;
            DefaultExpanded = true;
            Height = 0;
        }
    }
}
