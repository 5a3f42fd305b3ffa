namespace GARTATRO.Models.Azure
{
    /// <summary>A network interface of an Azure virtual machine (tblAzureNetworkInterface).</summary>
    public class NetworkInterface
    {
        public int Id { get; set; }
        public int AzureVirtualMachineId { get; set; }
        public string Name { get; set; }
        public string PublicIpAddress { get; set; }
    }
}
