// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using Ralvorix.Service.Domain.Intune;

namespace Ralvorix.Service.SA
{
    public class IntuneAgent
    {
        public IntuneContainer ScanIntuneContainer(string user, string appId, string password)
        {
            return new IntuneContainer();
        }
    }
}
