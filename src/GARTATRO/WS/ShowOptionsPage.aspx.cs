using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// Scanning/ScanningMethods/ShowOptions.aspx?type=…: the options of an IP range or asset group target, the OU and
    /// site filters of a domain, or the filters of an Azure target, as ScanningServerActions.LoadOptions reads them.
    /// </summary>
    public class ShowOptionsPage : Page
    {
        protected DataTable Options, Sites;

        protected void Page_Load(object sender, EventArgs e)
        {
            ScanningServerActions.LoadOptions(sender, e, ref Options, ref Sites);
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
