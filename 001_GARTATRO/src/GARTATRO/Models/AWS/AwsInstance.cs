namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS EC2 instance (tblAWSInstance) and its asset, in its VPC or Classic container.</summary>
    public class AwsInstance
    {
        public int AwsInstanceId { get; set; }
        public int AssetId { get; set; }
        public int AwsContainerId { get; set; }
    }
}
