<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.DefaultPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Dashboard</title></head>
<body>
  <form id="form1" runat="server">
    <ul id="tabs">
      <asp:Repeater ID="Tabs" runat="server">
        <ItemTemplate>
          <li class='<%# Convert.ToInt32(Eval("TabID")) == TabID ? "tab active" : "tab" %>'>
            <a href='Default.aspx?tabID=<%# Eval("TabID") %>'><%# HttpUtility.HtmlEncode(Eval("TabName")) %></a>
          </li>
        </ItemTemplate>
      </asp:Repeater>
    </ul>
    <div id="PageHeader" runat="server">
      <asp:RadioButtonList ID="Template" runat="server" AutoPostBack="true" RepeatDirection="Horizontal">
        <asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="3" /><asp:ListItem Value="4" />
        <asp:ListItem Value="5" /><asp:ListItem Value="6" /><asp:ListItem Value="7" /><asp:ListItem Value="8" />
      </asp:RadioButtonList>
    </div>
    <div id="MainWidgets" runat="server"></div>
    <asp:DataList ID="ListDiv" runat="server">
      <ItemTemplate><span class="widget" data-id='<%# Eval("ControlID") %>'><%# Eval("ControlName") %></span></ItemTemplate>
    </asp:DataList>
    <script type="text/javascript">
      function WidgetLoaded(id) { }
      <%= LoaderText %>
    </script>
  </form>
</body>
</html>
