namespace GARTATRO.Models.Azure
{
    /// <summary>A subnet of an Azure virtual network (tblAzureSubnet).</summary>
    public class Subnet
    {
        public int Id { get; set; }
        public int AzureNetworkId { get; set; }
        public string Name { get; set; }
    }
}
