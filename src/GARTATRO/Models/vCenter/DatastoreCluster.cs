namespace GARTATRO.Models.vCenter
{
    /// <summary>A datastore cluster of a datacenter (tblVmwareDatastoreCluster).</summary>
    public class DatastoreCluster
    {
        public int DatastoreClusterId { get; set; }
        public int DatacenterId { get; set; }
    }
}
