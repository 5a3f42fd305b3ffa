<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskLookPage" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Help desk look</title></head>
<body>
  <form id="lists" runat="server"><asp:GridView ID="look" runat="server" /></form>
  <h2>Change</h2>
  <form method="get" action="HelpdeskLookActions.aspx">
    <input type="hidden" name="action" value="editlook" />
    Field <select name="id">
      <option>name</option><option>colorbg</option><option>colorgradient1</option><option>colorgradient2</option>
      <option>colortext</option><option>font</option><option>selectedtabcolor</option><option>selectedtabtext</option>
      <option>tabcolor</option><option>tabtext</option><option>singlebg</option>
    </select>
    value <input name="color" /> <button>Save</button>
  </form>
  <p><a href="HelpdeskLookActions.aspx?action=hdlogo">Upload a logo</a></p>
  <form method="get" action="HelpdeskLookActions.aspx">
    <input type="hidden" name="action" value="deletelogo" /><button>Delete the logo</button>
  </form>
</body>
</html>
