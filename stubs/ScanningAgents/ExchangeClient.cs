// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using System.Collections.Generic;
using Ralvorix.Service.Domain;
using Ralvorix.Service.Domain.Exchange;

namespace Ralvorix.Service.SA
{
    public class ExchangeClient
    {
        public ExchangeClient(string machineName)
        {
        }

        public ExchangeServer ScanExchange(string host, List<SystemCredential> credentials)
        {
            return new ExchangeServer();
        }
    }
}
