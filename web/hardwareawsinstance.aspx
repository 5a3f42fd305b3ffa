<%@ Page Language="C#" MasterPageFile="~/asset.master" AutoEventWireup="false" ResponseEncoding="utf-8" EnableViewState="false" EnableEventValidation="false" %>
<%@ MasterType VirtualPath="~/asset.master" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="GARTATRO.Models.AWS" %>

<asp:Content ContentPlaceHolderID="assethead" runat="server"></asp:Content>
<asp:Content ContentPlaceHolderID="assetdetail" runat="server">
    <%  GARTATRO.User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.LimitedAccess);%>
    <%
        string dn = "";
        string mainDet = Request["maindet"];
        string subDet = Request["subdet"];

        GARTATRO.Controllers.Aws.AwsController c = new GARTATRO.Controllers.Aws.AwsController(new GARTATRO.DAL.AwsRepository());
        GARTATRO.Models.AWS.AwsInstance instance = c.GetAwsInstanceAndExtrasByAwsAssetId(Convert.ToInt32(Request["assetid"]), true, false, false, false, false, false, false, false, true);

        string[] allowedSubDets = { "awsinstance", "awsami", "awstags", "awshost", "awsnetwork", "awsinterfaces", "awsvolumes" };
        System.Data.DataTable dt = null;
        if (subDet.ToLower() != "awssecuritygroups" && Array.IndexOf(allowedSubDets, subDet.ToLower()) >= 0)
        {
            dt = GARTATRO.DB.ExecuteObject("Web50hw" + subDet, true, GARTATRO.DB.NewDBParameter("@AssetID", Request["assetid"]),
                                                               GARTATRO.DB.NewDBParameter("@AWSAmiId", instance.AwsAmiId),
                                                               GARTATRO.DB.NewDBParameter("@AWSInstanceId", instance.AwsInstanceId),
                                                                GARTATRO.DB.NewDBParameter("@AWSHostId", instance.AwsHostId));
        }

        string fileName = subDet;
        

    %>
    <table width="100%" border="0" cellpadding="0" cellspacing="0">
        <tr>
            <td width="100%" valign="top">
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <tr>
                        <td valign="middle" class="bolletje" width="16">
                            <span style="height: 14px; width: 14px; vertical-align: middle; display: inline-block;">
                                <img src="<% =GARTATRO.General.PathPrefix()%>images/aws_instance16.png" width="16" height="16" hspace="2" align="absbottom" /></span><a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSInstance&amp;long=1" class="<% =GARTATRO.General.getSubclass("AWSInstance")%>">Instance</a>
                        </td>
                        <td valign="middle" class="bolletje" width="16">
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/aws_ami16.png" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSAMI&amp;long=1" class="<% =GARTATRO.General.getSubclass("AWSAMI")%>">AMI
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/aws_tags16.png" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSTags&amp;long=0" class="<% =GARTATRO.General.getSubclass("AWSTags")%>">Tags
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/Host1_16.png" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSHost&amp;long=1" class="<% =GARTATRO.General.getSubclass("AwsHost")%>">Host
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/hardware.gif" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSNetwork&amp;long=0" class="<% =GARTATRO.General.getSubclass("AWSNetwork")%>">Network
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/awsinterfaces.gif" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSInterfaces&amp;long=0" class="<% =GARTATRO.General.getSubclass("AWSInterfaces")%>">Interfaces
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/awsvolumes.png" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSVolumes&amp;long=0" class="<% =GARTATRO.General.getSubclass("AWSVolumes")%>">Volumes
                            </a>
                        </td>
                        <td>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/awsSecurities.png" width="16" height="16" hspace="2" align="absbottom" />
                            <a href="hardwareawsinstance.aspx?AssetID=<%=Server.UrlEncode(Request["assetid"])%>&amp;maindet=<%=Server.HtmlEncode(Request["maindet"])%>&amp;cfgname=aws&amp;subdet=AWSSecurityGroups&amp;long=0" class="<% =GARTATRO.General.getSubclass("AWSSecurityGroups")%>">Security groups
                            </a>
                        </td>
                    </tr>
                </table>
            </td>
        </tr>
        <% if (mainDet == "awsinstance" && !Master.license.HasAccessToFeatures() && subDet.ToLower() != "awsnetwork")
        { %>
        <tr>
            <td>
                <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=" + (int)GARTATRO.Enums.Features.AwsAccount);%>
            </td>
        </tr>

        <%}
        else
        {
            if (dt == null && instance.AwsInstanceSecurityGroups.Count > 0)
            {
        %>
        <tr>
            <td>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <tbody>
                        <tr>
                            <td valign="middle">
                                <div>
                                    <img src="<%=GARTATRO.General.PathPrefix()%>images/awsSecurities.png" alt="" width="16" height="16" hspace="1" align="absbottom" /><strong>Security groups</strong>
                                    <% if (Master.license.HasAccessToFeatures())
                                        { %>
                                    <a data-expanded="0" class="toggleAllBtn showdetails" style="margin-left: 3px;">
                                        <img src="<% =GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" />&nbsp;
                                    <span>Show all</span>
                                    </a>
                                    <%} %>
                                </div>
                            </td>
                        </tr>
                    </tbody>
                </table>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <tbody>
                        <tr>
                            <%  if (!Master.license.HasAccessToFeatures())
                                { %>
                </table>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                    <tr>
                        <td>
                            <% Server.Execute(GARTATRO.General.PathPrefix() + "FeatureError.aspx?assetpage=1&feature=" + (int)GARTATRO.Enums.Features.AwsAccount);%>
                        </td>
                    </tr>
                </table>
                <table width="100%" border="0" cellpadding="2" cellspacing="0">
                            <%}
                                else
                                {
                                    var numberSecurityGroup = 0;
                                    foreach (AwsInstanceSecurityGroup instanceSecurityGroup in instance.AwsInstanceSecurityGroups)
                                    {
                                        foreach (AwsSecurityGroup securityGroup in instanceSecurityGroup.AwsSecurityGroups)
                                        {%>
                        <tr class="<% if (securityGroup.AwsSecurityGroupPermissions.Count > 0)
                                        {%>collapsableRow <% }
                            if (numberSecurityGroup % 2 == 0)
                            {%>ne<% }%>">
                            <td class="lef">
                                <% if (securityGroup.AwsSecurityGroupPermissions.Count > 0)
                                    {%>
                                <img src="<% =GARTATRO.General.PathPrefix()%>images/expand.gif" alt="" width="9" height="9" class="toggleBtn" data-expanded="0" />
                                <% }%>
                            </td>
                            <td width="20" align="center" class="stippel">
                                <img src="<% =GARTATRO.General.PathPrefix()%>images/Security.png" alt="" width="16" height="16" />
                            </td>
                            <td class="lef" style="white-space: nowrap">
                                <a href="<% =GARTATRO.General.PathPrefix()%>Report/report.aspx?det=web50getassetsbyawssecuritygroupid&title=All%20assets%20with%20security%20group <%=Server.HtmlEncode(securityGroup.GroupId)%>&@AWSSecurityGroupId=<%=HttpUtility.HtmlEncode(securityGroup.AwsSecurityGroupId)%>"><%=Server.HtmlEncode(securityGroup.GroupId)%></a>
                            </td>
                            <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(securityGroup.Name)%></td>
                            <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(securityGroup.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss"))%></td>
                            <td class="lef" style="white-space: nowrap">&nbsp;</td>
                        </tr>
                        <% // List permissions per security group.
                                                if (securityGroup.AwsSecurityGroupPermissions.Count > 0)
                                                { %>
                        <tr>
                            <td>&nbsp;</td>
                            <td colspan="8" valign="top">
                                <table class="collapsableBody" width="100%" border="0" cellpadding="2" cellspacing="0">
                                    <tbody>
                                        <tr>
                                            <td valign="middle">
                                                <div>
                                                    <img src="<%=GARTATRO.General.PathPrefix()%>images/awsSecurityGroupPermissions.png" alt="" width="16" height="16" hspace="1" align="absbottom" class="titleIcon" /><strong>Permissions</strong>
                                                    <% if (Master.license.HasAccessToFeatures())
                                                        { %>
                                                    <a data-expanded="0" class="toggleAllBtn showdetails" style="margin-left: 3px;">
                                                        <img src="<% =GARTATRO.General.PathPrefix() %>images/expand.gif" alt="" width="9" height="9" />&nbsp;
                                                        <span>Show all</span>
                                                    </a>
                                                    <%} %>
                                                </div>
                                            </td>
                                        </tr>
                                    </tbody>
                                </table>
                                <table class="collapsableBody" width="100%" border="0" cellpadding="2" cellspacing="0">
                                    <tbody>
                                        <tr>
                                            <th class="lef"></th>
                                            <th width="20" valign="middle" class="lef"></th>
                                            <th class="lef" style="white-space: nowrap">From port</th>
                                            <th class="lef" align="left" width="50">To port</th>
                                            <th class="lef" style="white-space: nowrap">Protocol</th>
                                            <th class="lef" style="white-space: nowrap">Last changed</th>
                                            <th valign="middle" class="th" style="white-space: nowrap">&nbsp;</th>
                                        </tr>
                                        <%
                                                        int permNo = 0;
                                                        foreach (AwsSecurityGroupPermission permission in securityGroup.AwsSecurityGroupPermissions)
                                                        {
                                        %>
                                        <tr class="<% if (permission.AwsSecurityGroupPermissionIpRanges.Count > 0)
                                            {%>collapsableRow <% }
                if (permNo % 2 == 0)
                {%>ne<% }%>">
                                            <td class="lef">
                                                <% if (permission.AwsSecurityGroupPermissionIpRanges.Count > 0)
                                                    {%>
                                                <img src="<% =GARTATRO.General.PathPrefix()%>images/expand.gif" alt="" width="9" height="9" class="toggleBtn" data-expanded="0" />
                                                <% }%>
                                            </td>
                                            <td class="lef">
                                                <img src="<% =GARTATRO.General.PathPrefix()%>images/shield.png" alt="" width="16" height="16" /></td>
                                            <td class="lef" style="white-space: nowrap"><%=HttpUtility.HtmlEncode(permission.FromPort) %></td>
                                            <td class="lef" style="white-space: nowrap"><%=HttpUtility.HtmlEncode(permission.ToPort) %></td>
                                            <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(permission.IpProtocol)%></td>
                                            <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(permission.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss")) %></td>
                                            <td valign="middle" class="lef" width="100%">&nbsp;</td>
                                        </tr>
                                        <% if (permission.AwsSecurityGroupPermissionIpRanges.Count > 0)
                                            { %>
                                        <tr>
                                            <td>&nbsp;</td>
                                            <td colspan="6" valign="top">
                                                <table class="collapsableBody" width="100%" border="0" cellpadding="2" cellspacing="0">
                                                    <tr>
                                                        <td valign="middle">
                                                            <div>
                                                                <img src="<%=GARTATRO.General.PathPrefix()%>images/ip.png" alt="" width="16" height="16" hspace="1" align="absbottom" class="titleIcon" /><strong>IP Ranges</strong>
                                                            </div>
                                                        </td>
                                                    </tr>
                                                </table>
                                                <table class="collapsableBody" width="100%" border="0" cellpadding="2" cellspacing="0">
                                                    <tr>
                                                        <th class="lef"></th>
                                                        <th class="lef" style="white-space: nowrap">IP</th>
                                                        <th class="lef" style="white-space: nowrap">Description</th>
                                                        <th class="lef" style="white-space: nowrap">Last changed</th>
                                                        <th valign="middle" class="th" style="white-space: nowrap">&nbsp;</th>
                                                    </tr>
                                                    <% int ipRangeNo = 0;
                                                        foreach (AwsSecurityGroupPermissionIpRange ipRange in permission.AwsSecurityGroupPermissionIpRanges)
                                                        {
                                                    %>
                                                    <tr class="<% if (ipRangeNo % 2 == 0)
                                                    {%>ne<% }%>">
                                                        <td class="lef">
                                                            <img src="<% =GARTATRO.General.PathPrefix()%>images/ip.png" alt="" width="16" height="16" />
                                                        </td>
                                                        <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(ipRange.CidrIp)%></td>
                                                        <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(ipRange.Decription)%></td>
                                                        <td class="lef" style="white-space: nowrap"><%=Server.HtmlEncode(ipRange.LastChanged.ToString(GARTATRO.User.Current().DateFormat + " HH:mm:ss"))%></td>
                                                        <td valign="middle" class="lef" width="100%">&nbsp;</td>
                                                    </tr>
                                                    <% ipRangeNo++;
                                                        }%>
                                                </table>
                                            </td>
                                        </tr>
                                        <%
                                            }
                                            ++permNo;
                                        }
                                        %>
                                </table>
                            </td>
                        </tr>
                        <% // End list permissions per security group.
                                                }
                        %>
                                </table>
                            </td>
                        </tr>
                        <%
                                            }
                                            ++numberSecurityGroup;
                                        }
                                    }        %>
                </table>
            </td>
        </tr>
    </table>
    <br />
    <%
        }
            int i = 0;

            if (dt != null && dt.Rows.Count > 0)
            {
                int rowNo = 0;
                if (Request["long"] == "1")
                {
    %>
    <tr>
        <td>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <% foreach (DataRow row1 in dt.Rows)
                    {
                        rowNo++;
                %>
                <tr>
                    <% if (Request["maindet"] != null)
                        { %>
                    <td colspan="4" class="mhead lijntje" style="border-top: 1px solid #CCCCCC; height: 19px">
                        <% }
                        else
                        { %>
                        <td colspan="4" class="mhead lijntje" style="height: 19px">
                            <% }
                            switch (fileName.ToLower())
                            {
                                case "awsinstance":
                                    fileName = "aws_instance16";
                                    break;
                                case "awsami":
                                    fileName = "aws_ami16";
                                    break;
                                case "awshost":
                                    fileName = "host1_16";
                                    break;
                            } %>
                            <img src="<% =GARTATRO.General.PathPrefix()%>images/<%=Server.HtmlEncode(fileName)%>.png" align="absbottom" />&nbsp;<%=Server.HtmlEncode(subDet) %>
                            <% if (dt.Rows.Count > 1)
                                { %>
                            <%= rowNo %>
                            <%}
                                %>
                        </td>
                </tr>
                <tr>
                    <%i = 1;
                        foreach (DataColumn col in dt.Columns)
                        {
                            if (GARTATRO.Strings.LCase(col.Caption) != "notscanned")
                            {%>
                </tr>
                <% if (row1[col.Caption].ToString() != "")
                    { %>
                <tr <% if ((i % 2) == 0)
                    { %>class="ne"
                        <%
                    } %>>
                    <td align="right" valign="top" class="stippel" width="24" style="white-space: nowrap">&nbsp;&nbsp;&nbsp;</td>
                    <td align="right" valign="top" class="stippel" style="white-space: nowrap"><b><%=Server.HtmlEncode(col.Caption)%>:&nbsp;</b></td>
                    <td valign="top" class="stippel" style="white-space: nowrap"><%=HttpUtility.HtmlEncode(row1[col.Caption])%></td>
                    <td valign="top" class="stippel" width="100%">&nbsp;</td>
                </tr>
                <% i = i + 1;
                                    }
                            }
                        }
                    }
                    %>
            </table>
        </td>
    </tr>
    <%
    }
    else
    { %>
    <tr>
        <td>
            <%   i = 1;
                if (subDet.ToLower() == "awsnetwork")
                {%>
            <table width="100%" border="0" cellpadding="2" cellspacing="0">
                <tr>
                    <td valign="middle"><strong>Network Interfaces</strong></td>
                </tr>
                <tr>
                    <td>
                        <table width="100%" border="0" cellpadding="2" cellspacing="0">
            <%
                i = 1;
                int rowIndex = 0;
                foreach (DataRow row1 in dt.Rows)
                {
                    if (rowIndex > 0 && row1["LastSeen"].ToString() != "" && row1["IfDescription"].ToString() == dt.Rows[rowIndex - 1]["IfDescription"].ToString() && row1["ipaddress"].ToString() == dt.Rows[rowIndex - 1]["ipaddress"].ToString())
                    {
                        //do nothing
                    }
                    else
                    {%>
            <tr <% if ((i % 2) == 0)
                { %>class="ne"
                            <%               } %>>
                <td width="20" align="center" class="stippel">
                    <img src="<% =GARTATRO.General.PathPrefix()%>images/hardware.gif" alt="" width="16" height="16" /></td>
                <td class="lef" style="white-space: nowrap"><%=HttpUtility.HtmlEncode(row1["ipaddress"])%></td>
                <td class="lef" style="white-space: nowrap"><%=HttpUtility.HtmlEncode(row1["Mac Address"])%></td>
                <td class="lef" style="white-space: nowrap">
                    <% if (row1["switchassetid"].ToString() != "")
                        {%>
                    <img src="<% =GARTATRO.General.PathPrefix() %>images/switch16.png" width="16" height="16" align="absbottom" />
                    <a class="popup" rel="<%=HttpUtility.HtmlEncode(row1["switchassetid"])%>" href="<% =GARTATRO.General.PathPrefix() %>asset.aspx?assetid=<%=HttpUtility.HtmlEncode(row1["switchassetid"])%>"><%=HttpUtility.HtmlEncode(row1["switchassetname"])%></a>
                    <img src="<% =GARTATRO.General.PathPrefix() %>images/ethernet-connected.png" height="12" align="textbottom" />

                    <% if (string.IsNullOrEmpty(row1["IfDescription"].ToString()) && !string.IsNullOrEmpty(row1["Portname"].ToString()))
                        {%>
                    port <%=HttpUtility.HtmlEncode(row1["Portname"])%>
                    <%}
                        else
                        {%>
                    <%=HttpUtility.HtmlEncode(row1["ifIndex"]) %> | <%=HttpUtility.HtmlEncode(row1["IfDescription"]) %>
                    <%if (!string.IsNullOrEmpty(row1["ifName"].ToString()))
                        { %>(<%=HttpUtility.HtmlEncode(row1["ifName"]) %>
                    <%if (!string.IsNullOrEmpty(row1["ifAlias"].ToString()))
                        { %>
                    - <%=HttpUtility.HtmlEncode(row1["ifAlias"]) %><% } %>)<%}
                                                                                                                                } %>
                    <%}%>

    
             
                </td>
                <td class="lef" style="white-space: nowrap;">
                    <% if (row1["LastSeen"].ToString() != "")
                        {%>
                    <span><%=((DateTime)row1["LastSeen"]).ToString(GARTATRO.User.Current().DateTimeFormat) %></span>
                    <%} %>
                </td>
                <td class="lef" style="white-space: nowrap">&nbsp;</td>
            </tr>
            <%i = i + 1;
                    }
                    rowIndex++;
                }
                %>
        </table>
        </td>
    </tr>
    </table>
    <%}
                else
                {

                    if (subDet.ToLower() == "awssecuritygroups")
                    {%>
                        abc
    <%
                    }
                    else
                    {%>
    <table width="100%" border="0" cellpadding="2" cellspacing="0" style="border-top: 1px solid #CCCCCC;">
        <tr>
            <td width="10" class="tblcell">&nbsp;</td>

            <% foreach (DataColumn col in dt.Columns)
                {
                    dn = col.Caption;%>
            <td valign="middle" class="tblcell" style="white-space: nowrap"><%=Server.HtmlEncode(col.Caption)%></td>
            <%}%>
        </tr>
        <% foreach (DataRow row1 in dt.Rows)
            {
                if (GARTATRO.Strings.LCase(dn) != "notscanned")
                { %>
        <tr <% if ((i % 2) == 0)
            { %>class="ne"
                <%
            } %>>
            <td width="16" valign="top" class="stippel">
                <%   fileName = subDet.ToLower();
                    switch (fileName)
                    {
                        case "awstags":
                            fileName = "aws_tags16.png";
                            break;
                        case "awssecuritygroups":
                            fileName = "hardware.gif";
                            break;
                        case "awsinterfaces":
                            fileName = "network.gif";
                            break;

                        default:
                            fileName = subDet + ".png";
                            break;

                    }%>
                <img src="<% =GARTATRO.General.PathPrefix()%>images/<%=Server.HtmlEncode(fileName)%>" width="16" height="16" />
                <% int colCounter = 0;%>
            </td>
            <%   foreach (DataColumn col in dt.Columns)
                    {
                        colCounter++;
            %>


            <td valign="top" <% if (colCounter != 1)
                { %>class="cll"
                align="left"
                <%} else { %>class="stippel"
                <%} %>
                style="max-width: 200px">
                <% switch (col.Caption.ToLower())
                    {
                    case "source-dest check":
                    case "delete on termination":
                    case "encrypted":
                        if (!string.IsNullOrEmpty(HttpUtility.HtmlEncode(row1[col.Caption])) && Convert.ToBoolean(HttpUtility.HtmlEncode(row1[col.Caption])))
                        {
                %>
                                                            yes
                        <%break;
                        }
                        else
                        {%>
                                                            no
                        <%}
                        break;
                    case "attached":
                    case "last changed":
                        %><%=((DateTime)row1[col.Caption]).ToString(GARTATRO.User.Current().DateTimeFormat) %>
                <%
                        break;
                    case "size":
                        %><%=GARTATRO.General.FormatMemory(Server.HtmlEncode(row1[col.Caption].ToString()), false) %>
                <%
                        break;
                    default:
                            %><%=Server.HtmlEncode(row1[col.Caption].ToString()) %>
                <%
                        break;
                    } %>
            </td>
            <%} %>
        </tr>
        <% i = i + 1;
                            }

                        }%>
    </table>
    <%}%>
    <%}%>
        </td>
    </tr>
    <%}
            }
            else
            {%>
    <tr>
        <td>
            <br />
            &nbsp;No information found<br />
            <br />
        </td>
    </tr>
    <%}
        }%>
    </table>
</asp:Content>
