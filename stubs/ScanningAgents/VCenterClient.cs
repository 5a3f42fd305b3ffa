// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using Ralvorix.Service.Domain.vCenter;

namespace Ralvorix.Service.SA.vCenter
{
    public class VCenterClient
    {
        public VCenter ScanVCenter(string user, string password, string address)
        {
            return new VCenter();
        }
    }
}
