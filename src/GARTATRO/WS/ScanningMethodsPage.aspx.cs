using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// The scanning methods page of a scanning server (?Server=, else the first): its settings, the
    /// OU and site filters of active scanning, its preferred domain controllers and the number of assets.
    /// </summary>
    public class ScanningMethodsPage : Page
    {
        protected string Scanserver;
        protected DataTable ServerDetails, OUfilter, Sitefilter, Servers, ReportScan, DomainControllers;
        protected int LicensedAssets;

        protected void Page_Load(object sender, EventArgs e)
        {
            ScanningMethods.Load(ref Scanserver, ref ServerDetails, ref OUfilter, ref Sitefilter, ref Servers, ref ReportScan, ref LicensedAssets, ref DomainControllers);
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
