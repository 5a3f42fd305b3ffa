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
</body>
</html>
