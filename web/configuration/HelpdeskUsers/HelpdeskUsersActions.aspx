<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskUsersActionsPage" %><% if (!IsPostBack && (Data.DataSource != null || UserDomains.DataSource != null)) { %>
<!DOCTYPE html>
<html>
<head><title>Help desk users</title></head>
<body>
  <form id="rows" runat="server">
    <asp:GridView ID="UserDomains" runat="server" />
    <asp:GridView ID="Data" runat="server" />
    Users (user|||domain, comma between) <input name="userSelect" size="60" />
    Members (||| between) <input name="selectedgroups" size="60" />
    <button>Save</button>
  </form>
</body>
</html>
<% } %>
