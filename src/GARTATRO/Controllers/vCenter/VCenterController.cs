using System;
using System.Collections.Generic;
using System.Data;
using GARTATRO.DAL;
using GARTATRO.Models.vCenter;

namespace GARTATRO.Controllers.vCenter
{
    /// <summary>A vCenter's data as the asset pages read it: its product information and what its datacenters hold.</summary>
    public class VCenterController
    {
        private readonly VmwareRepository _vmwareRepository;

        public VCenterController(VmwareRepository vmwareRepository)
        {
            _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
        }

        /// <summary>Null when the asset is no vCenter.</summary>
        public VmwareProductInfo GetCenterProductInfoByAssetId(int assetId) => _vmwareRepository.GetVcenterProductInfoByAssetId(assetId);

        public List<DataCenter> GetDataCentersByVCenterId(int vcenterId, bool orderByName) => _vmwareRepository.GetDatacentersByVcenterId(vcenterId, orderByName);

        public List<EsxiCluster> GetHostClustersByVCenterId(int vcenterId) => _vmwareRepository.GetHostClustersByVcenterId(vcenterId);

        public List<DatastoreCluster> GetDatastoreClustersByVCenterId(int vcenterId) => _vmwareRepository.GetDatastoreClustersByVcenterId(vcenterId);

        public List<Esxi> GetHostsByVCenterId(int vcenterId) => _vmwareRepository.GetHostsByVcenterId(vcenterId);

        public List<Datastore> GetDatastoresByVCenterId(int vcenterId) => _vmwareRepository.GetDatastoresByVcenterId(vcenterId);

        /// <summary>The networks of the vCenter's hosts (tblVmwareNetwork rows).</summary>
        public DataTable GetNetworksByVCentertId(int vcenterId) => _vmwareRepository.GetNetworksByVcenterId(vcenterId);
    }
}
