namespace GARTATRO.Models.Citrix
{
    /// <summary>A guest's virtual block device (tblCitrixVirtualBlockDevice).</summary>
    public class CitrixVirtualBlockDevice
    {
        public int VirtualBlockDeviceId { get; set; }
        public int GuestId { get; set; }
    }
}
