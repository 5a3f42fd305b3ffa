using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/MainPage/MainPageActions.aspx: runs the action that the request names
    /// (MainPageActions.Load writes the answers); asked to edit a news item or a report without a
    /// post, it shows the edit form filled with what Load read.
    /// </summary>
    public class MainPageActionsPage : Page
    {
        protected PlaceHolder EditNewsView;
        protected PlaceHolder EditReportView;
        protected DataTable Data;

        protected void Page_Load(object sender, EventArgs e)
        {
            MainPageActions.Load(sender, e, ref Data);
            bool found = Data != null && Data.Rows.Count > 0;
            EditNewsView.Visible = found && Request["action"] == "editnews";
            EditReportView.Visible = found && Request["action"] == "editreport";
        }
    }
}
