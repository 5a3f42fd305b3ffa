/*
 * Plain data holder for one network interface row, with no logic of its own; AwsInstanceId links
 * it to the row of the instance it belongs to.
 */
using System;

namespace GARTATRO.Models.AWS
{
    /// <summary>A network interface of an AWS EC2 instance (tblAWSNetworkInterface).</summary>
    public class AwsNetworkInterface
    {
        /// <summary>
        /// Numeric row key, separate from the string NetworkInterfaceId.
        /// </summary>
        public int AwsNetworkInterfaceId { get; set; }
        public int AwsInstanceId { get; set; }
        public string NetworkInterfaceId { get; set; }
        public string PrivateDnsName { get; set; }
        public string PrivateIpAddress { get; set; }
        public string SubnetId { get; set; }
        public string MacAddress { get; set; }
        public string OwnerId { get; set; }
        public string Status { get; set; }
        public bool SourceDestCheck { get; set; }
        public bool DeleteOnTermination { get; set; }
        public DateTime AttachTime { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
