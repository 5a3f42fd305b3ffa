using System;
using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>A security group of an AWS container (tblAWSSecurityGroup), with its inbound permissions when asked for.</summary>
    public class AwsSecurityGroup
    {
        public int AwsSecurityGroupId { get; set; }
        public int AwsContainerId { get; set; }
        public string GroupId { get; set; }
        public string Name { get; set; }
        public DateTime LastChanged { get; set; }
        public List<AwsSecurityGroupPermission> AwsSecurityGroupPermissions { get; set; } = new List<AwsSecurityGroupPermission>();
    }
}
