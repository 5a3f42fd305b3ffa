/*
 * First passes the request to Answer with ProductKeysActions.Load, then binds every TsysSerials
 * row, ordered by product, to the Serials grid, so the grid reflects any change the action made.
 */
using System;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>configuration/ProductKeys/ProductKeysActions.aspx: the product keys that scans look for.</summary>
    public class ProductKeysPage : ActionsPage
    {
        protected GridView Serials;

        protected void Page_Load(object sender, EventArgs e)
        {
            Answer(ProductKeysActions.Load, sender, e);
            Serials.DataSource = DB.ExecuteDataset("SELECT Enabled, Product, Regkey, Value, SerialID, Variations FROM TsysSerials ORDER BY Product");
            Serials.DataBind();
        }
    }
}
