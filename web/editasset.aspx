<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.EditAssetPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title><%= Asset == null ? "New asset" : "Edit " + H(Asset["AssetName"]) %></title></head>
<body>
<form id="form1" runat="server">
  <input type="hidden" name="assetid" value="<%= V("AssetID") %>" />
  <input type="hidden" name="chksm" />
  <p>Name <input name="AssetName" value="<%= V("AssetName") %>" /> <label><input type="checkbox" name="AssetNameLock" />locked</label></p>
  <p>Type <select name="Assettype"><% foreach (DataRow r in AssetTypes.Rows) { %>
    <option value="<%= r["AssetType"] %>"<%= V("Assettype") == r["AssetType"].ToString() ? " selected" : "" %>><%= H(r["AssetTypename"]) %></option><% } %></select></p>
  <p>Domain <input name="domain" value="<%= V("Domain") %>" /></p>
  <p>IP address <input name="IPAddress" value="<%= V("IPAddress") %>" /> MAC <input name="macaddress" value="<%= V("Mac") %>" /></p>
  <p>Description <input name="description" value="<%= V("Description") %>" /></p>
  <p>Scanning server <select name="scanserver"><option value=""></option><% foreach (DataRow r in Scanservers.Rows) { %>
    <option><%= H(r["Servername"]) %></option><% } %></select></p>
  <p>State <select name="state"><% foreach (DataRow r in States.Rows) { %>
    <option value="<%= r["State"] %>"><%= H(r["Statename"]) %></option><% } %></select></p>
  <p>Manufacturer <input name="manufacturer" value="<%= V("Manufacturer") %>" /> Model <input name="model" value="<%= V("Model") %>" />
    Serial <input name="serial" value="<%= V("Serialnumber") %>" /></p>
  <p>Location <input name="location" value="<%= V("Location") %>" /> Contact <input name="contact" value="<%= V("Contact") %>" /></p>
  <p>Groups <select name="assetgroups" multiple><% foreach (DataRow r in AllGroups.Rows) { %>
    <option value="<%= r["AssetGroupID"] %>"><%= H(r["AssetGroup"]) %></option><% } %></select>
    <span id="groups"><% foreach (DataRow r in Groups.Rows) { %><%= H(r["AssetGroup"]) %> <% } %></span></p>
  <input type="submit" value="Save" />
</form>
<script>
// The checksum the save checks: of the asset's key (domain\name\1 for Windows, else its MAC or IP
// address followed by \1); when editing, of the key that is stored.
document.getElementById('form1').addEventListener('submit', function () {
  var f = this, stored = '<%= HttpUtility.JavaScriptStringEncode(Asset == null ? "" : Asset["AssetUnique"].ToString()) %>';
  var text = stored || (f.Assettype.value === '-1' ? f.domain.value + '\\' + f.AssetName.value + '\\1'
    : f.macaddress.value ? f.macaddress.value.toUpperCase() : f.IPAddress.value + '\\1');
  var bytes = new TextEncoder().encode(text), a = 1, s = 0;
  for (var i = 0; i < bytes.length; i++) { a = (a + bytes[i]) % 65521; s = (s + a) % 65521; }
  f.chksm.value = String(s * 65536 + a);
});
</script>
</body>
</html>
