using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>configuration/Widgets/TicketSolvedWidget.aspx: the solved tickets widget, whose Load does no work.</summary>
    public class TicketSolvedWidgetPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            TicketSolvedWidget.Load();
        }
    }
}
