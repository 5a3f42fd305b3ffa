<%@ Page Language="C#" AutoEventWireup="true" Inherits="Asset_Aws_Volumes" Title="" %>
<%@ Import Namespace="GARTATRO.Enums" %>
<%@ Import Namespace="GARTATRO.Models.AWS" %>

    <table width="100%" border="0" cellpadding="0" cellspacing="0">
            <tr>
                <td width="50%" valign="middle" class="compmenu" style="border-bottom: 1px solid #CCCCCC; border-top: 1px solid #CCCCCC; white-space: nowrap;">
                    <img src="<%= GARTATRO.General.PathPrefix() %>images/diskpartition.png" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Volumes</strong> 

                </td>
            </tr>
            <tr>
                <td valign="top">
                    <table width="100%" border="0" cellpadding="2" cellspacing="0">
                        <thead>
                            <tr class="sml"> 
                                <td class="tblcell" width="30px"></td>                                
                                <td class="tblcell" style="white-space: nowrap;"><strong>Volume id</strong></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>Size</strong></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>Type</strong></td>
                                <td class="tblcell" style="white-space: nowrap;"><strong>Encrypted</strong></td>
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
                                        <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=" + (int)Feature.Pluton);  %>
                                    </td>
                                </tr>
                            </table>
                            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                        <%}
                            else
                            { %>
                            <% 
                            foreach (GARTATRO.Models.AWS.AwsVolume a in Volumes) { %>
                            <tr>
                                <td width="20" align="center" class="stippel">
                                    <img src="<%= GARTATRO.General.PathPrefix() %>images/diskpartition.png" alt="" width="16" height="16" /></td>
                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(a.VolumeId)%></td>
                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(GARTATRO.General.FormatMemory(a.Size.ToString(), false))%></td>
                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(a.VolumeType)%></td>
                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(a.Encrypted ? "yes" : "no")%></td>
                                <td class="lef" style="white-space: nowrap"><%= System.Web.HttpUtility.HtmlEncode(a.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss"))%></td>
                                <td class="lef" style="white-space: nowrap">&nbsp;</td>
                            </tr>
                            <% } %>
                        <% } %>
                    </table>
                </td>
            </tr>
    </table>
<br/>
