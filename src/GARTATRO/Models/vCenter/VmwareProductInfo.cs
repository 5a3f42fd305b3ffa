namespace GARTATRO.Models.vCenter
{
    /// <summary>The product information of a vCenter (tblVmwareProductInfo) that is this asset.</summary>
    public class VmwareProductInfo
    {
        public int VCenterID { get; set; }
    }
}
