/*
 * Runs the scan definitions that apply to the current machine and licence, and collects their
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvorix.Echo.Client.Application;
using Ralvorix.Echo.Client.BL.OsDetection;

namespace Ralvorix.Echo.Client.BL.Scanning.Global
{
    public class AssetInfoScanner
    {
        private readonly List<ScanDefinition> _scanDefinitions;

        public AssetInfoScanner(List<ScanDefinition> scanDefinitions)
        {
            _scanDefinitions = scanDefinitions;
        }

        /// <summary>
        /// Filters with CanScan, then calls Scan on each remaining definition in list order. This
        /// gives one result per passing definition and an empty list when none pass; a throw from
        /// any Scan ends the loop.
        /// </summary>
        public List<ScanResult> Scan(OperatingSystemVersion os, Licence licence)
        {
            var scanDefinitions = _scanDefinitions
                                    .Where(x => x.CanScan(os, licence))
                                    .ToList();

            var lstResult = new List<ScanResult>();
            foreach (var scanDefinition in scanDefinitions)
            {
                lstResult.Add(scanDefinition.Scan(os));
            }

            return lstResult;
        }
    }
}
