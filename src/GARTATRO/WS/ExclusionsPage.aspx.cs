using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// The scanning exclusions of a scanning server (?Server=, else the first): IP addresses, assets not
    /// to scan, asset types and domains, and the event log entries ignored by every server.
    /// </summary>
    public class ExclusionsPage : Page
    {
        protected string Scanserver;
        protected DataTable Servers, IpExclude, Donotscan, ExcludeType, EventIgnore, ExcludeDomain;

        protected void Page_Load(object sender, EventArgs e)
        {
            ScanningMethods.LoadExclusions(ref Scanserver, ref Servers, ref IpExclude, ref Donotscan, ref ExcludeType, ref EventIgnore, ref ExcludeDomain);
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
