/*
 * Page code-behind that passes its load event, with sender and arguments unchanged, to
 * GARTATRO.WS.HelpdeskActions.Load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class helpdesk_HelpdeskActions : GARTATRO.NoViewStatePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.WS.HelpdeskActions.Load(sender, e);
    }
}
