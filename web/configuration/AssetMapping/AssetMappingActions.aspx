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
  <h2>Change or delete an asset type, delete an OID's mapping</h2>
  <form method="post" action="AssetMappingActions.aspx?action=edittsysassettypes">Asset type <input name="AssetType" /> name <input name="AssetTypename" /> icon 10 <input name="AssetTypeIcon10" /> icon 16 <input name="AssetTypeIcon16" /> icon 48 <input name="AssetTypeIcon48" /><button>Change</button></form>
  <form method="post" action="AssetMappingActions.aspx?action=removeassettype">Delete asset type <input name="AssetType" /> name <input name="assetTypename" /><button>Delete</button></form>
  <form method="post" action="AssetMappingActions.aspx?action=removesnmp">Delete mapping LookupID <input name="id" /><button>Delete</button></form>
</body>
</html>
