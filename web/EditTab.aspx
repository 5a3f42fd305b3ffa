<%@ Page Language="C#" AutoEventWireup="true" Inherits="EditTab" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Edit tab</title></head>
<body>
  <form id="form1" runat="server">
    <input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" id="txtTabID" runat="server" />
    Tab name <input type="text" id="txtTabs" runat="server" />
    <div id="globalConfig" runat="server" visible="false">
      <input type="checkbox" id="isGlobal" runat="server" /> <label for="isGlobal">Shared with every user</label>
    </div>
    <input type="submit" value="Save" />
  </form>
</body>
</html>
