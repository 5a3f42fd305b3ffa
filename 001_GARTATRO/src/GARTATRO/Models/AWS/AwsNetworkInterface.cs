namespace GARTATRO.Models.AWS
{
    /// <summary>A network interface of an EC2 instance (tblAWSNetworkInterface).</summary>
    public class AwsNetworkInterface
    {
        public int AwsNetworkInterfaceId { get; set; }
        public int AwsInstanceId { get; set; }
    }
}
