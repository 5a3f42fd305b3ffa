namespace GARTATRO.Models.vCenter
{
    /// <summary>A snapshot of a VMware guest (tblVmwareSnapshot).</summary>
    public class Snapshot
    {
        public int GuestId { get; set; }
    }
}
