using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;

namespace GARTATRO.WS
{
    /// <summary>
    /// The page that adds (new=1) or edits (AssetID) an asset (editasset.aspx): EditAsset.Load saves
    /// a post and fills the lists the form offers.
    /// </summary>
    public class EditAssetPage : NoViewStatePage
    {
        protected DataTable Groups = new DataTable(), States = new DataTable(), AllGroups = new DataTable(), AssetTypes = new DataTable(),
            Scanservers = new DataTable(), RelationTypes = new DataTable(), CustomNames = new DataTable();
        protected int AssetId;
        protected List<string> Manufacturers = new List<string>(), Models = new List<string>();
        /// <summary>The asset being edited (its tblAssets and tblAssetCustom row); null for a new one.</summary>
        protected DataRow Asset;

        protected void Page_Load(object sender, EventArgs e)
        {
            EditAsset.Load(sender, e, ref Groups, ref States, ref AllGroups, ref AssetTypes, ref Scanservers, ref AssetId, ref RelationTypes,
                ref Manufacturers, ref Models);
            if (Request["new"] != "1" && int.TryParse(Request["AssetID"], out int id))
            {
                DataTable asset = DB.ExecuteDataset("SELECT * FROM tblAssets INNER JOIN tblAssetCustom ON tblAssetCustom.AssetID = tblAssets.AssetID WHERE tblAssets.AssetID = @id",
                    DB.NewDBParameter("@id", id));
                Asset = asset.Rows.Count == 0 ? null : asset.Rows[0];
            }
            // In the order the save reads their types: customfield n is the n-th row.
            CustomNames = DB.ExecuteDataset("SELECT CustomName, DisplayName, Type FROM tsysCustomNames");
        }

        /// <summary>The stored value, a date in the user's date format, as the save reads it back.</summary>
        protected string V(string column)
        {
            return Asset == null ? "" : HttpUtility.HtmlAttributeEncode(Asset[column] is DateTime date
                ? date.ToString(GARTATRO.User.Current().DateFormat, CultureInfo.InvariantCulture) : Convert.ToString(Asset[column]));
        }

        /// <summary>" checked" for a stored flag that is set (a lock, or a yes/no custom field's "yes").</summary>
        protected string C(string column)
        {
            string value = Asset == null ? "" : Convert.ToString(Asset[column]);
            return value == "1" || value == "True" || value == "yes" ? " checked" : "";
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
