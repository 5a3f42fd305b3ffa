namespace GARTATRO.Models.vCenter
{
    /// <summary>A datastore (tblVmwareDatastore) of a datacenter.</summary>
    public class Datastore
    {
        public int DatastoreId { get; set; }
        public int? DatacenterId { get; set; }
    }
}
