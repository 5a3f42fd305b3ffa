<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.Configuration.AssetpagesPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Asset page options</title><script src="../../js/chksm.js"></script><script src="../chksm.js"></script></head>
<body>
  <form id="form1" runat="server">
    <input type="hidden" name="chksm" />
    <h1>Custom actions</h1>
    <asp:GridView ID="Actions" runat="server" EnableViewState="false" />
    <p><label>Description <input name="description" /></label> <label>Action <input name="action" /></label>
      <label>Sort order <input name="sortorder" value="1" /></label> <label>Icon <asp:DropDownList ID="Icon" runat="server" EnableViewState="false" /></label></p>
    <p><label><input type="checkbox" name="enabled" checked="checked" /> Enabled</label>
      <label><input type="checkbox" name="Confirmation" /> Confirmation</label>
      <label><input type="checkbox" name="advanced" /> Advanced</label>
      <label><input type="checkbox" name="ishyperlink" /> Render as hyperlink</label></p>
    <p><button type="submit" formaction="AssetpagesActions.aspx?action=addassetaction" data-chksm="description action sortorder">Add action</button></p>
    <h1>Asset states</h1>
    <asp:GridView ID="States" runat="server" EnableViewState="false" />
    <p><label>State <input name="statename" /></label>
      <button type="submit" formaction="AssetpagesActions.aspx?action=addassetstate" data-chksm="statename">Add state</button></p>
    <h1>Manufacturer support links</h1>
    <asp:GridView ID="AssetLinks" runat="server" EnableViewState="false" />
    <p><label>Vendor <input name="vendor" /></label> <label>Link <input name="assetlink" /></label>
      <button type="submit" formaction="AssetpagesActions.aspx?action=addtsysassetlinks" data-chksm="vendor assetlink">Add link</button></p>
    <h1>Custom fields</h1>
    <asp:GridView ID="CustomNames" runat="server" EnableViewState="false" />
    <h1>Action path, WOL port, QR-code host name</h1>
    <asp:GridView ID="Settings" runat="server" EnableViewState="false" />
  </form>
  <form method="get" action="AssetpagesActions.aspx">
    <input type="hidden" name="action" value="save" />
    <p><select name="id"><option value="txtactionpath">Action path</option><option value="txtwolport">WOL port</option>
      <option value="Qrcodehostname">QR-code host name</option></select> <input name="val" /> <button type="submit">Save</button></p>
  </form>
  <h2>Delete a custom action, an asset state or a support link</h2>
  <form method="post" action="AssetpagesActions.aspx?action=deltsysactions">Action id <input name="actionid" /> description <input name="Description" /><button>Delete</button></form>
  <form method="post" action="AssetpagesActions.aspx?action=delstates">State <input name="State" /> name <input name="statename" /><button>Delete</button></form>
  <form method="post" action="AssetpagesActions.aspx?action=deltsysassetlinks">Vendor <input name="Vendor" /><button>Delete</button></form>
</body>
</html>
