using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/WebUser/Default.aspx: website access by Windows group, the banner and HTTPS
    /// settings, web roles and the sign-in page's look; its forms post to WebUserActions.aspx.
    /// </summary>
    public class WebUserPage : Page
    {
        protected GridView tblconfig;
        protected GridView tblwebroles;
        protected GridView tbllayout;

        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            Grid.Show(tblconfig, DB.ExecuteDataset("SELECT WebsiteAccess, showbanner, banner, ForceHttps, adminlogin FROM tsysconfig"));
            Grid.Show(tblwebroles, DB.ExecuteDataset("SELECT AuthID, AuthName, AuthMembers FROM tsysWebRoles ORDER BY AuthID"));
            Grid.Show(tbllayout, DB.ExecuteDataset("SELECT * FROM TsysCustomLayout"));
        }
    }
}
