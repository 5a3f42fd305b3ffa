/*
 * Reads a Windows cluster over WMI through the caller's scope and connection options.
 */
using System.Management;

namespace Ralvorix.Scanning.Wmi
{
    public interface IWmiWindowsClusterNodeManager
    {
        Ralvorix.Service.Domain.WindowsCluster.WindowsCluster ScanWindowsCluster(ManagementScope scope, ConnectionOptions connectionOptions);
    }
}
