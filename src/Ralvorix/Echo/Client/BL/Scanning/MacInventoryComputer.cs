/*
 * Scans the local Mac through MacScanning over the given data source and stamps the result as Mac,
 * using a fresh MacAsset for each call.
 */
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.BL.Scanning.Model.Mac;
using Ralvorix.Scanning.Mac;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.DataSource;
using System;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public class MacInventoryComputer : IInventoryComputer
    {
        public MacInventoryComputer()
        {}

        public IComputerScanResult ScanComputer(DataSource dataSource, bool debugLogging = false)
        {
            var asset = new MacAsset();
            var macScanning = new MacScanning(dataSource);
            MacScanResult scanResult;
            try
            {
                scanResult = macScanning.ScanMacintoshLocal(asset) ;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The bare throw rethrows with the original stack trace after the console print,
                // so ScanResultType is set only on success.
                throw;
            }
            scanResult.ScanResultType = ScanResultType.Mac;
            return scanResult;
        }
    }
}
