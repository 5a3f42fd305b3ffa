using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/WebUser/WebUserActions.aspx: runs the web users' action that the request
    /// names (website access, sign-in page look, banner, HTTPS, web roles).
    /// </summary>
    public class WebUserActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            WebUserActions.Load(sender, e);
        }
    }
}
