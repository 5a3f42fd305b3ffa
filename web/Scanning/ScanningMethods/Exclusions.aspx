<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ExclusionsPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Scanning exclusions</title></head>
<body>
  <h1>Scanning exclusions of <span id="scanserver"><%= H(Scanserver) %></span></h1>
  <p>Servers: <% foreach (DataRow r in Servers.Rows) { %><a href="Exclusions.aspx?Server=<%= HttpUtility.UrlEncode(r["Servername"].ToString()) %>"><%= H(r["Servername"]) %></a> <% } %></p>
  <h2>IP addresses</h2>
  <ul id="ipexclude"><% foreach (DataRow r in IpExclude.Rows) { %><li><%= H(r["IPaddress"]) %> (<%= H(r["Comment"]) %>)</li><% } %></ul>
  <h2>Assets not to scan</h2>
  <ul id="donotscan"><% foreach (DataRow r in Donotscan.Rows) { %><li><%= H(r["AssetName"]) %> (<%= H(r["Comment"]) %>)</li><% } %></ul>
  <h2>Asset types</h2>
  <ul id="typeexclude"><% foreach (DataRow r in ExcludeType.Rows) { %><li><%= H(r["AssetTypename"]) %> (<%= H(r["Comment"]) %>)</li><% } %></ul>
  <h2>Domains</h2>
  <ul id="domainexclude"><% foreach (DataRow r in ExcludeDomain.Rows) { %><li><%= H(r["DomainName"]) %> (<%= H(r["Comment"]) %>)</li><% } %></ul>
  <h2>Ignored events (every server)</h2>
  <ul id="eventignore"><% foreach (DataRow r in EventIgnore.Rows) { %><li><%= H(r["Sourcename"]) %> <%= H(r["Eventcode"]) %> (<%= H(r["Comment"]) %>)</li><% } %></ul>

  <h2>Add an exclusion</h2>
  <form method="post" action="ScanningServerActions.aspx?action=acteditexclusion" data-chksm="excludewindows domainName IPaddress">
    <input type="hidden" name="__EVENTTARGET" value="" />
    Kind <select name="exclusions"><option value="1">computer</option><option value="2">domain</option><option value="3">asset types</option><option value="4">IP address or range</option><option value="5">event</option></select>,
    only its field: computer <input name="excludewindows" /> domain <input name="domainName" /> asset types (numbers, commas) <input name="excludedTypes" />
    IP address or range (a-b) <input name="IPaddress" /> event source <input name="Sourcename" /> ID <input name="EventID" /><br />
    Comment <input name="comment" /> for <input type="checkbox" name="isGlobal" /> every server or <% foreach (DataRow r in Servers.Rows) { %><input type="checkbox" name="server<%= H(r["Servername"]) %>" <%= r["Servername"].ToString() == Scanserver ? "checked=\"checked\"" : "" %> /> <%= H(r["Servername"]) %> <% } %>
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="ScanningServerActions.aspx?action=ipexcludeadd" data-chksm="IPaddress">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="servername" value="<%= H(Scanserver) %>" />
    IP address <input name="IPaddress" /><input type="hidden" name="chksm" /><button>Exclude</button>
  </form>
  <form method="post" action="ScanningServerActions.aspx?action=frmaddexclusion" data-chksm="exclude">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="servername" value="<%= H(Scanserver) %>" />
    Asset not to scan <input name="exclude" /> comment <input name="comment" /> <input type="checkbox" name="isGlobal" value="true" /> every server
    <input type="hidden" name="chksm" /><button>Exclude</button>
  </form>
  <form method="post" action="ScanningServerActions.aspx?action=addDomainExclusion" data-chksm="domainToExclude">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="Servername" value="<%= H(Scanserver) %>" />
    Domain <input name="domainToExclude" /> <input type="checkbox" name="isGlobal" value="true" /> every server<input type="hidden" name="chksm" /><button>Exclude</button>
  </form>
  <form method="post" action="ScanningServerActions.aspx?action=addtypeexclusion">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="Servername" value="<%= H(Scanserver) %>" />
    Asset types (numbers, commas) <input name="excludedTypes" /> <input type="checkbox" name="isGlobal" value="true" /> every server<button>Exclude</button>
  </form>
  <form method="post" enctype="multipart/form-data" action="ScanningServerActions.aspx?action=addscanningtext">
    <input type="hidden" name="__EVENTTARGET" value="" />
    Read names from a file (.txt, .csv) <input type="file" name="FileText" /><button>Read</button>
  </form>

  <h2>Change or delete an exclusion</h2>
  <form method="post" action="ScanningServerActions.aspx?action=changeExclusionServers">
    <input type="hidden" name="__EVENTTARGET" value="" />
    Servers of <select name="type"><option value="1">computer</option><option value="2">domain</option><option value="3">asset type (its name)</option><option value="4">IP address</option></select>
    <input name="target" />: <% foreach (DataRow r in Servers.Rows) { %><input type="checkbox" name="server<%= H(r["Servername"]) %>" /> <%= H(r["Servername"]) %> comment <input name="comment<%= H(r["Servername"]) %>" /> <% } %><button>Change</button>
  </form>
<% foreach (var kind in new[] { new { Type = "4", Name = "IP address", Table = IpExclude, Column = "IPaddress" }, new { Type = "1", Name = "asset", Table = Donotscan, Column = "AssetName" },
     new { Type = "3", Name = "asset type", Table = ExcludeType, Column = "AssetTypename" }, new { Type = "2", Name = "domain", Table = ExcludeDomain, Column = "DomainName" } }) { %>
  <form method="post" action="ScanningServerActions.aspx?action=delExclude">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="type" value="<%= kind.Type %>" /><input type="hidden" name="Servername" value="<%= H(Scanserver) %>" />
    Delete <%= kind.Name %> <select name="target"><% foreach (DataRow r in kind.Table.Rows) { %><option><%= H(r[kind.Column]) %></option><% } %></select>
    <input type="checkbox" name="excludeOption" value="all" /> from every server<button>Delete</button>
  </form>
<% } %>
  <form method="post" action="ScanningServerActions.aspx?action=delExclude">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="type" value="5" />
    Delete ignored event <select name="eventid"><% foreach (DataRow r in EventIgnore.Rows) { %><option value="<%= r["IgnoreID"] %>"><%= H(r["Sourcename"]) %> <%= H(r["Eventcode"]) %></option><% } %></select><button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
