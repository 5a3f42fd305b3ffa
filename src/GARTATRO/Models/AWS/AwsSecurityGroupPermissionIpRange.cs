using System;

namespace GARTATRO.Models.AWS
{
    /// <summary>An IP range that a security group permission applies to (tblAWSSecurityGroupPermissionIpRange).</summary>
    public class AwsSecurityGroupPermissionIpRange
    {
        public int AwsSecurityGroupPermissionId { get; set; }
        public string CidrIp { get; set; }
        public string Decription { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
