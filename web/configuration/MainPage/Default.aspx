<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.MainPageConfigPage" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Main page: news and reports</title></head>
<body>
  <form id="lists" runat="server">
    <h2>News</h2><asp:GridView ID="tblnews" runat="server" />
    <h2>Reports</h2><asp:GridView ID="tblreports" runat="server" />
  </form>
  <h2>Add news</h2>
  <form method="post" action="MainPageActions.aspx" data-chksm="description">
    <input type="hidden" name="action" value="addnews" /><input type="hidden" name="__EVENTTARGET" value="" />
    Description <input name="description" /> text <textarea name="addnewstext"></textarea>
    type <select name="type"><option value="1">Error</option><option value="2">Warning</option><option value="4" selected="selected">Information</option><option value="5">Other</option></select>
    <input type="checkbox" name="enabled" checked="checked" /> enabled <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <h2>Change news</h2>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="editnews" />News id <input name="id" /> <button>Edit the text</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="tblnews" />News id <input name="newsid" /> description <input name="value" /> <button>Save</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="SELECTtblnews" />News id <input name="newsid" />
    type <select name="type"><option value="1">Error</option><option value="2">Warning</option><option value="4">Information</option><option value="5">Other</option></select> <button>Save</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="CHKtblnews" />News id <input name="newsid" /> enabled (1 or 0) <input name="newsenabling" /> <button>Save</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="newssort" />Order (news ids, comma between) <input name="ids" /> <button>Save</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="deletenews" />News id <input name="newsid" /> <button>Delete</button>
  </form>
  <h2>Add report</h2>
  <form method="post" action="MainPageActions.aspx" data-chksm="reporttitle">
    <input type="hidden" name="action" value="addreport" /><input type="hidden" name="__EVENTTARGET" value="" />
    Title <input name="reporttitle" /> query <textarea name="text"></textarea> <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <h2>Change reports</h2>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="editreport" />Report id <input name="id" /> <button>Edit</button>
  </form>
  <form method="get" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="deletereport" />Report id <input name="reportid" /> <button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
