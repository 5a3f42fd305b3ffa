using System;

namespace GARTATRO.Models.AWS
{
    /// <summary>An EBS volume attached to an AWS EC2 instance (tblAWSVolume).</summary>
    public class AwsVolume
    {
        public int AwsVolumeId { get; set; }
        public int AwsInstanceId { get; set; }
        public string VolumeId { get; set; }
        public long Size { get; set; }
        public string VolumeType { get; set; }
        public bool Encrypted { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
