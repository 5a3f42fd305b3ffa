<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ScanningServerActionsPage" %><%@ Import Namespace="System.Data" %><% if (ShowForm) { %><!DOCTYPE html>
<html>
<head><title>Scanning target</title>
<script src="../../js/chksm.js"></script>
<script>
function sign(f) { var v = ''; ['txtIpstart','txtIpend','txtPingTimeout','SSHPort','txtMon','txtTue','txtWed','txtThu','txtFri','txtSat','txtSun','txtRecurr','SIPPort'].forEach(function (n) { v += f[n].value; }); f.chksm.value = chksm(v); }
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
  <select id="assettypes" name="assetType"><% foreach (DataRow r in AssetTypes.Rows) { %><option value="<%= r["AssetType"] %>"><%= H(r["AssetTypename"]) %></option><% } %></select>
<% } %>
<% if (AssetGroups != null) { %>
  <select id="assetgroups" name="assetGroupSelect"><% foreach (DataRow r in AssetGroups.Rows) { %><option value="<%= r["AssetGroupID"] %>"><%= H(r["AssetGroup"]) %></option><% } %></select>
<% } %>
<% if (Reports != null) { %>
  <select id="reports" name="report"><% foreach (DataRow r in Reports.Rows) { %><option value="<%= H(r["Reportquery"]) %>"><%= H(r["ReportName"]) %></option><% } %></select>
<% } %>
<% if (AwsRegions != null) { %>
  <select id="awsregions" name="awsregions" multiple="multiple"><% foreach (var r in AwsRegions) { %><option value="<%= r.RegionId %>"><%= H(r.Name) %></option><% } %></select>
  <p>Office 365 target: <span id="hasoffice365"><%= ServerHasO365Target %></span>, Intune target: <span id="hasintune"><%= ServerHasIntuneTarget %></span>, every AWS region: <span id="hasallaws"><%= ServerHasAllAwsRegions %></span></p>
<% } %>
    <input type="hidden" name="__EVENTTARGET" value="" />
    <input type="hidden" name="servername" value="<%= H(Request["Servername"]) %>" />
    <input type="hidden" name="UniqueInfo" value="<%= H(Request["UniqueInfo"]) %>" />
    <input type="hidden" name="chksm" value="" /><% if (Edit) { %><input type="hidden" name="UniqueInformation" value="<%= H(Request["UniqueInfo"]) %>" /><% } %>
    Kind <input name="ScanningTarget" value="<%= H(Request["type"]) %>" />
    Target <input name="Target" /> Start IP <input name="<%= Edit ? "Ipstart" : "txtIpstart" %>" value="<%= V("Ipstart", "") %>" /> End IP <input name="<%= Edit ? "Ipend" : "txtIpend" %>" value="<%= V("Ipend", "") %>" />
    Ping time-out <input name="<%= Edit ? "PingTimeout" : "txtPingTimeout" %>" value="<%= V("PingTimeout", "2") %>" /> SSH port <input name="SSHPort" value="<%= V("SSHport", "22") %>" /> SIP port <input name="SIPPort" value="<%= V("SIPport", "5060") %>" />
    Description <input name="<%= Edit ? "Description" : "description" %>" value="<%= V("Description", "") %>" /> Enabled <input type="checkbox" name="<%= Edit ? "Enabled" : "enabledcheck" %>" <%= Checked("Enabled", true) %> />
    <% for (int i = 1; i <= 7; i++) { var d = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" }[i - 1]; %><%= d %> <input type="checkbox" name="ch<%= d %>" <%= Checked("Day" + i, false) %> /> <input name="txt<%= d %>" value="<%= V("Day" + i + "time", "12:00") %>" /><% } %>
    Recurring <input type="checkbox" name="chRecurring" <%= Checked("Recurring", false) %> /> every <input name="txtRecurr" value="<%= V("Waittime", "0") %>" />
    <select name="minhourip"><option>Minutes</option><option <%= Checked("Minutes", true) == "" ? "selected=\"selected\"" : "" %>>Hours</option></select>
    <input type="submit" value="Save" />
  </form>
  <form id="upload" runat="server" enctype="multipart/form-data" action="ScanningServerActions.aspx?action=loadimportranges">
    <input type="hidden" name="servername" value="<%= H(Request["Servername"]) %>" />
    IP ranges (.csv) <asp:FileUpload ID="FileUpload" runat="server" /> Targets (.txt, .csv) <asp:FileUpload ID="FileText" runat="server" />
    <input type="submit" value="Import" />
  </form>
</body>
</html><% } %>