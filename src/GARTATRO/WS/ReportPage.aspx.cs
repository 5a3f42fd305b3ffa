using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>
    /// Report/report.aspx: a report (det, its @ parameters, title) as Reportaspx.Report_Load reads it;
    /// the grid's rows come from reportjson.aspx with the same query string.
    /// </summary>
    public class ReportPage : Page
    {
        protected GridView Changes;

        protected string Url = "";
        protected string ReportTitle = "";
        protected string ReportName = "";
        protected string DbParams = "";
        protected bool IsReadonly;
        protected DataTable ChangeTables;
        protected int LicensedAssets;

        protected void Page_Load(object sender, EventArgs e)
        {
            Reportaspx.Report_Load(sender, e, ref Url, ref ReportTitle, ref ReportName, ref DbParams, ref IsReadonly, ref ChangeTables, ref LicensedAssets);
            Changes.DataSource = ChangeTables;
            Changes.DataBind();
        }
    }

    /// <summary>Report/reportjson.aspx: the rows of a report's grid as JSON (Reportaspx.JSON_Load).</summary>
    public class ReportJsonPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Reportaspx.JSON_Load(sender, e);
        }
    }
}
