/*
 * Redirects users lacking the Change_Users permission, then hands loading to
 * GARTATRO.WS.UserActions.Load.
 */
using System;
using System.Web;
using GARTATRO;

public partial class UserActions : NoViewStatePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.Change_Users);
        GARTATRO.WS.UserActions.Load();
    }
}
