/*
 * Reads the cluster name, FQDN, node names and public network address from the root\MSCluster WMI
 * namespace under the given scope and builds one WindowsCluster from them. It returns null when
 * the scope is null, when the cluster query fails, or when no cluster object has both Name and
 * Fqdn.
 */
using Ralvorix.Service.Domain.WindowsCluster;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.Wmi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using ManagementObject = System.Management.ManagementObject;

namespace Ralvorix.Scanning.Wmi
{
    public class WmiWindowsClusterNodeManager : IWmiWindowsClusterNodeManager
    {
        public WindowsCluster ScanWindowsCluster(ManagementScope scope, ConnectionOptions connectionOptions)
        {
            WindowsCluster windowsCluster = null;
            if (scope == null)
            {
                Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Debug, "No Cluster information found.");
            }
            else
            {

                List<ManagementObject> clusterObjects = null;
                List<ManagementObject> networkObjects = null;
                List<ManagementObject> nodeObjects = null;
                // The three queries run in order and each is materialised into a list. A failure
                // part-way leaves the earlier lists set and the later ones null, so a cluster can
                // be returned without nodes or an IP address. Errors whose message contains the
                // "failed to get array of keys" text are swallowed without logging.
                try
                {
                    ManagementScope clusterScope = WmiUtils.GetScope("\\root\\MSCluster", scope, connectionOptions, true);
                    clusterScope.Connect();
                    clusterObjects = WmiUtils.GetObjectCollection("Select * FROM MSCluster_Cluster", clusterScope, false).OfType<ManagementObject>().ToList();
                    networkObjects = WmiUtils.GetObjectCollection("Select * from MSCluster_Network", clusterScope, false).OfType<ManagementObject>().ToList();
                    nodeObjects = WmiUtils.GetObjectCollection("SELECT * FROM MSCluster_Node", clusterScope, false).OfType<ManagementObject>().ToList();
                }
                catch (Exception ex)
                {
                    if (!ex.Message.ToLowerInvariant().Contains("failed to get array of keys or count for path"))
                        Logging.LogSection(LogSection.LogWindowsClusterLogScanning, LogLevel.Debug, $"Error calling WMI for WindowsCluster on {scope.Path} Message: {ex.Message}");
                }

                if (clusterObjects == null)
                {
                    return null;
                }
                // The first cluster object with both Name and Fqdn is used, and the objects
                // checked before it are disposed.
                foreach (ManagementObject managementObject in clusterObjects)
                {
                    if (managementObject?["Name"] != null && managementObject["Fqdn"] != null)
                    {
                        windowsCluster = new WindowsCluster()
                        {
                            Name = managementObject["Name"].ToString(),
                            Fqdn = managementObject["Fqdn"].ToString()
                        };
                        break;
                    }
                    managementObject?.Dispose();
                }

                if (windowsCluster == null)
                    return null;

                if (nodeObjects != null)
                {
                    foreach (ManagementObject managementObject in nodeObjects)
                    {
                        if (managementObject != null)
                        {
                            windowsCluster.ClusterNodes.Add(new WindowsClusterNode()
                            {
                                AssetName = managementObject.Properties["Name"].Value.ToString()
                            });
                        }
                        managementObject?.Dispose();
                    }
                }

                if (networkObjects != null)
                {
                    foreach (ManagementObject managementObject in networkObjects)
                    {
                        // Only the network named "Cluster (Public)", compared ignoring case,
                        // supplies IpAddress. Networks checked before the match are disposed, and
                        // the loop stops at the first match.
                        if (string.Equals(managementObject["Name"].ToString(), "Cluster (Public)", StringComparison.InvariantCultureIgnoreCase))
                        {
                            windowsCluster.IpAddress = managementObject["Address"].ToString();
                            break;
                        }
                        managementObject.Dispose();
                    }
                }
            }
            return windowsCluster;
        }
    }
}
