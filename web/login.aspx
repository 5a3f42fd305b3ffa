<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
  <form id="form1" runat="server">
    <h1>Sign in</h1>
    <p><asp:Label ID="Message" runat="server" EnableViewState="false" /></p>
    <p><label>Domain <asp:TextBox ID="Domain" runat="server" /></label></p>
    <p><label>User <asp:TextBox ID="UserName" runat="server" /></label></p>
    <p><label>Password <asp:TextBox ID="Password" runat="server" TextMode="Password" /></label></p>
    <p><asp:Button ID="SignIn" runat="server" Text="Sign in" OnClick="SignIn_Click" /></p>
  </form>
</body>
</html>
