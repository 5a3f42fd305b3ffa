using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Userpages/UserpagesActions.aspx: runs the user actions' and allowed
    /// administrators' action that the request names; getallowedadmins shows the administrators
    /// found and their count.
    /// </summary>
    public class UserpagesActionsPage : Page
    {
        protected GridView Admins;
        protected int Count;

        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            DataTable admins = null;
            UserpagesActions.Load(sender, e, ref admins, ref Count);
            Admins.DataSource = admins;
            Admins.DataBind();
        }
    }
}
