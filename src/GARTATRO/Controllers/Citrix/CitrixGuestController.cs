using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.Citrix;

namespace GARTATRO.Controllers.Citrix
{
    /// <summary>A XenServer guest's data as the asset pages read it; null when the asset is no guest.</summary>
    public static class CitrixGuestController
    {
        private static CitrixRepository Repository => new CitrixRepository();

        public static CitrixGuest GetGuestByAssetId(int assetId) => Repository.GetGuestByAssetId(assetId);

        public static List<CitrixVirtualInterface> GetVirtualInterfaces(int guestId) => Repository.GetVirtualInterfacesByGuestId(guestId);

        public static List<CitrixVirtualBlockDevice> GetVirtualBlockDevices(int guestId) => Repository.GetVirtualBlockDevicesByGuestId(guestId);

        public static List<CitrixGuestExtraInfoType> GetExtraInfoTypes() => Repository.GetGuestExtraInfoTypes();
    }
}
