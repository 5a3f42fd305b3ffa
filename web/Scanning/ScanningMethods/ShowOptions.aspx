<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ShowOptionsPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Options</title></head>
<body>
<% foreach (var t in new[] { Options, Sites }) { if (t == null) continue; %>  <table class="options">
    <tr><% foreach (DataColumn c in t.Columns) { %><th><%= H(c.ColumnName) %></th><% } %></tr>
<% foreach (DataRow r in t.Rows) { %>    <tr><% foreach (DataColumn c in t.Columns) { %><td><%= H(r[c]) %></td><% } %></tr>
<% } %>  </table>
<% } %>
</body>
</html>
