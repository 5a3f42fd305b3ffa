using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskSetup/HelpdeskSetupActions.aspx: runs the help desk setup action that
    /// the request names; each action writes its own answer.
    /// </summary>
    public class HelpdeskSetupActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            HelpdeskSetupActions.Load(sender, e);
        }
    }
}
