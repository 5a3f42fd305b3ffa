/*
 * Lets UpdateConfig.Load fill the scanning server table and two flags through ref arguments, reads
 * the UpdateCheck setting, and offers H for HTML-encoding.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>The update settings page: whether the scanning servers check for updates (?action=update&amp;value=true|false saves it).</summary>
    public class UpdateConfigPage : Page
    {
        protected DataTable Scanservers;
        protected bool MultipleServers, CustomReports;
        protected bool UpdateCheck;

        protected void Page_Load(object sender, EventArgs e)
        {
            UpdateConfig.Load(ref Scanservers, ref MultipleServers, ref CustomReports);
            UpdateCheck = Utils.FixDbNull<bool>(DB.ExecuteScalar("SELECT UpdateCheck FROM tsysconfig"));
        }

        protected static string H(object value)
        {
            // Null becomes an empty string before encoding.
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
