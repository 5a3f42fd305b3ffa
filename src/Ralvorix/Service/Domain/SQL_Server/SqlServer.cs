/*
 * Data holder with no logic. It keeps the instance's scalar details, with nullable ints where a
 * value may be absent. The Services and Databases lists start empty, so callers can add to them
 * without a null check.
 */
using System.Collections.Generic;
using Ralvorix.Service.Domain.SQL_Server.Enums;

namespace Ralvorix.Service.Domain.SQL_Server
{
    /// <summary>
    /// One database server instance found on a machine, with its services, databases and cluster.
    /// </summary>
    public class SqlServer
    {
        public string ServiceName { get; set; }

        public string InstanceId { get; set; }

        public string InstanceName { get; set; }

        public string Version { get; set; }

        public string DisplayVersion { get; set; }

        public string FileVersion { get; set; }

        public string DataPath { get; set; }

        public string InstallPath { get; set; }

        public string SkuName { get; set; }

        /// <summary>
        /// Nullable, so null means no level was set, which differs from level 0.
        /// </summary>
        public int? SpLevel { get; set; }

        public int? Language { get; set; }

        public int? IsWow64 { get; set; }

        public bool IsClustered { get; set; }

        public SqlAuthenticationMode SqlAuthenticationMode { get; set; }

        public SqlServerCluster Cluster { get; set; }

        public List<SqlServerService> Services { get; set; } = new List<SqlServerService>();

        public List<SqlServerDatabase> Databases { get; set; } = new List<SqlServerDatabase>();
    }
}
