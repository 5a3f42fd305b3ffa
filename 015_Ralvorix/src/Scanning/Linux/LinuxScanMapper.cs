using System.Linq;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Scanning.Linux
{
    /// <summary>
    /// Maps a LinuxScanResult to an IAsset.
    /// </summary>
    public class LinuxScanMapper
    {
        public LinuxScanMapper()
        {
        }

        /// <summary>
        /// Fills the asset from a scan result; name, hostname and address are only set when still
        /// blank, while maker, serial and model may be overwritten.
        /// </summary>
        public IAsset MapLinuxScanResultToAsset(LinuxScanResult result, IAsset asset)
        {
            asset.LinuxScanResult = result;
            // Always cleared, so any earlier description is dropped.
            asset.Description = string.Empty;
            asset.DmidecodeNotInstalled = result.DmidecodeNotInstalled;
            asset.Uptime = result.Uptime;

            if (string.IsNullOrWhiteSpace(asset.AssetName) && !string.IsNullOrWhiteSpace(result.AssetName))
            {
                asset.AssetName = result.AssetName.Trim();
            }

            if (string.IsNullOrWhiteSpace(asset.Hostname))
            {
                if (!string.IsNullOrWhiteSpace(result.AssetName))
                {
                    asset.Hostname = result.AssetName;
                }
            }

            if (string.IsNullOrWhiteSpace(asset.IpAddress))
            {
                if (!string.IsNullOrWhiteSpace(result.IpAddress))
                {
                    asset.IpAddress = result.IpAddress;
                }
            }

            foreach (var assetError in result.AssetErrors)
            {
                asset.AssetErrors.Add(assetError);
            }

            // Walking in reverse while adding each at the front keeps the scan order and puts the
            // scanned addresses ahead of existing ones.
            foreach (var macaddress in result.MacAddresses.Reverse())
            {
                if (macaddress != null)
                {
                    asset.MacAddresses.AddFirst(macaddress);
                }
            }
            if (result.SystemInfo != null && !string.IsNullOrWhiteSpace(result.SystemInfo.PCManufacturer))
            {
                asset.Manufacturer = result.SystemInfo.PCManufacturer;
            }
            // SMBIOS data is applied after the system info, so it wins when both give a
            // manufacturer.
            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("manufacturer") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["manufacturer"].Value))
            {
                asset.Manufacturer = result.SmBiosInfo.SystemInfo["manufacturer"].Value;
            }

            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("serial number") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["serial number"].Value))
            {
                asset.SerialNumber = result.SmBiosInfo.SystemInfo["serial number"].Value;
            }
            // Falls back to system info only when SMBIOS gave no serial and the asset had none.
            if (string.IsNullOrWhiteSpace(asset.SerialNumber)  && result.SystemInfo != null)
            {
                asset.SerialNumber = result.SystemInfo.Serial;
            }

            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("product name") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["product name"].Value))
            {
                asset.Model = result.SmBiosInfo.SystemInfo["product name"].Value;
            }
            // The system info model is used only when the model is still blank.
            if (string.IsNullOrWhiteSpace(asset.Model) && result.SystemInfo != null && !string.IsNullOrWhiteSpace(result.SystemInfo.Model))
            {
                asset.Model = result.SystemInfo.Model;
            }


            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("sku number") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["sku number"].Value))
            {
                result.SystemInfo.SystemSku = result.SmBiosInfo.SystemInfo["sku number"].Value;
                // The raw SKU is kept on the scan result even when it reads "not available", but
                // that value never reaches the asset.
                if (result.SmBiosInfo.SystemInfo["sku number"].Value.ToLowerInvariant() != "not available")
                {
                    asset.SystemSKU = result.SmBiosInfo.SystemInfo["sku number"].Value;
                }

            }
            return asset;
        }
    }
}
