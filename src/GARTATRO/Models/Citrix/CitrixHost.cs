namespace GARTATRO.Models.Citrix
{
    /// <summary>A XenServer host of a pool (tblCitrixHost) and its asset.</summary>
    public class CitrixHost
    {
        public int HostId { get; set; }
        public int AssetId { get; set; }
        public int PoolId { get; set; }
    }
}
