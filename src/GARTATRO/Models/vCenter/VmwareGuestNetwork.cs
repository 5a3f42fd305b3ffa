namespace GARTATRO.Models.vCenter
{
    /// <summary>A network adapter of a VMware guest (tblVmwareGuestNetwork).</summary>
    public class VmwareGuestNetwork
    {
        public int GuestId { get; set; }
    }
}
