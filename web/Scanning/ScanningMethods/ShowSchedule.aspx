<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ShowSchedulePage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Schedule</title></head>
<body>
  <table id="schedule">
<% if (Schedule != null) foreach (DataColumn c in Schedule.Table.Columns) { %>    <tr><th><%= H(c.ColumnName) %></th><td><%= H(Schedule[c]) %></td></tr>
<% } %>  </table>
</body>
</html>
