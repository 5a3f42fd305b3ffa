using System;
using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS EC2 instance (tblAWSInstance) and its asset, in its VPC or Classic container, with its extras when asked for.</summary>
    public class AwsInstance
    {
        public int AwsInstanceId { get; set; }
        public int AssetId { get; set; }
        public int AwsContainerId { get; set; }
        public string Name { get; set; }
        public string InstanceId { get; set; }
        public string Region { get; set; }
        public string AvailabilityZone { get; set; }
        public string AwsHost { get; set; }
        public string State { get; set; }
        public string InstanceType { get; set; }
        public string ImageId { get; set; }
        /// <summary>The id of the instance's AMI (ami-…), as its ImageId holds it.</summary>
        public string AwsAmiId => ImageId;
        /// <summary>The id of the dedicated host the instance runs on (h-…), as its AwsHost holds it.</summary>
        public string AwsHostId => AwsHost;
        public string Platform { get; set; }
        public string Architecture { get; set; }
        public int CoreCount { get; set; }
        public DateTime LastSeen { get; set; }
        public DateTime LastTried { get; set; }
        public DateTime LastChanged { get; set; }
        public AwsContainer AwsContainer { get; set; }
        public List<AwsNetworkInterface> AwsNetworkInterfaces { get; set; } = new List<AwsNetworkInterface>();
        public List<AwsVolume> AwsVolumes { get; set; } = new List<AwsVolume>();
        public List<AwsInstanceSecurityGroup> AwsInstanceSecurityGroups { get; set; } = new List<AwsInstanceSecurityGroup>();
    }
}
