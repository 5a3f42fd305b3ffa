using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskLicenses/Default.aspx: the agent licence keys (htblagentlicenses); its
    /// forms go to HelpdeskLicensesActions.aspx.
    /// </summary>
    public class HelpdeskLicensesPage : Page
    {
        protected GridView agentlicenses;

        protected void Page_Load(object sender, EventArgs e)
        {
            agentlicenses.DataSource = DB.ExecuteDataset("SELECT licenseid, [key] FROM htblagentlicenses ORDER BY licenseid");
            agentlicenses.DataBind();
        }
    }
}
