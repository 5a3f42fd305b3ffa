/*
 * Reads SQL Server data over WMI: the cluster and its nodes, the authentication mode per instance,
 * service details, and instance lists. Every method takes the caller's ManagementScope and
 * ConnectionOptions, so one connection set-up serves all calls.
 */
using Ralvorix.Service.Domain.SQL_Server;
using Ralvorix.Service.Domain.SQL_Server.Enums;
using System.Collections.Generic;
using System.Management;
using Ralvorix.Service.Domain.Enums;

namespace Ralvorix.Scanning.Wmi
{
    public interface IWmiSqlServerManager
    {
        SqlServerCluster GetSqlCluster(ManagementScope scope, ConnectionOptions connectionOptions);
        List<SqlServerClusterNode> GetSqlClusterNodes(ManagementScope scope, ConnectionOptions connectionOptions);
        /// <summary>
        /// The instance id selects which SQL Server instance's mode is returned.
        /// </summary>
        SqlAuthenticationMode GetSqlAuthenticationMode(string instanceId, ManagementScope scope, ConnectionOptions connectionOptions);
        /// <summary>
        /// Takes a WMI namespace and a service name, and returns the service data as string pairs.
        /// </summary>
        Dictionary<string, string> GetAdvancedSqlServiceData(string _namespace, string serviceName, ManagementScope scope,
            ConnectionOptions connectionOptions);
        /// <summary>
        /// Three scan variants return the same List&lt;SqlServer&gt; type.
        /// </summary>
        List<SqlServer> ScanSqlServers(ManagementScope scope, ConnectionOptions connectionOptions);
        List<SqlServer> ScanSqlServer2000(ManagementScope scope, ConnectionOptions connectionOptions);
        List<SqlServer> ScanSqlServerInfo(ManagementScope scope, ConnectionOptions connectionOptions);
    }
}
