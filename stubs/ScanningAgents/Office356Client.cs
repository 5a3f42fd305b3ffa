// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using System.Collections.Generic;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.Office365;

namespace Ralvorix.Service.SA
{
    public class Office356Client
    {
        public Office356Client(string host)
        {
        }

        public void PerformPrerequisites()
        {
        }

        public List<Office365Organization> ScanOffice365(List<SystemCredential> credentials)
        {
            return new List<Office365Organization>();
        }
    }
}
