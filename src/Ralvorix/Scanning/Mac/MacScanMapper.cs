/*
 * Copies a Mac scan result onto an existing asset and returns that same instance. Identity fields
 * are filled only when blank. Description, uptime and, when hardware data exists, model and serial
 * are overwritten. Errors are appended and MAC addresses are prepended.
 */
using System.Linq;

namespace Ralvorix.Scanning.Mac
{
    public class MacScanMapper
    {
        public MacScanMapper()
        {
        }

        public IAsset MapMacScanResultToAsset(MacScanResult result, IAsset asset)
        {
            asset.MacScanResult = result;
            asset.Description = string.Empty;
            asset.Uptime = result.Uptime;

            // The computer name from the OS data is tried first, then the hardware machine name;
            // if both are blank, the name stays blank.
            if (string.IsNullOrWhiteSpace(asset.AssetName))
            {
                if (result.MacOSInfo != null && !string.IsNullOrWhiteSpace(result.MacOSInfo.ComputerName))
                    asset.AssetName = result.MacOSInfo.ComputerName;
                else if (result.MacHwOverview != null && !string.IsNullOrWhiteSpace(result.MacHwOverview.MachineName))
                    asset.AssetName = result.MacHwOverview.MachineName;
            }

            if (string.IsNullOrWhiteSpace(asset.IpAddress))
            {
                if (!string.IsNullOrWhiteSpace(result.IpAddress))
                    asset.IpAddress = result.IpAddress;
            }

            if (result.MacHwOverview != null)
            {
                // These overwrite earlier values even when the hardware data holds null or empty
                // text.
                asset.Model = result.MacHwOverview.MachineModel;
                asset.SerialNumber = result.MacHwOverview.SerialNumber;
            }

            // The result's error list and MAC address list must not be null, or foreach throws.
            foreach (var assetError in result.AssetErrors)
            {
                asset.AssetErrors.Add(assetError);
            }

            // Walking backwards while adding to the front keeps the result's order ahead of
            // existing entries: [A,B] onto [X] gives [B,X], then [A,B,X].
            foreach (var address in Enumerable.Reverse<string>(result.MacAddresses))
            {
                asset.MacAddresses.AddFirst(address);
            }

            return asset;
        }
    }
}
