namespace GARTATRO.Models.AWS
{
    /// <summary>An AWS region scanned by a scanning server (tsysAWSScanningRegion); RegionId 0 is every region.</summary>
    public class AwsScanningRegion
    {
        public int RegionId { get; set; }
    }
}
