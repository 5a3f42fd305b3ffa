<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.EditAssetPage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title><%= Asset == null ? "New asset" : "Edit " + H(Asset["AssetName"]) %></title></head>
<body>
<form id="form1" runat="server">
  <input type="hidden" name="assetid" value="<%= V("AssetID") %>" />
  <input type="hidden" name="chksm" />
  <p>Name <input name="AssetName" value="<%= V("AssetName") %>" /> <label><input type="checkbox" name="AssetNameLock"<%= C("AssetNameLock") %> />locked</label></p>
  <p>Type <select name="Assettype"><% foreach (DataRow r in AssetTypes.Rows) { %>
    <option value="<%= r["AssetType"] %>"<%= V("Assettype") == r["AssetType"].ToString() ? " selected" : "" %>><%= H(r["AssetTypename"]) %></option><% } %></select> <label><input type="checkbox" name="AssetTypeLock"<%= C("AssetTypeLock") %> />locked</label></p>
  <p>Domain <input name="domain" value="<%= V("Domain") %>" /> FQDN <input name="FQDN" value="<%= V("FQDN") %>" /> DNS name <input name="DNSName" value="<%= V("DNSName") %>" /></p>
  <p>IP address <input name="IPAddress" value="<%= V("IPAddress") %>" /> MAC <input name="macaddress" value="<%= V("Mac") %>" />
    <label><input type="checkbox" name="manualmac"<%= C("ManualMAC") %> />manual</label></p>
  <p>Description <input name="description" value="<%= V("Description") %>" /> <label><input type="checkbox" name="descriptionlock"<%= C("Descriptionlock") %> />locked</label></p>
  <p>Scanning server <select name="scanserver"><option value=""></option><% foreach (DataRow r in Scanservers.Rows) { %>
    <option<%= V("Scanserver") == H(r["Servername"]) ? " selected" : "" %>><%= H(r["Servername"]) %></option><% } %></select></p>
  <p>State <select name="state"><% foreach (DataRow r in States.Rows) { %>
    <option value="<%= r["State"] %>"<%= V("State") == r["State"].ToString() ? " selected" : "" %>><%= H(r["Statename"]) %></option><% } %></select>
    <label><input type="checkbox" name="PreventCleanup"<%= C("PreventCleanup") %> />not affected by cleanup options</label></p>
  <p>Manufacturer <input name="manufacturer" value="<%= V("Manufacturer") %>" /> <label><input type="checkbox" name="manufacturerlock"<%= C("ManufacturerLock") %> />locked</label>
    Model <input name="model" value="<%= V("Model") %>" /> <label><input type="checkbox" name="modellock"<%= C("ModelLock") %> />locked</label>
    Serial <input name="serial" value="<%= V("Serialnumber") %>" /> <label><input type="checkbox" name="SerialnumberLock"<%= C("SerialnumberLock") %> />locked</label>
    SKU <input name="SystemSKU" value="<%= V("SystemSKU") %>" /> <label><input type="checkbox" name="LockSystemSKU"<%= C("LockSystemSKU") %> />locked</label></p>
  <p>Location <input name="location" value="<%= V("Location") %>" /> <label><input type="checkbox" name="locationlock"<%= C("LocationLock") %> />locked</label>
    Contact <input name="contact" value="<%= V("Contact") %>" /> <label><input type="checkbox" name="contactlock"<%= C("ContactLock") %> />locked</label></p>
  <p>Barcode <input name="barcode" value="<%= V("BarCode") %>" /> Department <input name="department" value="<%= V("Department") %>" />
    Building <input name="building" value="<%= V("Building") %>" /> Branch office <input name="branchoffice" value="<%= V("Branchoffice") %>" /></p>
  <p>Order number <input name="order" value="<%= V("OrderNumber") %>" />
    Purchased <input name="purchased" value="<%= V("PurchaseDate") %>" /> <label><input type="checkbox" name="PurchaseDateLock"<%= C("PurchaseDateLock") %> />locked</label>
    Warranty <input name="warranty" value="<%= V("Warrantydate") %>" /> <label><input type="checkbox" name="WarrantyDateLock"<%= C("WarrantyDateLock") %> />locked</label></p>
  <p>Last patched <input name="lastpatched" value="<%= V("LastPatched") %>" /> Last full backup <input name="lastbackup" value="<%= V("LastFullbackup") %>" />
    Last full image <input name="lastimage" value="<%= V("LastFullimage") %>" /></p>
  <p>Comments <textarea name="comments"><%= H(Asset == null ? "" : Asset["Comments"]) %></textarea></p>
  <p><% for (int i = 0; i < CustomNames.Rows.Count; i++) { %><%= H(CustomNames.Rows[i]["DisplayName"]) %> <% if (CustomNames.Rows[i]["Type"].ToString() == "3") { %>
    <input type="checkbox" name="customfield<%= i + 1 %>"<%= C("Custom" + (i + 1)) %> /><% } else { %><input name="customfield<%= i + 1 %>" value="<%= V("Custom" + (i + 1)) %>" /><% } %>
  <% } %></p>
  <p>Groups <select name="assetgroups" multiple><% foreach (DataRow r in AllGroups.Rows) { %>
    <option value="<%= r["AssetGroupID"] %>"><%= H(r["AssetGroup"]) %></option><% } %></select>
    <span id="groups"><% foreach (DataRow r in Groups.Rows) { %><%= H(r["AssetGroup"]) %> <% } %></span></p>
  <input type="submit" value="Save" />
</form>
<script src="js/chksm.js"></script>
<script>
// The checksum the save checks (the code's own, js/chksm.js): of the asset's key (domain\name\1 for Windows, else its MAC or IP
// address followed by \1); when editing, of the key that is stored.
document.getElementById('form1').addEventListener('submit', function () {
  var f = this, stored = '<%= HttpUtility.JavaScriptStringEncode(Asset == null ? "" : Asset["AssetUnique"].ToString()) %>';
  var text = stored || (f.Assettype.value === '-1' ? f.domain.value + '\\' + f.AssetName.value + '\\1'
    : f.macaddress.value ? f.macaddress.value.toUpperCase() : f.IPAddress.value + '\\1');
  f.chksm.value = chksm(text);
});
</script>
</body>
</html>
