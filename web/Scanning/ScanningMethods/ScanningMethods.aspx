<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ScanningMethodsPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Scanning methods</title></head>
<body>
  <h1>Scanning methods of <span id="scanserver"><%= H(Scanserver) %></span></h1>
  <p>Servers: <% foreach (DataRow r in Servers.Rows) { %><a href="ScanningMethods.aspx?Server=<%= HttpUtility.UrlEncode(r["Servername"].ToString()) %>"><%= H(r["Servername"]) %></a> <% } %>
    | <a href="ScanningTargets.aspx?Servername=<%= HttpUtility.UrlEncode(Scanserver) %>">Scanning targets</a></p>
  <p>Assets: <span id="assets"><%= LicensedAssets %></span></p>
<% if (ServerDetails != null) { %>
  <h2>OU filters</h2>
  <ul id="oufilters"><% foreach (DataRow r in OUfilter.Rows) { %><li><%= H(r["OU"]) %></li><% } %></ul>
  <h2>Site filters</h2>
  <ul id="sitefilters"><% foreach (DataRow r in Sitefilter.Rows) { %><li><%= H(r["Sitename"]) %> (<%= H(r["NetbiosName"]) %>)</li><% } %></ul>
  <h2>Preferred domain controllers</h2>
  <ul id="domaincontrollers"><% foreach (DataRow r in DomainControllers.Rows) { %><li><%= H(r["DomainNetbios"]) %>: <%= H(r["DomainControllerDns"]) %></li><% } %></ul>
<% } %>
</body>
</html>
