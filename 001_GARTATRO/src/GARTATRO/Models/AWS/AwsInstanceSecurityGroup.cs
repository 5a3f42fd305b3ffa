using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>An EC2 instance's link to its security groups (tblAWSInstanceSecurityGroup).</summary>
    public class AwsInstanceSecurityGroup
    {
        public int AwsInstanceId { get; set; }
        public int AwsSecurityGroupId { get; set; }
        public List<AwsSecurityGroup> AwsSecurityGroups { get; set; } = new List<AwsSecurityGroup>();
    }
}
