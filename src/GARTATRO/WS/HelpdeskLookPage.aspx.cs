using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskLook/Default.aspx: the help desk's look (htbllook) as the site holds it;
    /// its forms go to HelpdeskLookActions.aspx.
    /// </summary>
    public class HelpdeskLookPage : Page
    {
        protected GridView look;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            look.DataSource = DB.ExecuteDataset("SELECT * FROM htbllook");
            look.DataBind();
        }
    }
}
