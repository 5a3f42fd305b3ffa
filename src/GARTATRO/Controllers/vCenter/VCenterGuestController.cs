using System;
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.vCenter;

namespace GARTATRO.Controllers.vCenter
{
    /// <summary>A VMware guest's data as the asset pages read it; null when the asset is no guest.</summary>
    public class VCenterGuestController
    {
        private readonly VmwareRepository _vmwareRepository;

        public VCenterGuestController(VmwareRepository vmwareRepository)
        {
            _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
        }

        public VirtualMachine GetGuestByAssetId(int assetId) => _vmwareRepository.GetGuestByAssetId(assetId);

        public List<VmwareGuestNetwork> GetNetworksByGuestId(int guestId) => _vmwareRepository.GetGuestNetworks(guestId);

        public List<Snapshot> GetSnaphostsByGuestId(int guestId) => _vmwareRepository.GetGuestSnapshots(guestId);
    }
}
