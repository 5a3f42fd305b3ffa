namespace GARTATRO.Models
{
    /// <summary>An asset as a performance target lists it (tblAssets: AssetID, AssetName).</summary>
    public class Asset
    {
        public int AssetId { get; set; }
        public string AssetName { get; set; }
    }
}
