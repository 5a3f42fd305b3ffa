using System.Collections.Generic;

namespace GARTATRO.Models.Azure
{
    /// <summary>A virtual network of an Azure resource group (tblAzureNetwork), with its subnets.</summary>
    public class Network
    {
        public int Id { get; set; }
        public int AzureResourceGroupId { get; set; }
        public string Name { get; set; }
        public List<Subnet> Subnets { get; set; } = new List<Subnet>();
    }
}
