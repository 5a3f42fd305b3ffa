using System.Data;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    /// <summary>Shows rows in a page's grid, as the configuration pages list their tables.</summary>
    internal static class Grid
    {
        internal static void Show(GridView grid, DataTable rows)
        {
            grid.DataSource = rows;
            grid.DataBind();
        }
    }
}
