using System.Collections.Generic;

namespace GARTATRO.Models.Azure
{
    /// <summary>A network security group of an Azure resource group (tblAzureNetworkSecurityGroup), with its security rules.</summary>
    public class NetworkSecurityGroup
    {
        public int Id { get; set; }
        public int AzureResourceGroupId { get; set; }
        public string Name { get; set; }
        public List<SecurityRule> SecurityRules { get; set; } = new List<SecurityRule>();
    }
}
