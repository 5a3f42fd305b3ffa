<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.Configuration.ProductKeysPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Product keys</title><script src="../../js/chksm.js"></script><script src="../chksm.js"></script></head>
<body>
  <form id="form1" runat="server">
    <h1>Product keys</h1>
    <asp:GridView ID="Serials" runat="server" EnableViewState="false" />
    <h2>Add a product key</h2>
    <input type="hidden" name="chksm" />
    <p><label>Product <input name="Product" /></label> <label>Registry key <input name="Regkey" /></label>
      <label>Value <input name="value" /></label></p>
    <p><label>Type <select name="Type"><option value="1">Microsoft</option><option value="2">Adobe</option><option value="3">Plain Text</option></select></label>
      <label><input type="checkbox" name="Enabled" checked="checked" /> Enabled</label>
      <label><input type="checkbox" name="Variations" /> Variations</label></p>
    <p><button type="submit" formaction="ProductKeysActions.aspx?action=actproductkeyadd" data-chksm="Product Regkey value">Add</button></p>
  </form>
</body>
</html>
