<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.Configuration.RelationalMappingActionsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Add a relation type</title><script src="../../js/chksm.js"></script><script src="../chksm.js"></script></head>
<body>
  <form id="form1" runat="server">
    <h1>Add a relation type</h1>
    <input type="hidden" name="chksm" />
    <p><label>Name <input name="name" /></label> <label>Reverse name <input name="reversename" /></label></p>
    <p><label>Icon 10 <input name="icon10" /></label> <label>Icon 16 <input name="icon16" /></label></p>
    <p><button type="submit" formaction="RelationalMappingActions.aspx?action=addrelationtype" data-chksm="name reversename icon10 icon16">Add</button></p>
    <p><a href="RelationalMapping.aspx">Relation types</a></p>
  </form>
  <h2>Change or delete a relation type</h2>
  <form method="post" action="RelationalMappingActions.aspx?action=relationtypestable">Relation type ID <input name="RelationType" /> name <input name="RelationTypename" /> reverse name <input name="RelationTypenameReverse" /> icon 10 <input name="RelationTypeIcon10" /> icon 16 <input name="RelationTypeIcon16" /><button>Change</button></form>
  <form method="post" action="RelationalMappingActions.aspx?action=removerelationtype">Delete relation type ID <input name="RelationType" /> name <input name="relationtypename" /><button>Delete</button></form>
</body>
</html>
