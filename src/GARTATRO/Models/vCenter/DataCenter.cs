namespace GARTATRO.Models.vCenter
{
    /// <summary>A datacenter of a vCenter (tblVmwareDatacenters).</summary>
    public class DataCenter
    {
        public int DatacenterId { get; set; }
        public int VcenterId { get; set; }
    }
}
