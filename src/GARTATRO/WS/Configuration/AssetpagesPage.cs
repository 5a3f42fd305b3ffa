/*
 * Lists the asset page options: Answer handles any posted action through AssetpagesActions.Load
 * first, then five grids are bound from their configuration tables and the icon list is filled
 * from the site's actions folder.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>
    /// configuration/Assetpages/AssetpagesActions.aspx: the asset page options: custom actions, asset
    /// states, manufacturer support links, custom field names, the action path, WOL port and QR-code host name.
    /// </summary>
    public class AssetpagesPage : ActionsPage
    {
        protected GridView Actions;
        protected GridView States;
        protected GridView AssetLinks;
        protected GridView CustomNames;
        protected GridView Settings;
        protected DropDownList Icon;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Running Answer before the queries means the grids show data as it stands after the
            // action.
            Answer(AssetpagesActions.Load, sender, e);
            Actions.DataSource = DB.ExecuteDataset("SELECT ActionID, Icon, Description, Action, sortorder, enabled, confirmation, Advanced, ishyperlink FROM tsysactions ORDER BY sortorder");
            States.DataSource = DB.ExecuteDataset("SELECT State, Statename FROM tblState ORDER BY State");
            AssetLinks.DataSource = DB.ExecuteDataset("SELECT Vendor, Assetlink FROM tsysassetlinks ORDER BY Vendor");
            CustomNames.DataSource = DB.ExecuteDataset("SELECT CustomName, DisplayName, Type, [Values], Info FROM tsysCustomNames ORDER BY CustomName");
            // Only the tsysconfig row with Config 'LSW' is read.
            Settings.DataSource = DB.ExecuteDataset("SELECT Actionpath, wolport, Qrcodehostname FROM tsysconfig WHERE Config='LSW'");
            Actions.DataBind();
            States.DataBind();
            AssetLinks.DataBind();
            CustomNames.DataBind();
            Settings.DataBind();
            // Each file name in ~/actions becomes an Icon choice, in GetFiles order; a missing
            // folder makes GetFiles throw.
            foreach (FileInfo file in new DirectoryInfo(Server.MapPath("~/actions")).GetFiles())
            {
                Icon.Items.Add(file.Name);
            }
        }
    }
}
