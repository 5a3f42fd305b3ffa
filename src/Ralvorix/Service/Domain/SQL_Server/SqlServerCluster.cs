using System.Collections.Generic;

namespace Ralvorix.Service.Domain.SQL_Server
{
    /// <summary>
    /// The failover cluster a clustered database server instance runs on.
    /// </summary>
    public class SqlServerCluster
    {
        public string Name { get; set; }

        public List<SqlServerClusterNode> ClusterNodes { get; set; }
    }
}
