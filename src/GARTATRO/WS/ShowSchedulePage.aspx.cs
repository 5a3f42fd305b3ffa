/*
 * Lets ScanningServerActions.LoadSchedule fill the Schedule row through a ref argument for the
 * markup, and offers H, which HTML-encodes any value with null turned into an empty string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>Scanning/ScanningMethods/ShowSchedule.aspx?type=…: the schedule of a scanning target, as ScanningServerActions.LoadSchedule reads it.</summary>
    public class ShowSchedulePage : Page
    {
        protected DataRow Schedule;

        protected void Page_Load(object sender, EventArgs e)
        {
            ScanningServerActions.LoadSchedule(sender, e, ref Schedule);
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
