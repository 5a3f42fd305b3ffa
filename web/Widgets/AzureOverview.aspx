<%@ Page Language="C#" AutoEventWireup="true" Inherits="Widgets_AzureOverview" EnableViewState="false" %>
<div class="azureOverview" style="<%= Settings.Height > 0 ? "height: " + Settings.Height + "px; overflow: auto;" : "" %>">
    <%= RenderDisplayPrintItems(DisplayPrintItems) %>
</div>
<form id="widgetForm" runat="server">
    <div class="widgetSettings">
        <%= RenderConfigurationPrintItems(ConfigPrintItems) %>
        <div><input type="checkbox" name="defaultexpanded" <%= Settings.DefaultExpanded ? "checked" : "" %> /> Expanded by default</div>
        <div>Height: <input type="text" name="height" value="<%= Settings.Height > 0 ? Settings.Height.ToString() : "" %>" /></div>
        <asp:Button ID="save" runat="server" Text="Save" />
    </div>
</form>
