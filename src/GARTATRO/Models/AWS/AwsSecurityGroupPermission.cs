/*
 * Plain data holder for one permission row, tied to its group row by AwsSecurityGroupId and
 * holding its IP ranges as a child list.
 */
using System;
using System.Collections.Generic;

namespace GARTATRO.Models.AWS
{
    /// <summary>A permission (port range and protocol) of an AWS security group (tblAWSSecurityGroupPermission).</summary>
    public class AwsSecurityGroupPermission
    {
        public int AwsSecurityGroupPermissionId { get; set; }
        public int AwsSecurityGroupId { get; set; }
        public int FromPort { get; set; }
        public int ToPort { get; set; }
        public string IpProtocol { get; set; }
        public DateTime LastChanged { get; set; }
        /// <summary>
        /// Starts empty rather than null, so ranges can be added at once.
        /// </summary>
        public List<AwsSecurityGroupPermissionIpRange> AwsSecurityGroupPermissionIpRanges { get; set; } = new List<AwsSecurityGroupPermissionIpRange>();
    }
}
