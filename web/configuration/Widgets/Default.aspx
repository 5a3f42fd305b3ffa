<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.WidgetsPage" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Widgets</title></head>
<body>
  <form id="lists" runat="server"><asp:GridView ID="widgettable" runat="server" /></form>
  <h2>Add</h2>
  <p><a href="WidgetActions.aspx?action=addWidget">Icons</a></p>
  <form method="post" action="WidgetActions.aspx" data-chksm="controlname pagename">
    <input type="hidden" name="action" value="addWidget" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="controlname" /> page (under WidgetsCustom/) <input name="pagename" /> icon <input name="icon" value="widget.png" />
    <input type="checkbox" name="Canedit" /> can edit <input type="checkbox" name="NoHelpdesk" /> not in the help desk
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <h2>Change</h2>
  <form method="get" action="WidgetActions.aspx">
    <input type="hidden" name="action" value="widgettable" />Widget id <input name="rid" />
    name <input name="controlname" /> page <input name="path" /> <button>Save</button>
  </form>
  <form method="get" action="WidgetActions.aspx">
    <input type="hidden" name="action" value="SELECTwidgettable" />Widget id <input name="rid" /> icon <input name="icon" /> <button>Save</button>
  </form>
  <h2>Delete</h2>
  <form method="get" action="WidgetActions.aspx">
    <input type="hidden" name="action" value="delwidgets" />Widget id <input name="rid" /> <button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
