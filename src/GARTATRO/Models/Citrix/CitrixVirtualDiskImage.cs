namespace GARTATRO.Models.Citrix
{
    /// <summary>A virtual disk image on a storage (tblCitrixVirtualDiskImage).</summary>
    public class CitrixVirtualDiskImage
    {
        public int VirtualDiskImageId { get; set; }
        public int StorageId { get; set; }
    }
}
