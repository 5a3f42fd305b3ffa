namespace GARTATRO.Models.Azure
{
    /// <summary>A data disk attached to an Azure virtual machine: the link to its disk (tblAzureVirtualMachineDataDisk).</summary>
    public class DataDisk
    {
        public int AzureVirtualMachineId { get; set; }
        public int AzureDiskId { get; set; }
        public Disk Disk { get; set; }
    }
}
