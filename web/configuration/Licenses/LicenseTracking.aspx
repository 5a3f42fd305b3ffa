<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.Configuration.LicenseTrackingPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Licence tracking</title></head>
<body>
  <form id="form1" runat="server">
  <h1>Software licences</h1>
  <asp:GridView ID="SoftwareLicenses" runat="server" EnableViewState="false" />
  <h1>Operating system licences</h1>
  <asp:GridView ID="OsLicenses" runat="server" EnableViewState="false" />
  <h1>SQL Server licences</h1>
  <asp:GridView ID="SqlLicenses" runat="server" EnableViewState="false" />
  <p><a href="LicenseActions.aspx">Licences</a> <a href="LicenseSaveKey.aspx">Product key</a></p>
  </form>
</body>
</html>
