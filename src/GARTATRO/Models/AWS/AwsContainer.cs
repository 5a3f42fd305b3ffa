using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS VPC or EC2-Classic container (tblAWSContainer) and its asset, with its instances, subnets and security groups when asked for.</summary>
    public class AwsContainer
    {
        public int AwsContainerId { get; set; }
        public int AssetId { get; set; }
        public List<AwsInstance> AwsInstances { get; set; } = new List<AwsInstance>();
        public List<AwsSubnet> AwsSubnets { get; set; } = new List<AwsSubnet>();
        public List<AwsSecurityGroup> AwsSecurityGroups { get; set; } = new List<AwsSecurityGroup>();
    }
}
