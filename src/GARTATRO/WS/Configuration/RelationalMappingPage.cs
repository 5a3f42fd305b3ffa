/*
 * Two code-behinds for relation types: the list page lets RelationalMapping.Load fill a table
 * through a ref argument and binds it, while the actions page hands every request to Answer with
 * RelationalMappingActions.Load.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>configuration/RelationalMapping/RelationalMapping.aspx: the relation types (RelationalMapping.Load).</summary>
    public class RelationalMappingPage : Page
    {
        protected GridView RelationTypes;

        protected void Page_Load(object sender, EventArgs e)
        {
            DataTable relationTypes = null;
            // If Load leaves the table null, the grid binds with no rows.
            RelationalMapping.Load(ref relationTypes);
            RelationTypes.DataSource = relationTypes;
            RelationTypes.DataBind();
        }
    }

    /// <summary>configuration/RelationalMapping/RelationalMappingActions.aspx: adds, edits and removes relation types.</summary>
    public class RelationalMappingActionsPage : ActionsPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Answer(RelationalMappingActions.Load, sender, e);
        }
    }
}
