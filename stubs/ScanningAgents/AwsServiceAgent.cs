// Stand-in for the scanning service's agent (not in the tree; it commands other machines and cloud accounts).
// Only the members the WPF test harness's ScanManager calls; it scans nothing and returns an empty result.
using System;
using Ralvorix.Service.Domain.AWS.EC2;

namespace Ralvorix.Service.SA
{
    public class AwsServiceAgent
    {
        public Ec2ScannedData Scan(string accessKey, string secretKey, string region, DateTime scanTime)
        {
            return new Ec2ScannedData();
        }
    }
}
