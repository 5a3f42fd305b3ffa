<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskSetupPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Help desk setup</title></head>
<body>
  <form id="lists" runat="server">
    <h2>Service-level agreements</h2><asp:GridView ID="tblslas" runat="server" />
    <h2>Schedule types</h2><asp:GridView ID="tblscheduletypes" runat="server" />
    <h2>Business hours</h2><asp:GridView ID="tblbusinesshours" runat="server" />
    <h2>Deadlines</h2><asp:GridView ID="tbldeadlines" runat="server" />
    <h2>Exclusions from automatic assignment</h2><asp:GridView ID="tblexclusions" runat="server" />
    <h2>Shortcuts</h2><asp:GridView ID="tblshortcuts" runat="server" />
    <h2>Settings</h2><asp:GridView ID="tblsetup" runat="server" />
  </form>

  <h2 id="sladd">SLA</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="addsla" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /> <select name="hours"><option value="0">Calendar hours</option><option value="1">Business hours</option></select>
    <input type="checkbox" name="enabled" checked="checked" /> enabled<br />
    Initial response: days <input name="days1" value="0" /> hours <input name="hours1" value="4" /> minutes <input name="minutes1" value="0" /><br />
    Resolved: days <input name="days2" value="1" /> hours <input name="hours2" value="0" /> minutes <input name="minutes2" value="0" /><br />
    Ticket types <input name="selectedslatypes" /> priorities <input name="selectedslapriorities" /> sources <input name="selectedslasources" />
    users <input name="selectedslaclients" /> companies <input name="selectedslacompanies" /> departments <input name="selectedsladeps" />
    <button>Add</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="editslatimes" />
    SLA <input name="id" /> initial: <input name="day1" value="0" /> d <input name="hour1" value="2" /> h <input name="minute1" value="0" /> m;
    resolved: <input name="day2" value="2" /> d <input name="hour2" value="0" /> h <input name="minute2" value="0" /> m <button>Change times</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="deletesla" /> Delete SLA <input name="slaid" /><button>Delete</button>
  </form>

  <h2>Schedule type</h2>
  <form method="post" action="HelpdeskSetupActions.aspx" data-chksm="name">
    <input type="hidden" name="action" value="addscheduletype" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /> colour <input name="color" value="#4a90d9" /><input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="scheduletypecolor" /> Type <input name="id" /> colour <input name="color" /><button>Change colour</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="setscheduletypedefault" /> Default type <input name="id" /><button>Set</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="deletescheduletype" /><input type="hidden" name="__EVENTTARGET" value="" />
    Delete type <input name="id" /> moving its events to type <input name="newid" /><button>Delete</button>
  </form>

  <h2>Business hours</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="setbusinesshours" />
    <% foreach (string day in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" }) { %>
    <%= day %> <input name="hours[business<%= day %>]" value="08:00" /> - <input name="hours[business<%= day %>2]" value="17:00" />
    <input type="checkbox" name="hours[nowork<%= day %>]" value="1" /> not a workday<br />
    <% } %>
    <button>Save</button>
  </form>

  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="CHKtblslas" /> SLA <input name="slaid" />
    <select name="slaenable"><option value="1">enabled</option><option value="0">disabled</option></select><button>Set</button>
  </form>

  <h2>Deadlines</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="adddeadline" /><input type="hidden" name="__EVENTTARGET" value="" />
    Icon <input name="image" value="incident.png" /> after <input name="time" value="1" />
    <select name="deadlinetype"><option value="1">minutes</option><option value="60">hours</option><option value="1440">days</option></select>
    description <input name="description" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="deletedeadline" /> Delete deadline <input name="deadlineid" /><button>Delete</button>
  </form>

  <h2>Exclusions from automatic assignment</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="addexclusion" /><input type="hidden" name="__EVENTTARGET" value="" />
    <select name="selectedtype"><option value="2">team</option><option value="1">agent</option></select> id <input name="itemid" /> name <input name="itemname" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="addagentexclusion" /><input type="hidden" name="__EVENTTARGET" value="" />
    Agent <input name="agentid" /> name <input name="agentname" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="deleteexclusion" /> Delete exclusion <input name="exclusionid" /><button>Delete</button>
  </form>

  <h2>Shortcuts and settings</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="editshortcut" /> Shortcut <input name="id" /> key code <input name="code" /> key <input name="key" /><button>Save</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx" id="setting">
    <input type="hidden" name="action" value="editsetting" /><input type="hidden" name="value" />
    <select name="field">
      <option value="disablehelpdesk">disable the help desk (checkbox)</option><option value="interfacelinks">links to the interface in e-mails (checkbox)</option>
      <option value="interfacelinkhostname">interface host name</option><option value="allowkblinks">knowledge base links (checkbox)</option>
      <option value="ticketshover">shown on ticket hover</option>
    </select>
    <select name="type"><option value="0">text</option><option value="2">checkbox</option><option value="1">radio button</option></select>
    <input name="setting" /> (a checkbox: on or off)<button>Save</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="addshownrelations" /><input type="hidden" name="__EVENTTARGET" value="" />
    Relation types shown to users <input name="showthese" /><button>Show</button>
  </form>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="hideallrelations" /><button>Hide all relations</button>
  </form>

  <h2>Demo data</h2>
  <form method="post" action="HelpdeskSetupActions.aspx">
    <input type="hidden" name="action" value="deletedemotickets" /><button>Delete the demo tickets</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
  <script type="text/javascript">
    document.getElementById('setting').addEventListener('submit', function () {
      var value = {};
      value[this.elements['field'].value] = this.elements['setting'].value;
      this.elements['value'].value = JSON.stringify(value);
    });
  </script>
</body>
</html>
