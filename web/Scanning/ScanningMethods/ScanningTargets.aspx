<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scanning_ScanningMethods_ScanningTargets" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Scanning targets</title></head>
<body>
  <h1>Scanning targets of <span id="scanserver"><%= HttpUtility.HtmlEncode(Scanserver) %></span></h1>
  <form method="get" action="ScanningTargets.aspx">
    <input type="hidden" name="Servername" value="<%= HttpUtility.HtmlEncode(Scanserver) %>" />
    Type <input name="type" value="<%= type %>" /> Target <input name="target" value="<%= HttpUtility.HtmlEncode(target) %>" />
    Description <input name="description" value="<%= HttpUtility.HtmlEncode(description) %>" />
    Enabled <select name="enabled"><option value="-1">All</option><option value="1" <%= enabled == 1 ? "selected" : "" %>>Yes</option><option value="0" <%= enabled == 0 ? "selected" : "" %>>No</option></select>
    Rows <input name="amount" value="<%= amount %>" /> Page <input name="page" value="<%= page %>" />
    <input type="submit" value="Show" />
  </form>
  <table id="targets">
    <tr><th>Type</th><th>Target</th><th>Description</th><th>Enabled</th></tr>
  <% foreach (DataRow r in Targets.Rows) { %>
    <tr><td><%= r["Type"] %></td><td><%= HttpUtility.HtmlEncode(r["Target"].ToString()) %></td><td><%= HttpUtility.HtmlEncode(r["Description"].ToString()) %></td>
      <td><input type="checkbox" disabled="disabled" <%= ConvertChecked(Convert.ToBoolean(r["Enabled"]).ToString()) %> /></td></tr>
  <% } %>
  </table>
</body>
</html>
