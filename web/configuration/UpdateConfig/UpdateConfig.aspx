<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.UpdateConfigPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Update settings</title></head>
<body>
  <h1>Update settings</h1>
  <p><label><input type="checkbox" id="updatecheck" <%= UpdateCheck ? "checked='checked'" : "" %>
    onclick="location.href='UpdateConfig.aspx?action=update&amp;description=' + encodeURIComponent(this.parentNode.textContent.trim()) + '&amp;value=' + this.checked" />
    Check for updates</label></p>
  <h2>Scanning servers</h2>
  <ul id="servers">
  <% foreach (DataRow r in Scanservers.Rows) { %>
    <li><%= H(r["Servername"]) %></li>
  <% } %>
  </ul>
</body>
</html>
