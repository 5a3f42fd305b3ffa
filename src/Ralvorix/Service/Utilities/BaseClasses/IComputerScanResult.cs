/*
 * Contract for one computer's scan result: result kind, DalteLor version, MAC addresses, errors,
 * uptime, IP address and asset name, all settable.
 */
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public interface IComputerScanResult
    {
        ScanResultType ScanResultType { get; set; }
        string DalteLorVersion { get; set; }
        LinkedList<string> MacAddresses { get; set; }
        List<AssetError> AssetErrors { get; set; }
        long Uptime { get; set; }
        string IpAddress { get; set; }
        string AssetName { get; set; }
    }
}
