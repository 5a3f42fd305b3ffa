// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using System.Collections.Generic;
using Ralvorix.Service.Domain.AzureScanning;

namespace Ralvorix.Service.SA
{
    public class AzureServiceAgent
    {
        public IList<ResourceGroup> ScanDefaultSubscription(string tenantId, string appId, string secret)
        {
            return new List<ResourceGroup>();
        }
    }
}
