using System.Collections.Generic;

namespace GARTATRO.Models.Azure
{
    /// <summary>An Azure resource group (tblAzureResourceGroup) and its asset, with its virtual machines, networks, disks and security groups when asked for.</summary>
    public class ResourceGroup
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public string Name { get; set; }
        public string SubscriptionId { get; set; }
        public List<AzureVirtualMachine> VirtualMachines { get; set; } = new List<AzureVirtualMachine>();
        public List<Network> Networks { get; set; } = new List<Network>();
        public List<Disk> Disks { get; set; } = new List<Disk>();
        public List<NetworkSecurityGroup> NetworkSecurityGroups { get; set; } = new List<NetworkSecurityGroup>();
    }
}
