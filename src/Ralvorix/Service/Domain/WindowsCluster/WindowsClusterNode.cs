namespace Ralvorix.Service.Domain.WindowsCluster
{
    /// <summary>
    /// One node of a Windows failover cluster, by asset name.
    /// </summary>
    public class WindowsClusterNode
    {
        public string AssetName { get; set; }
    }
}
