using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Widgets/WidgetActions.aspx: runs the action that the request names
    /// (WidgetActions.Load writes the answers); asked for addWidget without a post, it lists the
    /// icons a new widget may take.
    /// </summary>
    public class WidgetActionsPage : Page
    {
        protected Repeater Icons;

        protected void Page_Load(object sender, EventArgs e)
        {
            var icons = new List<string>();
            WidgetActions.Load(ref icons);
            Icons.Visible = !IsPostBack && Request["action"] == "addWidget";
            Icons.DataSource = icons;
            Icons.DataBind();
        }
    }
}
