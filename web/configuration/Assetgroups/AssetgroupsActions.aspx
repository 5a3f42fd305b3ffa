<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.Configuration.AssetgroupsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Asset groups and IP locations</title><script src="../../js/chksm.js"></script><script src="../chksm.js"></script></head>
<body>
  <form id="form1" runat="server" enctype="multipart/form-data">
    <input type="hidden" name="chksm" />
    <h1>Asset groups</h1>
    <asp:GridView ID="Groups" runat="server" EnableViewState="false" />
    <h2>Assets in groups</h2>
    <asp:GridView ID="GroupAssets" runat="server" EnableViewState="false" />
    <p><a href="AssetgroupsActions.aspx?action=loadiplocations">IP locations</a> <a href="AssetgroupsActions.aspx?action=addFilter">Filter choices</a></p>
    <asp:PlaceHolder ID="Filled" runat="server" />
    <h2>Add a group</h2>
    <p><label>Name <input name="groupname" /></label>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=frmaddgroup" data-chksm="groupname">Add static group</button>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=adddynamicgroup" data-chksm="groupname">Add dynamic group</button></p>
    <h2>Add or edit a dynamic group's filter</h2>
    <p><label>Group ID <input name="assetGroupID" /></label> <label>Filter ID (edit) <input name="filterID" /></label>
      <label>Type <input name="filterType" /></label>
      <label>Operator <select name="operator"><option value="1">Equal To</option><option value="2">Not Equal To</option><option value="3">Like</option>
        <option value="4">Not Like</option><option value="5">&gt;=</option><option value="6">&lt;=</option></select></label>
      <label>Value <input name="filter" /></label> <label>Version <input name="version" /></label>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=addFilter">Add filter</button>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=editFilter">Save filter</button></p>
    <h2>Add an IP location, or change the one shown</h2>
    <input type="hidden" name="LocationID" value="<%: Shown("LocationID") %>" />
    <input type="hidden" name="OldStartIP" value="<%: Shown("Realstart") %>" /><input type="hidden" name="OldEndIP" value="<%: Shown("Realend") %>" />
    <p><label>Name <input name="IPLocation" value="<%: Shown("IPLocation") %>" /></label> <label>Start IP <input name="Realstart" value="<%: Shown("Realstart") %>" /></label>
      <label>End IP <input name="Realend" value="<%: Shown("Realend") %>" /></label>
      <label>Package share <input name="PackageShare" value="<%: Shown("PackageShare") %>" /></label> <label>User <input name="ShareUsername" value="<%: Shown("ShareUsername") %>" /></label>
      <label>Password <input type="password" name="SharePassword" value="<%: Shown("LocationID") == "" ? "" : "*****" %>" /></label>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=frmaddiprangelocation">Add</button>
      <button type="submit" formaction="AssetgroupsActions.aspx?action=editiplocation">Save the one shown</button></p>
    <h2>Import IP locations (CSV: Name, StartIp, EndIp, Share, User, Password)</h2>
    <p><asp:FileUpload ID="FileText" runat="server" />
      <button type="submit" formaction="AssetgroupsActions.aspx?action=importiplocation">Import</button></p>
    <h2>Import IP locations from AD sites (JSON: {"1":"Name:10.0.0.0/24"})</h2>
    <p><input name="tempSelectedOptions" /> <button type="submit" formaction="AssetgroupsActions.aspx?action=importiplocationad">Import</button></p>
  </form>
  <h2>Delete a group, add or remove assets, delete a filter or an IP location</h2>
  <form method="post" action="AssetgroupsActions.aspx?action=delassetgroup">Delete static group ID <input name="groupID" /><button>Delete</button></form>
  <form method="post" action="AssetgroupsActions.aspx?action=deldynassetgroup">Delete dynamic group ID <input name="groupID" /><button>Delete</button></form>
  <form method="post" action="AssetgroupsActions.aspx?action=addtogroup">Group ID <input name="ID" /> add asset IDs (1|2) <input name="data" /><button>Add</button></form>
  <form method="post" action="AssetgroupsActions.aspx?action=delfromgroup">Group ID <input name="ID" /> remove asset IDs (1|2) <input name="data" /><button>Remove</button></form>
  <form method="post" action="AssetgroupsActions.aspx?action=delfilter">Delete filter ID <input name="filterID" /><button>Delete</button></form>
  <form method="post" action="AssetgroupsActions.aspx?action=deliplocation">Delete IP location <input name="IPLocation" value="<%: Shown("IPLocation") %>" /> start IP <input name="Realstart" value="<%: Shown("Realstart") %>" /> end IP <input name="Realend" value="<%: Shown("Realend") %>" /><button>Delete</button></form>
</body>
</html>
