namespace GARTATRO.Models.Azure
{
    /// <summary>An Azure virtual machine (tblAzureVirtualMachine) and its asset.</summary>
    public class AzureVirtualMachine
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public int AzureResourceGroupId { get; set; }
    }
}
