namespace GARTATRO.Models.Citrix
{
    /// <summary>A Citrix XenServer pool (tblCitrixPool) and its asset, with the pool's default, crash dump and suspend image storages.</summary>
    public class CitrixPool
    {
        public int PoolId { get; set; }
        public int AssetId { get; set; }
        public int? DefaultStorageId { get; set; }
        public int? CrashDumpStorageId { get; set; }
        public int? SuspendImageStorageId { get; set; }
    }
}
