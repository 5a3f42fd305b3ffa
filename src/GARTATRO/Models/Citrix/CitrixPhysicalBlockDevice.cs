namespace GARTATRO.Models.Citrix
{
    /// <summary>A host's physical block device on a storage (tblCitrixPhysicalBlockDevice).</summary>
    public class CitrixPhysicalBlockDevice
    {
        public int PhysicalBlockDeviceId { get; set; }
        public int StorageId { get; set; }
    }
}
