<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ScanningServerActionsPage" %><%@ Import Namespace="System.Data" %><% if (ShowForm) { %><!DOCTYPE html>
<html>
<head><title>Scanning target</title>
<script src="../../js/chksm.js"></script>
<script>
var days = ['txtMon','txtTue','txtWed','txtThu','txtFri','txtSat','txtSun'], nb = '<%= Edit ? "Netbiosdomain" : "DomNetbios" %>';
var signed = { 1: ['DomDNS', nb], 3: ['txtIpstart','txtIpend','txtPingTimeout','SSHPort'].concat(days, ['txtRecurr','SIPPort']), 7: ['Target', nb].concat(days), 8: ['Adsi', nb].concat(days), 9: ['Adsi', nb].concat(days), 10: ['Target', nb, 'txtRecurr'], 11: ['Adsi', nb, 'txtRecurr'] };
function sign(f) { var v = ''; (signed[f.ScanningTarget.value] || []).forEach(function (n) { if (f[n]) v += f[n].value; }); f.chksm.value = chksm(v); }
</script>
</head>
<body>
  <h1>Scanning target of <span id="scanserver"><%= H(Request["Servername"]) %></span></h1>
<% if (CurrentInformation != null) { %>
  <table id="current"><% foreach (DataColumn c in CurrentInformation.Table.Columns) { %><tr><th><%= H(c.ColumnName) %></th><td><%= H(CurrentInformation[c]) %></td></tr><% } %></table>
<% } %>
<% if (ResourceGroupFilter != null) { %>
  <p>Resource groups: <span id="resourcegroups"><%= H(string.Join(",", ResourceGroupFilter.Filters)) %></span></p>
<% } %>
<% if (OUFilters != null) { %>
  <ul id="oufilters"><% foreach (DataRow r in OUFilters.Rows) { %><li><%= H(r["OU"]) %></li><% } %></ul>
  <ul id="sitefilters"><% foreach (DataRow r in SiteFilters.Rows) { %><li><%= H(r["Sitename"]) %></li><% } %></ul>
<% } %>
<% if (CurrentDomainController != null) { %>
  <p id="domaincontroller"><%= H(CurrentDomainController["DomainNetbios"]) %>: <%= H(CurrentDomainController["DomainControllerDns"]) %></p>
<% } %>
  <form method="post" onsubmit="sign(this)" action="ScanningServerActions.aspx?action=<%= Edit ? "actEditScanTarget" : "actaddscanningtarget" %>">
