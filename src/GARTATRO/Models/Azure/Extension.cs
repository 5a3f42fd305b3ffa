namespace GARTATRO.Models.Azure
{
    /// <summary>An extension installed on an Azure virtual machine (tblAzureExtension).</summary>
    public class Extension
    {
        public int Id { get; set; }
        public int AzureVirtualMachineId { get; set; }
        public string Name { get; set; }
    }
}
