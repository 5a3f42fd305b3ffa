using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskUsers/HelpdeskUsersActions.aspx: runs the help desk users' action that
    /// the request names; the actions that fill rows (users of the domain or of this machine, old
    /// web roles, a role's members) show them with the form that adds or changes them.
    /// </summary>
    public class HelpdeskUsersActionsPage : Page
    {
        protected GridView Data;
        protected GridView UserDomains;

        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            DataTable data = null;
            DataTable userdoms = null;
            HelpdeskUsersActions.Load(sender, e, ref data, ref userdoms);
            Data.DataSource = data;
            Data.DataBind();
            UserDomains.DataSource = userdoms;
            UserDomains.DataBind();
        }
    }
}
