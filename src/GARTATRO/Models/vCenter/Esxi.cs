namespace GARTATRO.Models.vCenter
{
    /// <summary>A VMware ESXi host (tblVmwareInfo) and its asset, in its host cluster and datacenter.</summary>
    public class Esxi
    {
        public int VmwareId { get; set; }
        public int AssetId { get; set; }
        public int? EsxiClusterId { get; set; }
        public int? DatacenterId { get; set; }
    }
}
