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
  <h2>Change or delete a product key</h2>
  <form method="post" action="ProductKeysActions.aspx?action=editTsysSerials">Product <input name="Product" /> registry key <input name="Regkey" /> value <input name="TValue" /><button>Change</button></form>
  <form method="post" action="ProductKeysActions.aspx?action=SELECTeditTsysSerials">Product <input name="Product" /> type <select name="SerialID"><option value="1">Microsoft</option><option value="2">Adobe</option><option value="3">Plain Text</option></select><button>Change</button></form>
  <form method="post" action="ProductKeysActions.aspx?action=CHKeditTsysSerials">Product <input name="Product" /> <select name="Enabled"><option value="1">enabled</option><option value="0">disabled</option></select><button>Change</button></form>
  <form method="post" action="ProductKeysActions.aspx?action=CHKeditTsysSerials">Product <input name="Product" /> variations <select name="Variations"><option value="1">on</option><option value="0">off</option></select><button>Change</button></form>
  <form method="post" action="ProductKeysActions.aspx?action=delTsysSerials">Delete product <input name="Product" /><button>Delete</button></form>
  <form method="post" action="ProductKeysActions.aspx?action=toggleAll"><select name="enable"><option value="true">Enable</option><option value="false">Disable</option></select> every product key <button>Apply</button></form>
</body>
</html>
