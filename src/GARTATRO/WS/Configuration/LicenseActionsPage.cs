using System;
using System.Data;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>
    /// configuration/Licenses/LicenseActions.aspx: software, OS and SQL Server licences, their orders
    /// and documents. An action's details and lists (LicenseActions.Load fills them) are shown; the
    /// forms post the licences, orders and documents.
    /// </summary>
    public class LicenseActionsPage : ActionsPage
    {
        protected Literal CurrencySymbol;
        protected GridView Results;
        protected GridView LicenseTypes;
        protected FileUpload fileupload;
        protected TextBox doccomment;
        protected TextBox docname;

        protected void Page_Load(object sender, EventArgs e)
        {
            string currentsymbol = "";
            DataTable licensetypes = null, dtresults = null;
            if (!string.IsNullOrEmpty(Request["action"]))
            {
                Answer((s, a) => LicenseActions.Load(ref currentsymbol, ref licensetypes, ref dtresults), sender, e,
                    "getinfo", "getsoftware", "getdocs", "getorders", "getosinfo", "getossoftware", "getosorders", "getosdocs",
                    "getsqlinfo", "getsqldocs", "getsqlorders", "getsqlservers");
            }

            CurrencySymbol.Text = currentsymbol;
            Results.DataSource = dtresults;
            LicenseTypes.DataSource = licensetypes;
            Results.DataBind();
            LicenseTypes.DataBind();
        }
    }
}
