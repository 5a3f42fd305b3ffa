/*
 * Gives the asset pages a XenServer host's data, guests, interfaces, storages, block devices, disk
 * images and extra-info types by passing each request to a CitrixRepository. Nothing is held
 * between calls.
 */
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.Citrix;

namespace GARTATRO.Controllers.Citrix
{
    /// <summary>A XenServer host's data as the asset pages read it; null when the asset is no host.</summary>
    public static class CitrixHostController
    {
        /// <summary>
        /// The getter builds a new repository on every access, so each call below works with a
        /// fresh instance.
        /// </summary>
        private static CitrixRepository Repository => new CitrixRepository();

        public static CitrixHost GetHostByAssetId(int assetId) => Repository.GetHostByAssetId(assetId);

        public static List<CitrixGuest> GetGuestsByAssetId(int hostAssetId, bool orderByName) => Repository.GetGuestsByHostAssetId(hostAssetId, orderByName);

        public static List<CitrixPhysicalInterface> GetPhysicalInterfacesByHostId(int hostId) => Repository.GetPhysicalInterfacesByHostId(hostId);

        public static List<CitrixStorage> GetStoragesByHostId(int hostId) => Repository.GetStoragesByHostId(hostId);

        public static List<CitrixPhysicalBlockDevice> GetPhysicalBlockDevicesByStorageId(int storageId) => Repository.GetPhysicalBlockDevicesByStorageId(storageId);

        public static List<CitrixVirtualDiskImage> GetVirtualDiskImagesByStorageId(int storageId) => Repository.GetVirtualDiskImagesByStorageId(storageId);

        public static List<CitrixHostExtraInfoType> GetExtraInfoTypes() => Repository.GetHostExtraInfoTypes();
    }
}
