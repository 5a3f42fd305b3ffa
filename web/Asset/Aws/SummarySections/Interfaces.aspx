<%@ Page Language="C#" AutoEventWireup="true" Inherits="Asset_Aws_Interfaces" Title="" %>

    <table width="100%" border="0" cellpadding="0" cellspacing="0">
        <tr>
            <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
                <img src="<%= GARTATRO.General.PathPrefix() %>images/awsinterfaces.gif" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Interfaces</strong>
            </td>
        </tr>
        <tr>
            <td valign="top">
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <thead>
                        <tr class="sml">
                            <td class="tblcell" width="30px"></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Interface id</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Private DNS name</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Private IP address</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Subnet id</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>MAC address</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Owner id</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Status</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Source/dest. check</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Delete on termination</strong></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Attach time</strong></td>
                            <td valign="middle" class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                            <td valign="middle" class="tblcell" width="10px">&nbsp;</td>
                        </tr>
                    </thead>
                <%  if (!Licence.HasAccessToFeatures())
                    {%>
                </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <tr>
                    <td>
                        <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=19"); %>
                    </td>
                </tr>
            </table>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <%}
                    else
                    {
                        foreach (var iface in Interfaces)
                        { %>
                        <tr>
                            <td width="20" align="center" class="stippel">
                                <img src="<%= GARTATRO.General.PathPrefix() %>images/Network.gif" alt="" width="16" height="16" /></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.NetworkInterfaceId) %></td>
                            <td class="lef" style="max-width: 180px; text-overflow: ellipsis; overflow: hidden;"><span style="white-space: pre; text-overflow: '...';" title="<%= HttpUtility.HtmlEncode(iface.PrivateDnsName) %>"><%= HttpUtility.HtmlEncode(iface.PrivateDnsName) %></span></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.PrivateIpAddress) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.SubnetId) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.MacAddress) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.OwnerId) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.Status) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.SourceDestCheck ? "yes" : "no") %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.DeleteOnTermination ? "yes" : "no") %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.AttachTime.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                            <td class="lef" style="white-space: nowrap"><%= HttpUtility.HtmlEncode(iface.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                            <td class="lef" style="white-space: nowrap">&nbsp;</td>
                        </tr>
                    <% }
                    } %>
            </table>
        </td>
    </tr>
</table>
<br/>
