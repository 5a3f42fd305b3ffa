<%@ Page Language="C#" AutoEventWireup="true" Inherits="Asset_Aws_SecurityGroups" Title="" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="GARTATRO.Enums" %>
<%@ Import Namespace="GARTATRO.Models.AWS" %>

    <table width="100%" border="0" cellpadding="0" cellspacing="0">
        <tr>
            <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
                <img src="<%= GARTATRO.General.PathPrefix() %>images/awsSecurities.png" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Security groups</strong>
                <%
                    var hasPermissions = InstanceSecurityGroups.Select(x => x.AwsSecurityGroups.Select(y => y.AwsSecurityGroupPermissions.Count()).Sum()).Sum() > 0;
                     if (Licence.HasAccessToFeatures())
                     {
                         if (hasPermissions)
                         {
                      %>
                <a data-expanded="0" class="toggleAllBtn showdetails" style="margin-left: 3px;">
                    <img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" />&nbsp;
                        <span>Show all</span>
                </a>
                <%      }
                    }
                %>
            </td>
        </tr>

        <tr>
            <td valign="top">
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <thead>
                        <tr class="sml">
                            <% if (hasPermissions)
                                { %>
                            <td valign="middle" class="tblcell"></td>
                            <td valign="middle" class="tblcell"></td>
                                <% } %>
                                
                            <td class="tblcell" style="white-space: nowrap;"></td>
                            <td class="tblcell" style="white-space: nowrap;"><strong>Group id</strong></td>
                            <td valign="middle" class="tblcell" width="98%" style="white-space: nowrap;"><strong>Name</strong></td>
                            <td valign="middle" class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                            <td valign="middle" class="tblcell" width="10px">&nbsp;</td>
                        </tr>
                    </thead>
                <% if (!Licence.HasAccessToFeatures())
                    {%>
               </table>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <tr>
                        <td>
                            <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=" + (int)Feature.Pluton);   %>
                        </td>
                    </tr>
                </table>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <% }
                     else
                     { %>
                    <%

                    int i = 0;
                         foreach (var isg in InstanceSecurityGroups)
                         { 
                            foreach (var sg in isg.AwsSecurityGroups){
                    %>
                    <tr class="<% if (sg.AwsSecurityGroupPermissions.Count > 0) {%>collapsableRow <%} if (i % 2 == 0) { %>ne<% } %>">
                        <% if (hasPermissions)
                            { %>
                        <td class="lef">
                            <% if (sg.AwsSecurityGroupPermissions.Count > 0)
                                { %>
                                <img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" class="toggleBtn" data-expanded="0" />
                            <% } %>
                        </td>   
                        <% } %>
                        <td width="20" align="center" class="stippel">
                            <img src="<%= GARTATRO.General.PathPrefix() %>images/Security.png" alt="" width="16" height="16" />
                        </td>
                        <td class="lef" style="white-space: nowrap">
                            <a href="<%= GARTATRO.General.PathPrefix() %>Report/report.aspx?det=web50getassetsbyawssecuritygroupid&title=All%20assets%20with%20security%20group <%= System.Web.HttpUtility.HtmlEncode(sg.GroupId) %>&@AWSSecurityGroupId=<%= System.Web.HttpUtility.HtmlEncode(sg.AwsSecurityGroupId) %>"><%= System.Web.HttpUtility.HtmlEncode(sg.GroupId)%></a>
                        </td>
                        <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(sg.Name)%></td>
                        <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(sg.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss"))%></td>
                        <td class="lef" style="white-space: nowrap">&nbsp;</td>
                    </tr>
                    <% if (sg.AwsSecurityGroupPermissions.Count > 0) { %>
                    <tr style="display: none;">
                          <% if (hasPermissions)
                            { %>
                        <td></td>
                        <td></td>
                          <% } %>
                        <td style="background: white" colspan="5">
                            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                                <tr class="sml">
                                    <td class="tblcell"><img src="<%= GARTATRO.General.PathPrefix() %>images/awsSecurityGroupPermissions.png" alt="" width="16" height="16" hspace="1" align="absbottom" class="titleIcon" /><strong>Permissions</strong>
                                        <%
                                            var hasIpRanges = sg.AwsSecurityGroupPermissions.Select(x => x.AwsSecurityGroupPermissionIpRanges.Count()).Sum() > 0;
                                            if (Licence.HasAccessToFeatures())
                                            {
                                                if (hasIpRanges)
                                                {
                                              %>
                                                    <a data-expanded="0" class="toggleAllBtn showdetails" style="margin-left: 3px;">
                                                        <img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" />&nbsp;
                                                        <span>Show all</span>
                                                    </a>
                                                 <% }
                                            } %>
                                    </td>
                                </tr>
                                <tr>
                                    <td valign="top"><a href="#top"></a>
                                        <table width="100%" border="0" cellpadding="2" cellspacing="0">
                                            <thead>
                                                <tr class="sml">
				                                    <% if (hasIpRanges)
                                                        { %>
				                                    <td valign="middle" class="tblcell"></td>
				                                      <% } %>                                        
                                                    <td class="tblcell"></td>
                                                    <td class="tblcell" style="white-space: nowrap;"><strong>From port</strong></td>
                                                    <td class="tblcell" style="white-space: nowrap;"><strong>To port</strong></td>
                                                    <td class="tblcell" style="white-space: nowrap;"><strong>Protocol</strong></td>
                                                    <td valign="middle" class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                                                    <td valign="middle" class="tblcell" width="98%">&nbsp;</td>
                                                </tr>
                                            </thead>
                                    <% if (!Licence.HasAccessToFeatures())
                                       {%>
                           </table>
                           <table width="100%" border="0" cellpadding="2" cellspacing="0">
                               <tr>
                                   <td>
                                       <%
                                        Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=" + (int)Feature.Pluton);
                                       %>
                                   </td>
                               </tr>
                           </table>
                           <table width="100%" border="0" cellpadding="2" cellspacing="0">
                            <% }
                                     else
                                     { %>
                                     <%

                                       int j = 0;
                                     foreach (AwsSecurityGroupPermission perm in sg.AwsSecurityGroupPermissions)
                                     { %>
                                            <tr class="<% if (perm.AwsSecurityGroupPermissionIpRanges.Count > 0) { %>collapsableRow <% } if (j % 2 == 0) { %>ne<% } %>">
                                                <% if (hasIpRanges)
                                                    { %>
                                                <td class="lef">
                                                    <% if (perm.AwsSecurityGroupPermissionIpRanges.Count > 0)
                                                        { %>
                                                        <img src="<%= GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" class="toggleBtn" data-expanded="0" />
                                                    <% } %>
                                                </td>
                                                <% } %> 
                                                <td class="lef"><img src="<%= GARTATRO.General.PathPrefix() %>images/shield.png" alt="" width="16" height="16" /></td>
                                                <td class="lef" style="white-space: nowrap"><%=System.Web.HttpUtility.HtmlEncode(perm.FromPort)%></td>
                                                <td class="lef" style="white-space: nowrap"><%=System.Web.HttpUtility.HtmlEncode(perm.ToPort)%></td>
                                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(perm.IpProtocol)%></td>
                                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(perm.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss"))%></td>
                                                <td></td>
                                            </tr>
                                              <% if (perm.AwsSecurityGroupPermissionIpRanges.Count > 0) { %>
                                            <tr style="display: none;">
				                                <td></td>
                                                <td style="background: white" colspan="6">
                                                    <table width="100%" border="0" cellpadding="2" cellspacing="0">
                                                        <tr class="sml">
                                                            <td class="tblcell"><img src="<%= GARTATRO.General.PathPrefix() %>images/awsSecurityGroupPermissionIpRanges.png" alt="" width="16" height="16" hspace="1" align="absbottom" class="titleIcon" /><strong>IP ranges</strong></td>                                            
                                                        </tr>
                                                        <tr>
                                                            <td valign="top">
                                                                <a href="#top"></a>
                                                                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                                                                    <thead>
                                                                        <tr class="sml">
                                                                            <td class="tblcell"></td>
                                                                            <td class="tblcell" style="white-space: nowrap;"><strong>IP range</strong></td>
                                                                            <td class="tblcell" style="white-space: nowrap;"><strong>Description</strong></td>
                                                                            <td valign="middle" class="tblcell" style="white-space: nowrap;"><strong>Last Changed</strong></td>
                                                                            <td valign="middle" class="tblcell" width="98%"></td>
                                                                        </tr>
                                                                    </thead>
                                                                    <%
                                int k = 0;
                                                                    foreach (var range in perm.AwsSecurityGroupPermissionIpRanges)
                                                                    { %>
                                                                            <tr class="<% if (k % 2 == 0)
                                                                                          { %>ne<% } %>">
                                                                                <td class="lef">
                                                                                    <img src="<%= GARTATRO.General.PathPrefix() %>images/awsSecurityGroupPermissionIpRanges.png" alt="" width="16" height="16" />
                                                                                </td>
                                                                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(range.CidrIp)%></td>
                                                                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(range.Decription)%></td>                                            
                                                                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(range.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                                                                                <td class="lef"></td>                   
                                                                            </tr>         
                                                                    <% k++;
                                    } %>
                                                                </table>
                                                            </td>
                                                        </tr>
                                                    </table>
                                                </td>
                                            </tr>
                                            <% } %>
                                            <% j++;
                                    }%>
                                        </table>
                                    </td>                                
                                </tr>
                                            <% } %>
                            </table>
                        </td>
                    </tr>
                    <% } %>          
                <%     i++;
                        }
                     } %>
                    <% } %>
                </table>
            </td>
        </tr>
    </table>
    <br />   
