using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// The package share page: the default package share and the IP locations' shares, and the
    /// edit forms (PackageShares.Load's iframe half) when an action is given.
    /// </summary>
    public class PackageSharesPage : Page
    {
        protected DataTable IprangeLocations;
        protected DataRow PackageShare, Settings, CurrentIPLocation;
        protected bool HashError, PasswordEmpty;
        protected string Action;
        protected bool ShowPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            Action = Request["action"] == null ? null : Request["action"].ToLower();
            if (Action == null)
                PackageShares.Load(ref IprangeLocations, ref PackageShare, ref Settings, ref HashError);
            else
                PackageShares.Load(ref PackageShare, ref PasswordEmpty, ref CurrentIPLocation);
            ShowPage = !IsPostBack;
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
