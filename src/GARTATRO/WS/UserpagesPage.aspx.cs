/*
 * Checks website access and the EditConfiguration role, then binds the user actions, ordered by
 * Sortorder, and the allowed administrators, ordered by domain and name, to two grids through
 * Grid.Show.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Userpages/Default.aspx: the user actions and the allowed administrators; its
    /// forms post to UserpagesActions.aspx.
    /// </summary>
    public class UserpagesPage : Page
    {
        protected GridView tbluseractions;
        protected GridView tbladmins;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Access and role checks run before either table is read.
            General.CheckWebsiteAccess();
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            Grid.Show(tbluseractions, DB.ExecuteDataset("SELECT Description, Action, Icon, Sortorder, Enabled, Confirmation, Advanced FROM tsysuseractions ORDER BY Sortorder"));
            Grid.Show(tbladmins, DB.ExecuteDataset("SELECT ID, Domain, AdminName FROM tsysadmins ORDER BY Domain, AdminName"));
        }
    }
}
