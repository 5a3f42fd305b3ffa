<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scanning_Credentials_CredentialsMappings" %>
<!DOCTYPE html>
<html>
<head><title>Credential mappings</title></head>
<body>
  <h1>Credential mappings (<span id="amount"><%= CredentialMappings.Item1 %></span>)</h1>
  <table id="mappings">
<% foreach (var m in CredentialMappings.Item2.Values) { foreach (var c in m.Credentials) { %>    <tr><td><%= m.MappingType %></td><td><%= Server.HtmlEncode(m.TargetId) %></td><td><%= c.Key %></td><td><%= Server.HtmlEncode(c.Value.Name) %></td></tr>
<% } } %>  </table>
</body>
</html>
