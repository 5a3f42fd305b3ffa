/*
 * Looks up a scanned vCenter datacenter by its id through the VmwareRepository given to the
 * constructor.
 */
using System;
using GARTATRO.DAL;
using GARTATRO.Models.vCenter;

namespace GARTATRO.Controllers.vCenter
{
    /// <summary>The datacenters of the scanned vCenters.</summary>
    public class VCenterDataCenterController
    {
        private readonly VmwareRepository _vmwareRepository;

        public VCenterDataCenterController(VmwareRepository vmwareRepository)
        {
            // A null repository throws ArgumentException at construction, so later lookups always
            // have a repository.
            _vmwareRepository = vmwareRepository ?? throw new ArgumentException("vmwareRepository");
        }

        public DataCenter GetDataCenterByDataCenterId(int datacenterId) => _vmwareRepository.GetDatacenter(datacenterId);
    }
}
