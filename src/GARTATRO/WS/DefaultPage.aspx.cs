using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>
    /// The dashboard at the site's root: the signed-in user's tabs, and the widgets of the chosen
    /// tab as Default.Load lays them out.
    /// </summary>
    public class DefaultPage : Page
    {
        protected RadioButtonList Template;
        protected HtmlGenericControl PageHeader;
        protected HtmlGenericControl MainWidgets;
        protected DataList ListDiv;
        protected Repeater Tabs;

        protected int TabID;
        protected int TemplateID;
        protected int NumberOfWidgets;
        protected string LoaderText = "";
        protected bool IsGlobal;

        protected void Page_Load(object sender, EventArgs e)
        {
            DataTable dsTabs = DB.ExecuteDataset("SELECT * FROM tsysWebTabs WHERE PageID = @pageid OR GlobalTabs = 1 ORDER BY Sortorder",
                DB.NewDBParameter("@pageid", GARTATRO.User.Current().PageID));
            Default.Load(sender, e, ref TabID, ref TemplateID, out NumberOfWidgets, ref LoaderText, ref dsTabs, Template, PageHeader,
                MainWidgets, ListDiv, ref IsGlobal);
            Tabs.DataSource = dsTabs;
            Tabs.DataBind();
        }
    }
}
