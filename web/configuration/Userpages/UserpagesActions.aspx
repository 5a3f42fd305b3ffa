<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.UserpagesActionsPage" %><% if (Request["action"] == "getallowedadmins") { %>
<!DOCTYPE html>
<html>
<head><title>Allowed administrators</title></head>
<body>
  <form id="found" runat="server">
    <p>Administrators found: <%= Count %></p>
    <asp:GridView ID="Admins" runat="server" />
  </form>
</body>
</html>
<% } %>
