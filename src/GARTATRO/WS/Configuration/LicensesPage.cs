using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>configuration/Licenses/LicenseTracking.aspx: the software, OS and SQL Server licences tracked.</summary>
    public class LicenseTrackingPage : Page
    {
        protected GridView SoftwareLicenses;
        protected GridView OsLicenses;
        protected GridView SqlLicenses;

        protected void Page_Load(object sender, EventArgs e)
        {
            DataTable software = null, os = null, sql = null;
            LicenseTracking.Load(ref software, ref os, ref sql);
            SoftwareLicenses.DataSource = software;
            OsLicenses.DataSource = os;
            SqlLicenses.DataSource = sql;
            DataBind();
        }
    }

    /// <summary>
    /// configuration/Licenses/LicenseSaveKey.aspx: the product key box. The stored key is shown; a posted
    /// key goes through the licence rules, and the page answers with the code's own verdict.
    /// </summary>
    public class LicenseSaveKeyPage : ActionsPage
    {
        protected TextBox licensekey;

        protected void Page_Load(object sender, EventArgs e)
        {
            Answer((s, a) => LicenseSaveKey.Load(ref licensekey), sender, e);
        }
    }
}
