<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.UserpagesPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>User actions</title></head>
<body>
  <form id="lists" runat="server">
    <h2>User actions</h2><asp:GridView ID="tbluseractions" runat="server" />
    <h2>Allowed administrators</h2><asp:GridView ID="tbladmins" runat="server" />
  </form>

  <h2>User action</h2>
  <form method="post" action="UserpagesActions.aspx" data-chksm="Description aAction Sortorder">
    <input type="hidden" name="action" value="adduseraction" /><input type="hidden" name="__EVENTTARGET" value="" />
    Description <input name="Description" /> action <input name="aAction" size="50" /> icon <input name="Icon" />
    sort order <input name="Sortorder" value="1" /> <input type="checkbox" name="Enabled" checked="checked" /> enabled
    <input type="checkbox" name="Confirmation" /> confirmation <input type="checkbox" name="Advanced" /> advanced
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="UserpagesActions.aspx">
    <input type="hidden" name="action" value="editTsysuseractions" />
    Description <input name="Description" /> action <input name="aAction" /> sort order <input name="Sortorder" /><button>Change</button>
  </form>
  <form method="post" action="UserpagesActions.aspx">
    <input type="hidden" name="action" value="delTsysuseractions" /> Delete action <input name="Description" /><button>Delete</button>
  </form>

  <h2>Allowed administrator</h2>
  <form method="post" action="UserpagesActions.aspx" data-chksm="Domain AdminName">
    <input type="hidden" name="action" value="actallowedadminadd" /><input type="hidden" name="__EVENTTARGET" value="" />
    Domain <input name="Domain" /> name <input name="AdminName" /><input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="UserpagesActions.aspx">
    <input type="hidden" name="action" value="editallowedadmin" />
    Administrator <input name="IDdom" /> domain <input name="Domain" /> name <input name="AdminName" /><button>Change</button>
  </form>
  <form method="post" action="UserpagesActions.aspx">
    <input type="hidden" name="action" value="deladmin" /> Delete administrator <input name="IDdom" /><button>Delete</button>
  </form>
  <p><a href="UserpagesActions.aspx?action=getallowedadmins">Find administrators</a></p>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
