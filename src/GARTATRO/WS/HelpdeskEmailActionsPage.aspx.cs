using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskEmail/HelpdeskEmailActions.aspx: runs the help desk e-mail action that
    /// the request names; each action writes its own JSON answer.
    /// </summary>
    public class HelpdeskEmailActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HelpdeskEmailActions.Load(sender, e);
        }
    }
}
