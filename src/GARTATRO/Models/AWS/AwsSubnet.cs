/*
 * Holds one AWS VPC subnet row, tied to its container through AwsContainerId; the IPv6 block list
 * starts empty instead of null, so callers can loop over it or add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>A subnet of an AWS VPC (tblAWSSubnet), with its IPv6 CIDR blocks when asked for.</summary>
    public class AwsSubnet
    {
        public int AwsSubnetId { get; set; }
        public int AwsContainerId { get; set; }
        public string SubnetId { get; set; }
        public string AvailabilityZone { get; set; }
        public int AvailableIpAddressCount { get; set; }
        public string CidrBlock { get; set; }
        public bool DefaultForAz { get; set; }
        public bool MapPublicIpOnLaunch { get; set; }
        public string State { get; set; }
        public DateTime LastChanged { get; set; }
        public List<AwsSubnetIpv6CidrBlock> AwsSubnetIpv6CidrBlocks { get; set; } = new List<AwsSubnetIpv6CidrBlock>();
    }
}
