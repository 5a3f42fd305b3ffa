<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.PackageSharesPage" %>
<%@ Import Namespace="System.Data" %>
<% if (ShowPage) { %><!DOCTYPE html>
<html>
<head><title>Package shares</title></head>
<body>
  <h1>Package shares</h1>
  <p><a href="../../deployment/default.aspx">Deployment</a> | <a href="PackageShares.aspx">Package shares</a></p>
<% if (Action == null) { %>
  <h2>Default package share</h2>
  <p id="defaultShare"><%= H(PackageShare["DefaultPackageShare"]) %> (<%= H(PackageShare["DefaultShareUsername"]) %>) <a href="PackageShares.aspx?action=editshare">Edit</a></p>
  <p>Default run mode: <%= H(Settings["DeploymentRunMode"]) %></p>
  <% if (HashError) { %><p id="hashError">Some share passwords were saved with another encryption key: enter them again.</p><% } %>
  <h2>IP locations</h2>
  <table id="locations">
    <tr><th>Location</th><th>Start IP</th><th>End IP</th><th>Share</th><th>User</th><th></th></tr>
  <% foreach (DataRow r in IprangeLocations.Rows) { %>
    <tr><td><%= H(r["IPLocation"]) %></td><td><%= H(r["StartIP"]) %></td><td><%= H(r["EndIP"]) %></td><td><%= H(r["PackageShare"]) %></td><td><%= H(r["ShareUsername"]) %></td>
      <td><a href="PackageShares.aspx?action=editsharelocation&amp;LocationID=<%= r["LocationID"] %>">Edit</a></td></tr>
  <% } %>
  </table>
<% } %>
<% if (Action == "editshare") { %>
  <h2>Default package share</h2>
  <form id="form1" runat="server">
    <p>Share <input name="share" value="<%= H(PackageShare["DefaultPackageShare"]) %>" /> User <input name="name" value="<%= H(PackageShare["DefaultShareUsername"]) %>" />
      Password <input type="password" name="password" value="<%= PasswordEmpty ? "" : "*****" %>" /></p>
    <p><input type="submit" value="Save" /></p>
  </form>
<% } %>
<% if (Action == "editsharelocation" && CurrentIPLocation != null) { %>
  <h2>Package share of <%= H(CurrentIPLocation["IPLocation"]) %></h2>
  <form id="form2" runat="server"><input type="hidden" name="LocationID" value="<%= CurrentIPLocation["LocationID"] %>" />
    <p>Share <input name="SharePackage" value="<%= H(CurrentIPLocation["PackageShare"]) %>" /> User <input name="ShareUsername" value="<%= H(CurrentIPLocation["ShareUsername"]) %>" />
      Password <input type="password" name="SharePassword" value="<%= string.IsNullOrEmpty(Convert.ToString(CurrentIPLocation["SharePassword"])) ? "" : "*****" %>" /></p>
    <p><input type="submit" value="Save" /></p>
  </form>
<% } %>
</body>
</html>
<% } %>
