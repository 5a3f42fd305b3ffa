<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scanning_Credentials_CurrentCredentials" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Credentials</title></head>
<body>
  <h1>Credentials (<span id="amount"><%= amount %></span>)</h1>
<% if (hasherror) { %>  <p id="hasherror">Some passwords were saved with another credential key and must be entered again.</p><% } %>
  <table id="credentials">
<% foreach (DataRow r in credentials.Rows) { %>    <tr><td><%= r["CredID"] %></td><td><%= Server.HtmlEncode(r["Credname"].ToString()) %></td><td><%= CheckLoginAssigned(r["Username"].ToString()) %></td><td><%= r["Mappings"] %></td></tr>
<% } %>  </table>
  <h2>Global credentials</h2>
  <table id="globalcredentials">
<% foreach (DataRow r in globalcredentials.Rows) { %>    <tr><td><%= r["CredID"] %></td><td><%= Server.HtmlEncode(r["Credname"].ToString()) %></td><td><%= CheckLoginAssigned(r["Username"].ToString()) %></td></tr>
<% } %>  </table>
</body>
</html>
