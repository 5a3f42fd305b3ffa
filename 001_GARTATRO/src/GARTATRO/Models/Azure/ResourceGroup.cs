namespace GARTATRO.Models.Azure
{
    /// <summary>An Azure resource group (tblAzureResourceGroup) and its asset.</summary>
    public class ResourceGroup
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
    }
}
