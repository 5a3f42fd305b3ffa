<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.WebUserPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Web users</title></head>
<body>
  <form id="lists" runat="server">
    <h2>Website access</h2><asp:GridView ID="tblconfig" runat="server" />
    <h2>Web roles</h2><asp:GridView ID="tblwebroles" runat="server" />
    <h2>Sign-in page</h2><asp:GridView ID="tbllayout" runat="server" />
  </form>

  <h2>Website access by Windows group</h2>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="changewebsiteaccess" /><input type="hidden" name="__EVENTTARGET" value="" />
    Groups (DOMAIN\Group, comma between) <input name="selectedgroups" size="60" /><button>Set</button>
  </form>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="clearwebsiteaccess" /><button>Let every signed-in user in</button>
  </form>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="refreshadgroups" /><button>Refresh the directory's users and groups</button>
  </form>

  <h2>Web role members</h2>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="tsysWebroles" /> Role <input name="AuthID" /> members (comma between) <input name="value" /><button>Save</button>
  </form>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="customlogin" />
    <select name="adm"><option value="1">allow</option><option value="0">forbid</option></select> the built-in admin sign-in <button>Save</button>
  </form>

  <h2>Sign-in page look</h2>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="loginlayout" />
    <select name="name">
      <option>loginlogo</option><option>loginheaderheight</option><option>loginheaderimg</option><option>loginheadercolor</option>
      <option>loginfootertext</option><option>loginfootertextcolor</option><option>loginfooterheight</option><option>loginfooterimg</option>
      <option>loginfootercolor</option><option>loginmessage</option><option>loginmessagecolor</option><option>loginmessageposition</option>
      <option>showloginheader</option><option>showloginfooter</option><option>showloginmessage</option>
    </select> <input name="value" /><button>Save</button>
  </form>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="setbanner" />
    <select name="showbanner"><option value="1">show</option><option value="0">hide</option></select> banner <textarea name="banner"></textarea><button>Save</button>
  </form>
  <form method="post" action="WebUserActions.aspx">
    <input type="hidden" name="action" value="toggleHttps" />
    <select name="value"><option>true</option><option>false</option></select> HTTPS only <button>Save</button>
  </form>
</body>
</html>
