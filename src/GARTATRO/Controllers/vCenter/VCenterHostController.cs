using System;
using System.Collections.Generic;
using System.Data;
using GARTATRO.DAL;
using GARTATRO.Models.vCenter;

namespace GARTATRO.Controllers.vCenter
{
    /// <summary>An ESXi host's data as the asset pages read it; null when the asset is no host.</summary>
    public class VCenterHostController
    {
        private readonly VmwareRepository _vmwareRepository;

        public VCenterHostController(VmwareRepository vmwareRepository)
        {
            _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
        }

        public Esxi GetHostByAssetId(int assetId) => _vmwareRepository.GetHostByAssetId(assetId);

        public List<VirtualMachine> GetGuestsByHostId(int hostId, bool orderByName) => _vmwareRepository.GetGuestsByHostId(hostId, orderByName);

        public List<Datastore> GetDatastoresByHostId(int hostId, bool orderByName) => _vmwareRepository.GetDatastoresByHostId(hostId, orderByName);

        /// <summary>The host's networks (tblVmwareNetwork rows).</summary>
        public DataTable GetDbNetworksByHostId(int hostId) => _vmwareRepository.GetNetworksByHostId(hostId);
    }
}
