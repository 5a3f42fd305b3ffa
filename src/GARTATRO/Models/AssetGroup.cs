namespace GARTATRO.Models
{
    /// <summary>An asset group (tblAssetGroups: AssetGroupID, AssetGroup).</summary>
    public class AssetGroup
    {
        public int AssetGroupId { get; set; }
        public string Name { get; set; }
    }
}
