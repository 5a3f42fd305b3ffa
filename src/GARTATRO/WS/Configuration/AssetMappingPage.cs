using System;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>
    /// configuration/AssetMapping/AssetMappingActions.aspx: asset types and the SNMP device mapping;
    /// "adddevice" shows the form that maps an OID to an asset type.
    /// </summary>
    public class AssetMappingPage : ActionsPage
    {
        protected GridView AssetTypes;
        protected GridView OidLookup;
        protected DropDownList assetType;

        protected void Page_Load(object sender, EventArgs e)
        {
            Answer(AssetmappingActions.Load, sender, e, "adddevice");
            AssetTypes.DataSource = DB.ExecuteDataset("SELECT AssetType, AssetTypename, AssetTypeIcon10, AssetTypeIcon16, AssetTypeIcon48 FROM tsysAssetTypes ORDER BY AssetTypename");
            AssetTypes.DataBind();
            OidLookup.DataSource = DB.ExecuteDataset("SELECT LookupID, OID, AssetTypename, Model FROM tsysOIDlookup INNER JOIN tsysAssetTypes ON tsysOIDlookup.Itemtype = tsysAssetTypes.AssetType ORDER BY OID");
            OidLookup.DataBind();
        }
    }
}
