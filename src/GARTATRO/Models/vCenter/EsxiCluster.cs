namespace GARTATRO.Models.vCenter
{
    /// <summary>A host cluster of a datacenter (tblVmwareHostCluster).</summary>
    public class EsxiCluster
    {
        public int EsxiClusterId { get; set; }
        public int DatacenterId { get; set; }
    }
}
