using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS EC2 instance (tblAWSInstance) and its asset, in its VPC or Classic container.</summary>
    public class AwsInstance
    {
        public int AwsInstanceId { get; set; }
        public int AssetId { get; set; }
        public int AwsContainerId { get; set; }
        public AwsContainer AwsContainer { get; set; }
        public List<AwsNetworkInterface> AwsNetworkInterfaces { get; set; } = new List<AwsNetworkInterface>();
        public List<AwsVolume> AwsVolumes { get; set; } = new List<AwsVolume>();
        public List<AwsInstanceSecurityGroup> AwsInstanceSecurityGroups { get; set; } = new List<AwsInstanceSecurityGroup>();
    }
}
