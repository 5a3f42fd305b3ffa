namespace GARTATRO.Models.Azure
{
    /// <summary>A managed disk of an Azure resource group (tblAzureDisk).</summary>
    public class Disk
    {
        public int Id { get; set; }
        public int AzureResourceGroupId { get; set; }
        public string Name { get; set; }
    }
}
