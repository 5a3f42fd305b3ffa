using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/Widgets/Default.aspx: the dashboard's widgets (tsysWebControls); its forms go
    /// to WidgetActions.aspx.
    /// </summary>
    public class WidgetsPage : Page
    {
        protected GridView widgettable;

        protected void Page_Load(object sender, EventArgs e)
        {
            widgettable.DataSource = DB.ExecuteDataset("SELECT ControlID, ControlName, Path, Icon, CanEdit, NoHelpdesk FROM tsysWebControls ORDER BY ControlID");
            widgettable.DataBind();
        }
    }
}
