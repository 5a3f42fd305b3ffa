using System;

namespace GARTATRO.Models.AWS
{
    /// <summary>An IPv6 CIDR block of an AWS subnet (tblAWSSubnetIpv6CidrBlock).</summary>
    public class AwsSubnetIpv6CidrBlock
    {
        public int AwsSubnetId { get; set; }
        public string Ipv6CidrBlock { get; set; }
        public string State { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
