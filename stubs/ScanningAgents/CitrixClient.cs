// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using System.Collections.Generic;
using Ralvorix.Service.Domain.Citrix;

namespace Ralvorix.Service.SA.Citrix
{
    public class CitrixClient
    {
        public CitrixPool ScanCitrix(string host, string user, string password, out List<string> errors)
        {
            errors = new List<string>();
            return new CitrixPool();
        }
    }
}
