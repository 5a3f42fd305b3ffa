<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/asset.master" Inherits="asset" %>
<%@ Import Namespace="System.Data" %>
<asp:Content ContentPlaceHolderID="assetdetail" runat="server">
<% if (Master.dsAsset.Rows.Count > 0) { DataRow a = Master.dsAsset.Rows[0]; %>
<h1 id="assetname"><%= HttpUtility.HtmlEncode(a["AssetName"]) %></h1>
<table id="summary">
  <tr><th>Type</th><td><%= HttpUtility.HtmlEncode(a["AssetTypename"]) %></td></tr>
  <tr><th>Domain</th><td><%= HttpUtility.HtmlEncode(a["Domain"]) %></td></tr>
  <tr><th>IP address</th><td><%= HttpUtility.HtmlEncode(a["IP Address"]) %></td></tr>
  <tr><th>IP location</th><td><%= HttpUtility.HtmlEncode(a["IPLocation"]) %></td></tr>
  <tr><th>State</th><td><%= HttpUtility.HtmlEncode(a["Statename"]) %></td></tr>
  <tr><th>Manufacturer</th><td><%= HttpUtility.HtmlEncode(a["Manufacturer"]) %></td></tr>
  <tr><th>Model</th><td><%= HttpUtility.HtmlEncode(a["Model"]) %></td></tr>
  <tr><th>Location</th><td><% foreach (DataRow l in Master.location.Rows) { %><a href="asset.aspx?AssetID=<%= l["AssetID"] %>"><%= HttpUtility.HtmlEncode(l["AssetName"]) %></a> <% } %></td></tr>
</table>
<p><a href="editasset.aspx?AssetID=<%= a["AssetID"] %>">Edit</a></p>
<% } %>
</asp:Content>
