namespace GARTATRO.Models.vCenter
{
    /// <summary>A VMware guest (tblVmwareGuest) and its asset, on its host.</summary>
    public class VirtualMachine
    {
        public int GuestId { get; set; }
        public int AssetId { get; set; }
        public int? HostId { get; set; }
    }
}
