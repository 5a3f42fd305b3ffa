/*
 * Scans the local Linux machine. ScanComputer builds a fresh LinuxAsset and ScanLogger, runs
 * LinuxScanning over the given data source, and stamps the result as Linux before returning it;
 * each call starts from new objects.
 */
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.BL.Scanning.Model.Linux;
using Ralvorix.Scanning.Linux;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.DataSource;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public class LinuxInventoryComputer : IInventoryComputer
    {
        public LinuxInventoryComputer()
        {}

        public IComputerScanResult ScanComputer(DataSource dataSource, bool debugLogging = false)
        {      
            var asset = new LinuxAsset();
            var log = new ScanLogger();
            var linuxScanning = new LinuxScanning(dataSource, log);
            var scanResult = linuxScanning.ScanLinuxLocal(asset);
            scanResult.ScanResultType = ScanResultType.Linux;
            return scanResult;
        }
    }
}
