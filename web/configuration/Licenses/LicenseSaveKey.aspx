<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.Configuration.LicenseSaveKeyPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Product key</title></head>
<body>
  <form id="form1" runat="server">
    <h1>Product key</h1>
    <p><label>Key <asp:TextBox ID="licensekey" runat="server" TextMode="MultiLine" /></label></p>
    <p><button type="submit">Save</button></p>
  </form>
</body>
</html>
