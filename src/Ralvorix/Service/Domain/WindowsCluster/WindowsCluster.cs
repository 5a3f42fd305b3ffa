using System.Collections.Generic;

namespace Ralvorix.Service.Domain.WindowsCluster
{
    /// <summary>
    /// A Windows failover cluster with its public address and its nodes.
    /// </summary>
    public class WindowsCluster
    {
        public string Name { get; set; }

        public string Fqdn { get; set; }

        public string IpAddress { get; set; }

        public List<WindowsClusterNode> ClusterNodes { get; set; } = new List<WindowsClusterNode>();
    }
}
