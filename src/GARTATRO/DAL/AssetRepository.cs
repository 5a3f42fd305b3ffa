/*
 * Reads and changes asset rows in tblAssets, plus one DalteLor host lookup and the removal of
 * relations. Each method runs a single parameterized statement through DB, which opens and
 * disposes its own connection, so no state is kept between calls. The AssetUnique methods exclude
 * the given asset by AssetID, so a caller can test a value against other assets only;
 * UpdateAssetUnique itself writes without any such test.
 */
using System;
using System.Data;

namespace GARTATRO.DAL
{
    /// <summary>The asset rows (tblAssets) and their relations (tblAssetRelations).</summary>
    public class AssetRepository
    {
        /// <summary>The asset's address, MAC and name only.</summary>
        public DataTable GetLimitedNetworkInfo(int assetId)
        {
            return DB.ExecuteDataset("SELECT AssetID, AssetName, IPAddress, Mac FROM tblAssets WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>Another asset whose AssetUnique is this MAC.</summary>
        public DataTable GetAssetDataForAssetUnique(string mac, int assetId)
        {
            // Any returned row means the MAC is already another asset's AssetUnique; an empty
            // table means it is free or used only by this asset.
            return DB.ExecuteDataset("SELECT AssetID FROM tblAssets WHERE AssetUnique = @mac AND AssetID <> @assetId",
                DB.NewDBParameter("@mac", mac), DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>The fields that make up the asset's AssetUnique, and AssetUnique itself.</summary>
        public DataTable GetAssetUniqueFields(int assetId)
        {
            return DB.ExecuteDataset("SELECT Assettype, Domain, AssetName, IPAddress, Mac, AssetUnique FROM tblAssets WHERE AssetID = @assetId",
                DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>True when no other asset has this AssetUnique.</summary>
        public bool AssetHasUniqueAssetUnique(string assetUnique, int assetId)
        {
            // COUNT(*) skips this asset's own row, so if asset 7 already holds the value and no
            // other asset does, the count is 0 and the result is true.
            return Convert.ToInt32(DB.ExecuteScalar("SELECT COUNT(*) FROM tblAssets WHERE AssetUnique = @assetUnique AND AssetID <> @assetId",
                DB.NewDBParameter("@assetUnique", assetUnique), DB.NewDBParameter("@assetId", assetId))) == 0;
        }

        public void UpdateAssetUnique(string assetUnique, int assetId)
        {
            DB.ExecuteNonQuery("UPDATE tblAssets SET AssetUnique = @assetUnique WHERE AssetID = @assetId",
                DB.NewDBParameter("@assetUnique", assetUnique), DB.NewDBParameter("@assetId", assetId));
        }

        public DataTable GetAssetType(int assetId)
        {
            return DB.ExecuteDataset("SELECT Assettype AS AssetType FROM tblAssets WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>The host type (AWS 1, Azure 2) that the asset's DalteLor agent reported; 0 when none.</summary>
        public int GetHostType(int assetId)
        {
            object hostType = DB.ExecuteScalar("SELECT TOP 1 HostType FROM tblDalteLorAsset WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
            // ExecuteScalar gives null when the asset has no DalteLor row and DBNull when HostType
            // is null; both become 0.
            return hostType == null || hostType == DBNull.Value ? 0 : Convert.ToInt32(hostType);
        }

        public string GetAssetName(int assetId)
        {
            // Convert.ToString turns a missing row or a null name into an empty string rather than
            // null.
            return Convert.ToString(DB.ExecuteScalar("SELECT AssetName FROM tblAssets WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId)));
        }

        public void DeleteAsset(int assetId)
        {
            // Only the tblAssets row is removed here; relations are removed separately by
            // DeleteAssetRelation.
            DB.ExecuteNonQuery("DELETE FROM tblAssets WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
        }

        /// <summary>Removes the asset's relations on either side.</summary>
        public void DeleteAssetRelation(int assetId)
        {
            DB.ExecuteNonQuery("DELETE FROM tblAssetRelations WHERE ParentAssetID = @assetId OR ChildAssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
        }
    }
}
