<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.AssetActionsPage" %>
<% if (ShowPage) { %><!DOCTYPE html>
<html>
<head><title>Asset actions</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<% if (Request["action"] == "addDoc") { %>
  <h1>Add a document</h1>
  <p id="error"><%= H(Request["error"]) %></p>
  <p>File <asp:FileUpload ID="fileup" runat="server" /></p>
  <p>Name <asp:TextBox ID="docname" runat="server" /></p>
  <input type="submit" value="Upload" />
<% } else if (Request["action"] == "editcomment") { %>
  <h1>Edit comment</h1>
  <textarea name="txtcomment" id="txtcomment"><%= H(Comment) %></textarea>
  <input type="submit" value="Save" />
<% } else if (Request["action"] == "assetfieldschange") { %>
  <h1>Change fields</h1>
  <input type="hidden" name="ChangeField(s)" value="<%= H(Request["ChangeField(s)"]) %>" />
  <% foreach (System.Data.DataRow field in CustomFieldValues.Rows) { string type = field["Type"].ToString(); %>
  <p><label><input type="checkbox" name="fieldselect" value="<%= H(field["Customname"]) %>" /><%= H(field["Displayname"]) %></label>
  <% if (type == "3") { %><input type="checkbox" name="xx<%= H(field["Customname"]) %>" /><% } else if (type == "4") { %><select name="xx<%= H(field["Customname"]) %>"><% foreach (string value in field["Values"].ToString().Split(',')) { %>
    <option><%= H(value) %></option><% } %></select><% } else { %><input name="xx<%= H(field["Customname"]) %>" /><% } %> <%= H(field["Info"]) %></p>
  <% } %>
  <input type="submit" value="Save" />
<% } %>
</form>
</body>
</html>
<% } %>