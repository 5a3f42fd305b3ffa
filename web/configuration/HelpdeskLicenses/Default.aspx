<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskLicensesPage" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Agent licences</title></head>
<body>
  <form id="lists" runat="server"><asp:GridView ID="agentlicenses" runat="server" /></form>
  <h2>Add</h2>
  <form method="post" action="HelpdeskLicensesActions.aspx">
    <input type="hidden" name="action" value="addagentlicense" /><input type="hidden" name="__EVENTTARGET" value="" />
    Key <input name="licensekey" /> <button>Add</button>
  </form>
  <h2>Change</h2>
  <form method="post" action="HelpdeskLicensesActions.aspx">
    <input type="hidden" name="action" value="editagentlicense" /><input type="hidden" name="__EVENTTARGET" value="" />
    Licence id <input name="id" /> key <input name="licensekey" /> <button>Save</button>
  </form>
  <h2>Delete</h2>
  <form method="get" action="HelpdeskLicensesActions.aspx">
    <input type="hidden" name="action" value="deletekey" />Licence id <input name="id" /> <button>Delete</button>
  </form>
</body>
</html>
