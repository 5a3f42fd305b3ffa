/*
 * Shows the ticket content settings: TicketContentActions.Load runs first and may hand back icons,
 * custom fields, custom field types and a return list through ref arguments; the page then binds
 * its nine grids, using Load's custom field tables when given and the HDCustomFieldController ones
 * otherwise, and binds the icon list to the Icons repeater.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;
using GARTATRO.Controllers;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/TicketContent/Default.aspx: the help desk's ticket types, states, priorities,
    /// sources, custom fields with their values, and templates with their categories, as
    /// TicketContentActions.Load leaves them; its forms post to TicketContentActions.aspx.
    /// </summary>
    public class TicketContentPage : Page
    {
        protected GridView tbltickettypes;
        protected GridView tblticketstates;
        protected GridView tblpriorities;
        protected GridView tblticketsources;
        protected GridView tblcustomfields;
        protected GridView tblcustomfieldvalues;
        protected GridView tblcustomfieldtypes;
        protected GridView tbltemplatecategories;
        protected GridView tbltemplates;
        protected Repeater Icons;

        protected void Page_Load(object sender, EventArgs e)
        {
            List<string> icons = null;
            DataTable customFields = null;
            DataTable customFieldTypes = null;
            List<object> returnList = null;
            // Load runs before any grid is filled, so the grids show data after whatever the
            // request changed.
            TicketContentActions.Load(sender, e, ref icons, ref customFields, ref customFieldTypes, ref returnList);

            Grid.Show(tbltickettypes, DB.ExecuteDataset("SELECT * FROM htbltickettypes ORDER BY typename"));
            Grid.Show(tblticketstates, DB.ExecuteDataset("SELECT * FROM htblticketstates ORDER BY sortorder"));
            Grid.Show(tblpriorities, DB.ExecuteDataset("SELECT * FROM htblpriorities ORDER BY sortorder"));
            Grid.Show(tblticketsources, DB.ExecuteDataset("SELECT * FROM htblsource ORDER BY name"));
            // Load's table takes precedence; null falls back to the controller's load with link
            // counts.
            Grid.Show(tblcustomfields, customFields ?? HDCustomFieldController.LoadCustomFieldsWithLinkCount());
            Grid.Show(tblcustomfieldvalues, DB.ExecuteDataset("SELECT * FROM htblcustomfieldvalues ORDER BY fieldid, fieldvalueid"));
            // Same fallback for the field types.
            Grid.Show(tblcustomfieldtypes, customFieldTypes ?? HDCustomFieldController.LoadCustomFieldTypes());
            Grid.Show(tbltemplatecategories, DB.ExecuteDataset("SELECT * FROM htbltemplatecategories ORDER BY name"));
            Grid.Show(tbltemplates, DB.ExecuteDataset("SELECT templateid, name, categoryid FROM htbltemplates ORDER BY name"));
            // With no icons from Load the repeater binds to null and renders no items.
            Icons.DataSource = icons;
            Icons.DataBind();
        }
    }
}
