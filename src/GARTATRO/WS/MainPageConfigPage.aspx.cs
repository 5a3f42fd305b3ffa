using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/MainPage/Default.aspx: the main page's news in their order and its reports, as
    /// the caches hold them; its forms go to MainPageActions.aspx.
    /// </summary>
    public class MainPageConfigPage : Page
    {
        protected GridView tblnews;
        protected GridView tblreports;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            tblnews.DataSource = NewsController.GetCachedNews().Values.OrderBy(n => n.Sort).ToList();
            tblnews.DataBind();
            tblreports.DataSource = HDReportController.GetCachedHDReports().Values.OrderBy(r => r.Title).ToList();
            tblreports.DataBind();
        }
    }
}
