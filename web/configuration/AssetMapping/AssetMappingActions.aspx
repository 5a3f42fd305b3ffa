<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.Configuration.AssetMappingPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Asset types and SNMP mapping</title><script src="../../js/chksm.js"></script><script src="../chksm.js"></script></head>
<body>
  <form id="form1" runat="server">
    <input type="hidden" name="chksm" />
    <h1>Asset types</h1>
    <asp:GridView ID="AssetTypes" runat="server" EnableViewState="false" />
    <h2>Add an asset type</h2>
    <p><label>Name <input name="name" /></label> <label>Icon 10 <input name="icon10" /></label>
      <label>Icon 16 <input name="icon16" /></label> <label>Icon 48 <input name="icon48" /></label></p>
    <p><button type="submit" formaction="AssetMappingActions.aspx?action=addassettype" data-chksm="name icon10 icon16 icon48">Add</button></p>
    <h1>SNMP device mapping</h1>
    <asp:GridView ID="OidLookup" runat="server" EnableViewState="false" />
    <h2><a href="AssetMappingActions.aspx?action=adddevice">Map an OID</a></h2>
    <p><label>OID <input name="OID" /></label> <label>Model <input name="model" /></label>
      <label>Asset type <asp:DropDownList ID="assetType" runat="server" /></label></p>
    <p><button type="submit" formaction="AssetMappingActions.aspx?action=adddevice" data-chksm="OID model">Map</button></p>
  </form>
</body>
</html>
