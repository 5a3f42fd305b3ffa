namespace GARTATRO.Models.Azure
{
    /// <summary>A security rule of an Azure network security group (tblAzureSecurityRule).</summary>
    public class SecurityRule
    {
        public int Id { get; set; }
        public int AzureNetworkSecurityGroupId { get; set; }
        public string Name { get; set; }
    }
}
