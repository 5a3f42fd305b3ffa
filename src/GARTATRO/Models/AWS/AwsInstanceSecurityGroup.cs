using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>The link of an AWS EC2 instance to a security group of its container (tblAWSInstanceSecurityGroup).</summary>
    public class AwsInstanceSecurityGroup
    {
        public int AwsInstanceId { get; set; }
        public int AwsSecurityGroupId { get; set; }
        public List<AwsSecurityGroup> AwsSecurityGroups { get; set; } = new List<AwsSecurityGroup>();
    }
}
