namespace GARTATRO.Models.AWS
{
    /// <summary>A security group of a VPC or Classic container (tblAWSSecurityGroup).</summary>
    public class AwsSecurityGroup
    {
        public int AwsSecurityGroupId { get; set; }
        public int AwsContainerId { get; set; }
    }
}
