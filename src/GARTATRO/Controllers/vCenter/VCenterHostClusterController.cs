/*
 * Looks up a scanned vCenter host cluster by its id through the VmwareRepository given to the
 * constructor.
 */
using System;
using GARTATRO.DAL;
using GARTATRO.Models.vCenter;

namespace GARTATRO.Controllers.vCenter
{
    /// <summary>The host clusters of the scanned vCenters.</summary>
    public class VCenterHostClusterController
    {
        private readonly VmwareRepository _vmwareRepository;

        public VCenterHostClusterController(VmwareRepository vmwareRepository)
        {
            // A null repository throws ArgumentException at construction, so later lookups always
            // have a repository.
            _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
        }

        public EsxiCluster GetClusterByClusterId(int clusterId) => _vmwareRepository.GetHostCluster(clusterId);
    }
}
