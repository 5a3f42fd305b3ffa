<%@ Page Language="C#" AutoEventWireup="true" Inherits="Assets.AssetSections.Assets_AssetSections_AwsEc2VPC" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="GARTATRO.Models.AWS" %>
<% if (AwsContainer != null)
   {
       if (AwsContainer.AwsSubnets.Count > 0)
       {
           bool allCollapsable = AwsContainer.AwsSubnets.Select(x => x.AwsSubnetIpv6CidrBlocks.Count).Sum() > 0; %>
<table width="100%" border="0" cellpadding="0" cellspacing="0">
    <tr>
        <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
            <img src="<%= GARTATRO.General.PathPrefix() %>images/awsSubnets.gif" alt="" width="16" height="16" hspace="1" align="absbottom" />
            <strong>Subnets</strong>
            <% if (License.HasAccessToFeatures() && allCollapsable)
               { %>
            <a data-expanded="0" class="toggleAllBtn showdetails" style="margin-left: 3px;">
                <img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" />&nbsp;<span>Show all</span>
            </a>
            <% } %>
        </td>
    </tr>
    <tr>
        <td valign="top">
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <thead>
                    <tr class="sml">
                        <% if (allCollapsable)
                           { %><td valign="middle" class="tblcell"></td><% } %>
                        <td class="tblcell" width="30px"></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Subnet id</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Availability zone</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Available IP addresses</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>CIDR block</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Default for zone</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Public IP on launch</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>State</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                        <td class="tblcell" width="10px">&nbsp;</td>
                    </tr>
                </thead>
                <% if (!License.HasAccessToFeatures())
                   { %>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <tr>
                    <td>
                        <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19"); %>
                    </td>
                </tr>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <% }
                   else
                   {
                       int count = 0;
                       foreach (AwsSubnet subnet in AwsContainer.AwsSubnets)
                       { %>
                <tr class="<% if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0) { %>collapsableRow <% } if ((count % 2) == 0) { %>ne<% } %>">
                    <% if (allCollapsable)
                       { %>
                    <td class="lef"><% if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0) { %><img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" class="toggleBtn" data-expanded="0" /><% } %></td>
                    <% } %>
                    <td class="lef"><img src="<%= GARTATRO.General.PathPrefix() %>images/network.gif" alt="" width="16" height="16" /></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.SubnetId) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.AvailabilityZone) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.AvailableIpAddressCount) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.CidrBlock) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.DefaultForAz ? "yes" : "no") %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.MapPublicIpOnLaunch ? "yes" : "no") %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.State) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(subnet.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                    <td class="lef" style="white-space: nowrap">&nbsp;</td>
                </tr>
                <% if (subnet.AwsSubnetIpv6CidrBlocks.Count > 0)
                   { %>
                <tr style="display: none;">
                    <% if (allCollapsable)
                       { %><td></td>
                    <td></td><% } %>
                    <td colspan="9">
                        <table width="100%" border="0" cellpadding="2" cellspacing="0">
                            <tr>
                                <td class="tblcell"><img src="<%= GARTATRO.General.PathPrefix() %>images/awsipv6.png" alt="" width="16" height="16" hspace="1" align="absbottom" class="titleIcon" /><strong>IPv6 CIDR blocks</strong></td>
                            </tr>
                        </table>
                        <table width="100%" border="0" cellpadding="2" cellspacing="0">
                            <tr class="sml">
                                <td class="tblcell" width="30px"></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>IPv6 CIDR block</strong></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>State</strong></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                                <td class="tblcell" width="100%">&nbsp;</td>
                            </tr>
                            <% int ipv6count = 0;
                               foreach (AwsSubnetIpv6CidrBlock block in subnet.AwsSubnetIpv6CidrBlocks)
                               { %>
                            <tr class="<% if ((ipv6count % 2) == 0) { %>ne<% } %>">
                                <td class="lef"><img src="<%= GARTATRO.General.PathPrefix() %>images/awsipv6.png" alt="" width="16" height="16" /></td>
                                <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(block.Ipv6CidrBlock) %></td>
                                <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(block.State) %></td>
                                <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(block.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                                <td valign="middle" class="lef" width="100%">&nbsp;</td>
                            </tr>
                            <% ipv6count++;
                               } %>
                        </table>
                    </td>
                </tr>
                <% }
                       count++;
                   }
               } %>
            </table>
        </td>
    </tr>
</table>
<br />
<% }
   if (AwsContainer.AwsSecurityGroups.Count > 0)
   { %>
<table width="100%" border="0" cellpadding="0" cellspacing="0">
    <tr>
        <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
            <img src="<%= GARTATRO.General.PathPrefix() %>images/awsSecurities.png" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Security groups</strong>
        </td>
    </tr>
    <tr>
        <td valign="top">
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <thead>
                    <tr class="sml">
                        <td class="tblcell" width="30px"></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Group id</strong></td>
                        <td class="tblcell" width="98%" style="white-space: nowrap;"><strong>Name</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                        <td class="tblcell" width="10px">&nbsp;</td>
                    </tr>
                </thead>
                <% if (!License.HasAccessToFeatures())
                   { %>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <tr>
                    <td>
                        <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19"); %>
                    </td>
                </tr>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <% }
                   else
                   {
                       foreach (AwsSecurityGroup group in AwsContainer.AwsSecurityGroups)
                       { %>
                <tr>
                    <td width="20" align="center" class="stippel"><img src="<%= GARTATRO.General.PathPrefix() %>images/Security.png" alt="" width="16" height="16" /></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(group.GroupId) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(group.Name) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(group.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                    <td class="lef" style="white-space: nowrap">&nbsp;</td>
                </tr>
                <% }
                   } %>
            </table>
        </td>
    </tr>
</table>
<br />
<% }
   if (AwsContainer.AwsInstances.Count > 0)
   { %>
<table width="100%" border="0" cellpadding="0" cellspacing="0">
    <tr>
        <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
            <img src="<%= GARTATRO.General.PathPrefix() %>images/aws_instance16.png" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Instances</strong>
        </td>
    </tr>
    <tr>
        <td valign="top">
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <thead>
                    <tr class="sml">
                        <td class="tblcell" width="30px"></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Region</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Availability zone</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Host</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Name</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Instance id</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>State</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Instance type</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Image id</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Platform</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Architecture</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Cores</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Last seen</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Last tried</strong></td>
                        <td class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                        <td class="tblcell" width="10px">&nbsp;</td>
                    </tr>
                </thead>
                <% if (!License.HasAccessToFeatures())
                   { %>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <tr>
                    <td>
                        <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19"); %>
                    </td>
                </tr>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <% }
                   else
                   {
                       foreach (AwsInstance instance in AwsContainer.AwsInstances)
                       { %>
                <tr>
                    <td width="20" align="center" class="stippel"><img src="<%= GARTATRO.General.PathPrefix() %>images/aws_instance16.png" alt="" width="16" height="16" /></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.Region) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.AvailabilityZone) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.AwsHost) %></td>
                    <td class="lef" style="white-space: nowrap"><a href="<%= GARTATRO.General.PathPrefix() %>asset.aspx?AssetID=<%= HttpUtility.HtmlEncode(instance.AssetId) %>"><%= HttpUtility.HtmlEncode(instance.Name) %></a></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.InstanceId) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.State) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.InstanceType) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.ImageId) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.Platform) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.Architecture) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.CoreCount) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.LastSeen.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.LastTried.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                    <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(instance.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                    <td class="lef" style="white-space: nowrap">&nbsp;</td>
                </tr>
                <% }
                   } %>
            </table>
        </td>
    </tr>
</table>
<br />
<% }
   } %>
