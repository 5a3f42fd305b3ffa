using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>configuration/HelpdeskLicenses/HelpdeskLicensesActions.aspx: runs the action that the request names (the licence controller writes the answer).</summary>
    public class HelpdeskLicensesActionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HelpdeskLicensesActions.Load(sender, e);
        }
    }
}
