namespace GARTATRO.Models.AWS
{
    /// <summary>A volume attached to an EC2 instance (tblAWSVolume).</summary>
    public class AwsVolume
    {
        public int AwsVolumeId { get; set; }
        public int AwsInstanceId { get; set; }
    }
}
