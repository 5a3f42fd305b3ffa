<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.Configuration.RelationalMappingPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Relation types</title></head>
<body>
  <form id="form1" runat="server">
  <h1>Relation types</h1>
  <asp:GridView ID="RelationTypes" runat="server" EnableViewState="false" />
  <p><a href="RelationalMappingActions.aspx">Add, change or delete a relation type</a></p>
  </form>
</body>
</html>
