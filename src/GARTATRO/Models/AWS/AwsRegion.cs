namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS region that a scanning server can scan (tsysAWSRegion).</summary>
    public class AwsRegion
    {
        public int RegionId { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
