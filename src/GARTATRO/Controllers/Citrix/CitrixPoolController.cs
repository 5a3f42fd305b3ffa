using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.Citrix;

namespace GARTATRO.Controllers.Citrix
{
    /// <summary>A XenServer pool's data as the asset pages read it; null when the asset is no pool.</summary>
    public static class CitrixPoolController
    {
        private static CitrixRepository Repository => new CitrixRepository();

        public static CitrixPool GetPoolByAssetId(int assetId) => Repository.GetPoolByAssetId(assetId);

        /// <summary>The asset of the pool's master host, which a rescan of the pool scans; null when it has none.</summary>
        public static int? GetMasterHostAssetIdByAssetId(int poolAssetId) => Repository.GetMasterHostAssetId(poolAssetId);

        public static List<CitrixHost> GetHostsByPoolId(int poolId, bool orderByName) => Repository.GetHostsByPoolId(poolId, orderByName);

        public static List<CitrixPhysicalInterface> GetPhysicalInterfacesByPoolId(int poolId) => Repository.GetPhysicalInterfacesByPoolId(poolId);

        public static List<CitrixVirtualInterface> GetVirtualInterfacesByPoolId(int poolId) => Repository.GetVirtualInterfacesByPoolId(poolId);

        public static List<CitrixNetwork> GetNetworksByPoolId(int poolId, bool orderByName) => Repository.GetNetworksByPoolId(poolId, orderByName);

        public static CitrixStorage GetStorageByStorageId(int storageId) => Repository.GetStorageByStorageId(storageId);

        public static List<CitrixStorage> GetStoragesByPoolId(int poolId) => Repository.GetStoragesByPoolId(poolId);

        public static List<CitrixAppliance> GetAppliancesByPoolId(int poolId) => Repository.GetAppliancesByPoolId(poolId);
    }
}
