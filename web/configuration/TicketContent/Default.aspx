<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.TicketContentPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Ticket content</title></head>
<body>
  <form id="lists" runat="server">
    <h2>Ticket types</h2><asp:GridView ID="tbltickettypes" runat="server" />
    <h2>Ticket states</h2><asp:GridView ID="tblticketstates" runat="server" />
    <h2>Priorities</h2><asp:GridView ID="tblpriorities" runat="server" />
    <h2>Sources</h2><asp:GridView ID="tblticketsources" runat="server" />
    <h2>Custom fields</h2><asp:GridView ID="tblcustomfields" runat="server" />
    <h3>Values</h3><asp:GridView ID="tblcustomfieldvalues" runat="server" />
    <h3>Field types</h3><asp:GridView ID="tblcustomfieldtypes" runat="server" />
    <h2>Template categories</h2><asp:GridView ID="tbltemplatecategories" runat="server" />
    <h2>Templates</h2><asp:GridView ID="tbltemplates" runat="server" />
    <h2>Icons</h2>
    <ul><asp:Repeater ID="Icons" runat="server"><ItemTemplate><li><%# HttpUtility.HtmlEncode(Container.DataItem) %></li></ItemTemplate></asp:Repeater></ul>
  </form>

  <h2>Add</h2>
  <form method="post" action="TicketContentActions.aspx" data-chksm="typename">
    <input type="hidden" name="action" value="addtickettype" /><input type="hidden" name="__EVENTTARGET" value="" />
    Ticket type <input name="typename" /> icon <input name="icon" value="incident.png" />
    agent <input name="defagent" value="0" /> note type <input name="defnotetype" value="1" />
    team <input name="defteam" value="1" /> initial description <input name="initialdescription" value="0" />
    extra options <input name="extraticketoptions" value="0" />
    <input type="checkbox" name="ignoredefaultstate" /> <input type="checkbox" name="timeworked" />
    <input type="checkbox" name="addccusers" /> <input type="checkbox" name="initialpriority" />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx" data-chksm="statename description">
    <input type="hidden" name="action" value="addticketstate" /><input type="hidden" name="__EVENTTARGET" value="" />
    State <input name="statename" /> description <input name="description" /> colour <input name="color" value="#ffffff" />
    <input type="checkbox" name="trackaswork" /><input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx" data-chksm="priority">
    <input type="hidden" name="action" value="addpriority" /><input type="hidden" name="__EVENTTARGET" value="" />
    Priority <input name="priority" /> colour <input name="color" value="#ffffff" />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="addticketsource" /><input type="hidden" name="__EVENTTARGET" value="" />
    Source <input name="name" /> description <input name="description" /> icon <input name="icon" value="email.png" />
    <button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx" data-chksm="name val1 val2 val3">
    <input type="hidden" name="action" value="addcustomfield" /><input type="hidden" name="__EVENTTARGET" value="" />
    Custom field <input name="name" /> label <input name="labeltext" /> type <input name="type" value="4" />
    <input type="checkbox" name="show" /> <input type="hidden" name="nroffields" value="3" />
    values <input name="val1" /> <input name="val2" /> <input name="val3" />
    <input type="hidden" name="color21" value="#ffffff" /><input type="hidden" name="color22" value="#ffffff" /><input type="hidden" name="color23" value="#ffffff" />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="addtemplatecategory" /><input type="hidden" name="__EVENTTARGET" value="" />
    Template category <input name="name" /><button>Add</button>
  </form>
  <form method="post" action="TicketContentActions.aspx" data-chksm="name">
    <input type="hidden" name="action" value="addtemplate" /><input type="hidden" name="__EVENTTARGET" value="" />
    Template <input name="name" /> category <input name="cid" /> text <textarea name="templatetext"></textarea>
    <input type="hidden" name="inlineattachments" value="0" /><input type="hidden" name="chksm" /><button>Add</button>
  </form>

  <h2>Delete</h2>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="deltickettype" /><input type="hidden" name="__EVENTTARGET" value="" />
    Ticket type <input name="id" /> its tickets to type <input name="newid" value="1" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="delticketstate" /><input type="hidden" name="__EVENTTARGET" value="" />
    State <input name="id" /> its tickets to state <input name="newid" value="1" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="delpriority" /><input type="hidden" name="__EVENTTARGET" value="" />
    Priority <input name="id" /> its tickets to priority <input name="newid" value="1" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="delsource" /><input type="hidden" name="__EVENTTARGET" value="" />
    Source <input name="sid" /> its tickets to source <input name="repl" value="1" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="delcustomfield" /> Custom field <input name="fieldid" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="delCat" /> Template category <input name="categoryid" /><button>Delete</button>
  </form>
  <form method="post" action="TicketContentActions.aspx">
    <input type="hidden" name="action" value="deltemplate" /> Template <input name="templateid" /><button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
