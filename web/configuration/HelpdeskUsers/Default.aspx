<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskUsersPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Help desk users</title></head>
<body>
  <form id="lists" runat="server">
    <h2>Users</h2><asp:GridView ID="tblusers" runat="server" />
    <h3>E-mail requests</h3><asp:GridView ID="tblemailverification" runat="server" />
    <h2>Agents</h2><asp:GridView ID="tblagents" runat="server" />
    <h2>Teams</h2><asp:GridView ID="tblteams" runat="server" />
    <h3>Members</h3><asp:GridView ID="tblagentteam" runat="server" />
    <h2>User roles</h2><asp:GridView ID="tblpermissions" runat="server" />
    <h3>Role members</h3><asp:GridView ID="tblrolemembers" runat="server" />
  </form>
  <p><a href="HelpdeskUsersActions.aspx?action=addadclients">Add users from the domain</a>
    (<a href="../WebUser/Default.aspx">refresh the directory</a> first) &middot;
    <a href="HelpdeskUsersActions.aspx?action=addlocalclients">Add local users</a></p>

  <h2>User</h2>
  <form method="post" action="HelpdeskUsersActions.aspx" data-chksm="name email">
    <input type="hidden" name="action" value="addclient" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /> e-mail <input name="email" /> description <input name="description" /> address <input name="address" />
    telephone <input name="telephone" /> mobile <input name="mobile" /> fax <input name="fax" /> company <input name="company" />
    department <input name="department" /> info <input name="info" /><input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="delclient" /> Delete user <input name="userid" /><button>Delete</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="deluser" /> Delete user and its agent <input name="userid" /><button>Delete</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx" enctype="multipart/form-data">
    <input type="hidden" name="action" value="addcsvusers" />
    CSV (Name, Email, Picture, Description, Address, Telephone, Mobile, Fax, Company, Department, Info) <input type="file" name="uploadedcsv" /><button>Import</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="SELECTtblusers" /> User <input name="userid" /> role <input name="permissionselect" /><button>Change role</button>
  </form>

  <h2>Agent</h2>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="changeuserrole" /> User <input name="id" />
    <select name="toagent"><option value="1">make agent</option><option value="0">make user</option></select>
    teams (; between) <input name="teams" /> leads <input name="leaders" /><button>Change</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="changeteams" /><input type="hidden" name="__EVENTTARGET" value="" />
    Agent's user <input name="id" /> teams (, between) <input name="teams" /> leads <input name="leaders" /><button>Change teams</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="agentactivity" /> Agent's user <input name="id" />
    <select name="active"><option value="1">active</option><option value="0">inactive</option></select><button>Set</button>
  </form>

  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="delagent" /> Delete agent's user <input name="userid" /><button>Delete</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="copyfromagent" /><input type="hidden" name="__EVENTTARGET" value="" />
    Agent's user <input name="id" /> takes the teams and settings of agent <input name="agentselect" /><input type="hidden" name="senddata" value="0" /><button>Copy</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="transferfromagent" /><input type="hidden" name="__EVENTTARGET" value="" />
    Agent's user <input name="id" /> takes over the tickets and history of agent <input name="agentselect" /><button>Transfer</button>
  </form>

  <h2>User data</h2>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="editclientdata" /><input type="hidden" name="__EVENTTARGET" value="" /><input type="hidden" name="delimg" value="0" />
    User <input name="id" /> name <input name="displayname" /> e-mail <input name="email" /> description <input name="description" />
    address <input name="address" /> telephone <input name="telephone" /> mobile <input name="mobile" /> fax <input name="fax" />
    company <input name="company" /> department <input name="department" /> info <input name="info" />
    <input type="checkbox" name="namelock" /> keep the name when the directory is read <button>Save</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="validateemailrequest" /> Merge user <input name="userid" /> into the user of e-mail <input name="email" /><button>Merge</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="deleteemailrequest" /> Delete the e-mail request of user <input name="userid" /><button>Delete</button>
  </form>

  <h2>Team</h2>
  <form method="post" action="HelpdeskUsersActions.aspx" data-chksm="teamname">
    <input type="hidden" name="action" value="addteam" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="teamname" /> colour <input name="color" value="#4a90d9" /> ticket types <input name="typeids" />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="teamcolor" /> Team <input name="id" /> colour <input name="color" /><button>Change colour</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="alterteamstypes" /><input type="hidden" name="__EVENTTARGET" value="" />
    Team <input name="id" /> ticket types <input name="typeids" /><button>Change types</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="delteam" /> Delete team <input name="teamid" /><button>Delete</button>
  </form>

  <h2>User role</h2>
  <form method="post" action="HelpdeskUsersActions.aspx" data-chksm="name">
    <input type="hidden" name="action" value="addpermission" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /><br />
    <% foreach (System.Data.DataRow right in Permissions.Rows) { %><input type="checkbox" name="permission_<%= right["PermissionID"] %>" /> <%= Server.HtmlEncode(right["Name"].ToString()) %> <% } %><br />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskUsersActions.aspx">
    <input type="hidden" name="action" value="delpermission" /> Delete role <input name="permissionid" /><button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
</body>
</html>
