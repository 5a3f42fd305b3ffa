<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.MainPageActionsPage" ValidateRequest="false" %><asp:PlaceHolder ID="EditNewsView" runat="server"><!DOCTYPE html>
<html>
<head><title>Edit news</title></head>
<body>
  <form method="post" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="editnews" /><input type="hidden" name="__EVENTTARGET" value="" />
    <input type="hidden" name="newsid" value="<%: Request["id"] %>" />
    <textarea name="editnewstext"><%: Data.Rows[0]["text"] %></textarea> <button>Save</button>
  </form>
</body>
</html></asp:PlaceHolder><asp:PlaceHolder ID="EditReportView" runat="server"><!DOCTYPE html>
<html>
<head><title>Edit report</title></head>
<body>
  <form method="post" action="MainPageActions.aspx">
    <input type="hidden" name="action" value="editreport" /><input type="hidden" name="__EVENTTARGET" value="" />
    <input type="hidden" name="id" value="<%: Request["id"] %>" />
    Title <input name="title" value="<%: Data.Rows[0]["title"] %>" /> query <textarea name="text"><%: Data.Rows[0]["query"] %></textarea> <button>Save</button>
  </form>
</body>
</html></asp:PlaceHolder>
