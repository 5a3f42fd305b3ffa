using System.Collections.Generic;

namespace GARTATRO.Models.Azure
{
    /// <summary>An Azure virtual machine (tblAzureVirtualMachine) and its asset, with its network interfaces, data disks and extensions when asked for.</summary>
    public class AzureVirtualMachine
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int AzureResourceGroupId { get; set; }
        public string Name { get; set; }
        public List<NetworkInterface> NetworkInterfaces { get; set; } = new List<NetworkInterface>();
        public List<DataDisk> DataDisks { get; set; } = new List<DataDisk>();
        public List<Extension> Extensions { get; set; } = new List<Extension>();
    }
}
