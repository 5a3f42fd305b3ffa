using System.Data;

namespace GARTATRO.DAL
{
    /// <summary>The MAC addresses linked to assets (tblAssetMacAddress: MacID, AssetID, Mac).</summary>
    public class AssetMacAddressRepository
    {
        public DataTable GetMacAddressDataForMacAddress(string mac)
        {
            return DB.ExecuteDataset("SELECT MacID, AssetID, Mac FROM tblAssetMacAddress WHERE Mac = @mac", DB.NewDBParameter("@mac", mac));
        }

        /// <summary>The rows of this MAC that belong to other assets.</summary>
        public DataTable GetMacAddressDataForMacAddress(string mac, int assetId)
        {
            return DB.ExecuteDataset("SELECT MacID, AssetID, Mac FROM tblAssetMacAddress WHERE Mac = @mac AND AssetID <> @assetId",
                DB.NewDBParameter("@mac", mac), DB.NewDBParameter("@assetId", assetId));
        }

        public void InsertNewMacAddress(string mac, int assetId)
        {
            DB.ExecuteNonQuery("INSERT INTO tblAssetMacAddress (AssetID, Mac) VALUES (@assetId, @mac)", DB.NewDBParameter("@assetId", assetId), DB.NewDBParameter("@mac", mac));
        }
    }
}