<% if (AssetTypes != null) { %>
  <select id="assettypes" name="assetType"><% foreach (DataRow r in AssetTypes.Rows) { %><option value="<%= r["AssetType"] %>" <%= Selected("AssetType", r["AssetType"]) %>><%= H(r["AssetTypename"]) %></option><% } %></select>
<% } %>
<% if (AssetGroups != null) { %>
  <select id="assetgroups" name="assetGroupSelect"><% foreach (DataRow r in AssetGroups.Rows) { %><option value="<%= r["AssetGroupID"] %>" <%= Selected("AssetGroupID", r["AssetGroupID"]) %>><%= H(r["AssetGroup"]) %></option><% } %></select>
<% } %>
<% if (Reports != null) { %>
  <select id="reports" name="report"><% foreach (DataRow r in Reports.Rows) { %><option value="<%= H(r["Reportquery"]) %>" <%= Selected("Report", r["Reportquery"]) %>><%= H(r["ReportName"]) %></option><% } %></select>
<% } %>
<% if (AwsRegions != null) { %>
  <select id="awsregions" name="awsregions" multiple="multiple"><% foreach (var r in AwsRegions) { %><option value="<%= r.RegionId %>" <%= Selected("RegionId", r.RegionId) %>><%= H(r.Name) %></option><% } %></select>
  <p>Office 365 target: <span id="hasoffice365"><%= ServerHasO365Target %></span>, Intune target: <span id="hasintune"><%= ServerHasIntuneTarget %></span>, every AWS region: <span id="hasallaws"><%= ServerHasAllAwsRegions %></span></p>
<% } %>
    <input type="hidden" name="__EVENTTARGET" value="" />
    <input type="hidden" name="servername" value="<%= H(Request["Servername"]) %>" />
    <input type="hidden" name="UniqueInfo" value="<%= H(Request["UniqueInfo"]) %>" />
    <input type="hidden" name="chksm" value="" /><% if (Edit) { %><input type="hidden" name="UniqueInformation" value="<%= Request["type"] == "1" ? V("Domainname", "") + "(" + V("Netbiosname", "") + ")" : H(Request["UniqueInfo"]) %>" /><% } %>
    Kind <input name="ScanningTarget" value="<%= H(Request["type"]) %>" />
    Target <input name="Target" value="<%= V("Scantarget", V("Name", "")) %>" /> Start IP <input name="<%= Edit ? "Ipstart" : "txtIpstart" %>" value="<%= V("Ipstart", "") %>" /> End IP <input name="<%= Edit ? "Ipend" : "txtIpend" %>" value="<%= V("Ipend", "") %>" />
    Ping time-out <input name="<%= Edit ? "PingTimeout" : "txtPingTimeout" %>" value="<%= V("PingTimeout", "2") %>" /> SSH port <input name="SSHPort" value="<%= V("SSHport", "22") %>" /> SIP port <input name="SIPPort" value="<%= V("SIPport", "5060") %>" />
    Workgroup <input name="<%= Edit ? "workgroup" : "WorkgroupTxt" %>" value="<%= V("Workgroup", "") %>" /> DNS domain <input name="DomDNS" value="<%= V("Domainname", "") %>" />
    NetBIOS domain <input name="<%= Edit ? "Netbiosdomain" : "DomNetbios" %>" value="<%= V("Netbiosdomain", V("Netbiosname", "")) %>" /> AD path <input name="Adsi" value="<%= V("Scantarget", "") %>" />
    OUs <input name="ous" value="<%= Joined(OUFilters, "OU") %>" /> Sites <input name="sites" value="<%= Joined(SiteFilters, "Sitename") %>" /> Resource groups <input name="ResourceGroupFilter" value="<%= ResourceGroupFilter == null ? "" : H(string.Join(",", ResourceGroupFilter.Filters)) %>" />
    Credential <input name="credname" /> User <input name="username" /> Password <input type="password" name="password" /> Application ID <input name="applicationId" />
    New Windows only <input type="checkbox" name="chNewWindowsOnly" <%= Checked("IPIgnoreKnownWindows", false) %> /> Skip Windows <input type="checkbox" name="chWindows" <%= Checked("IPIgnoreWindows", false) %> /> Skip SSH <input type="checkbox" name="chNoSSH" <%= Checked("NoSSH", false) %> />
    Save pinged IPs <input type="checkbox" name="savePingedId" <%= Checked("SavePingedIP", false) %> /> Do not ping <input type="checkbox" name="chPing" <%= Checked("DontPing", false) %> /> Resolve DNS <input type="checkbox" name="<%= Edit ? "chDNSg" : "DNSCheck" %>" <%= Checked("DNS", false) %> />
    Description <input name="<%= Edit ? "Description" : "description" %>" value="<%= V("Description", "") %>" /> Enabled <input type="checkbox" name="<%= Edit ? "Enabled" : "enabledcheck" %>" <%= Checked("Enabled", true) %> />
    <% for (int i = 1; i <= 7; i++) { var d = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" }[i - 1]; %><%= d %> <input type="checkbox" name="ch<%= d %>" <%= Checked("Day" + i, false) %> /> <input name="txt<%= d %>" value="<%= V("Day" + i + "time", "12:00") %>" /><% } %>
    Recurring <input type="checkbox" name="chRecurring" <%= Checked("Recurring", false) %> /> every <input name="txtRecurr" value="<%= V("Waittime", V("EveryXvalue", "0")) %>" />
    <select name="minhourip"><option>Minutes</option><option <%= Checked("Minutes", V("EveryX", "M") == "M") == "" ? "selected=\"selected\"" : "" %>>Hours</option></select>
    <input type="submit" value="Save" />
  </form>
  <form id="upload" runat="server" enctype="multipart/form-data" action="ScanningServerActions.aspx?action=loadimportranges">
    <input type="hidden" name="servername" value="<%= H(Request["Servername"]) %>" />
    IP ranges (.csv) <asp:FileUpload ID="FileUpload" runat="server" /> Targets (.txt, .csv) <asp:FileUpload ID="FileText" runat="server" />
    <input type="submit" value="Import" />
  </form>
</body>
</html><% } %>