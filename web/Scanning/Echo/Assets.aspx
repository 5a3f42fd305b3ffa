<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.EchoAssetsPage" %>
<!DOCTYPE html>
<html>
<head><title>Agent assets</title></head>
<body>
  <h1>Assets that report through the agent</h1>
  <form method="get" action="Assets.aspx">
    In domain <select name="s1"><option value="-1">All</option><option value="1" <%= Request["s1"] == "1" ? "selected" : "" %>>Yes</option><option value="0" <%= Request["s1"] == "0" ? "selected" : "" %>>No</option></select>
    Status <select name="s2"><option value="-1">All</option><option value="1" <%= Request["s2"] == "1" ? "selected" : "" %>>Enabled</option><option value="0" <%= Request["s2"] == "0" ? "selected" : "" %>>Disabled</option></select>
  <% string[] names = { "Computer", "Group", "Unique", "Last report", "Domain", "User", "Last known IP", "OS", "SP", "Description" };
     for (int i = 3; i <= 12; i++) { %>
    <%= names[i - 3] %> <input name="s<%= i %>" value="<%= HttpUtility.HtmlEncode(Request["s" + i]) %>" />
  <% } %>
    Sort <input name="sort" value="<%= Assets.Sort %>" /> Order <input name="order" value="<%= HttpUtility.HtmlEncode(Assets.Order) %>" />
    Rows <input name="top" value="<%= HttpUtility.HtmlEncode(Request["top"]) %>" /> Page <input name="page" value="<%= Assets.Page %>" />
    <input type="submit" value="Show" />
  </form>
  <p id="message"><%= HttpUtility.HtmlEncode(Message) %></p>
  <p>Total: <span id="total"><%= Assets.Total %></span></p>
  <table id="assets">
    <tr><th>Status</th><th>Computer</th><th>Group</th><th>Unique</th><th>Last report</th><th>Domain</th><th>User</th><th>Last known IP</th><th>OS</th><th>SP</th><th>Description</th></tr>
  <% foreach (var a in Assets.Assets) { if (a.DalteLorAssetID == Guid.Empty) continue; %>
    <tr><td><%= a.Status %></td><td><%= HttpUtility.HtmlEncode(a.Computer) %></td><td><%= HttpUtility.HtmlEncode(a.DalteLorGroupName) %></td>
      <td><%= HttpUtility.HtmlEncode(a.ComputerUnique) %></td><td><%= a.LastDalteLor %></td><td><%= HttpUtility.HtmlEncode(a.Domain) %></td>
      <td><%= HttpUtility.HtmlEncode(a.UserName) %></td><td><%= HttpUtility.HtmlEncode(a.LastknownIP) %></td><td><%= HttpUtility.HtmlEncode(a.OScode) %></td>
      <td><%= a.SP %></td><td><%= HttpUtility.HtmlEncode(a.Description) %></td></tr>
  <% } %>
  </table>
</body>
</html>
