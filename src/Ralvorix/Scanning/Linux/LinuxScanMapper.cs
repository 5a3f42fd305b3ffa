/*
 * Copies a Linux scan result onto an existing asset. Identity fields such as name, hostname and IP
 * are filled only when the asset has none. Errors and MAC addresses are added to the asset's
 * collections. Manufacturer, serial, model and SKU prefer SMBIOS values and fall back to the
 * result's system info. The same asset instance is changed and returned.
 */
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

        public IAsset MapLinuxScanResultToAsset(LinuxScanResult result, IAsset asset)
        {
            // The raw result stays attached to the asset, and the description is always cleared.
            asset.LinuxScanResult = result;
            asset.Description = string.Empty;
            asset.DmidecodeNotInstalled = result.DmidecodeNotInstalled;
            asset.Uptime = result.Uptime;

            // The name is trimmed here, but the hostname copy below is not.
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

            // Errors are appended to any the asset already holds.
            foreach (var assetError in result.AssetErrors)
            {
                asset.AssetErrors.Add(assetError);
            }

            // Reversing and then calling AddFirst puts the new addresses in front in their
            // original order. Example: existing [X] and result [A,B] become [A,B,X]. Null entries
            // are skipped.
            foreach (var macaddress in result.MacAddresses.Reverse())
            {
                if (macaddress != null)
                {
                    asset.MacAddresses.AddFirst(macaddress);
                }
            }
            // This runs before the SMBIOS check, so a non-blank SMBIOS manufacturer overwrites the
            // system-info one.
            if (result.SystemInfo != null && !string.IsNullOrWhiteSpace(result.SystemInfo.PCManufacturer))
            {
                asset.Manufacturer = result.SystemInfo.PCManufacturer;
            }
            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("Manufacturer") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["Manufacturer"].Value))
            {
                asset.Manufacturer = result.SmBiosInfo.SystemInfo["Manufacturer"].Value;
            }

            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("System Information.Serial Number") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["System Information.Serial Number"].Value))
            {
                asset.SerialNumber = result.SmBiosInfo.SystemInfo["System Information.Serial Number"].Value;
            }
            // This fallback can still assign a blank or null serial. A serial already on the asset
            // is kept when SMBIOS has none.
            if (string.IsNullOrWhiteSpace(asset.SerialNumber)  && result.SystemInfo != null)
            {
                asset.SerialNumber = result.SystemInfo.Serial;
            }

            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("Product Name") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["Product Name"].Value))
            {
                asset.Model = result.SmBiosInfo.SystemInfo["Product Name"].Value;
            }
            // Unlike the serial, the model fallback needs a non-blank system-info value.
            if (string.IsNullOrWhiteSpace(asset.Model) && result.SystemInfo != null && !string.IsNullOrWhiteSpace(result.SystemInfo.Model))
            {
                asset.Model = result.SystemInfo.Model;
            }


            // The raw SKU is copied into the result's system info. The asset gets it only when it
            // is not "not available", compared case-insensitively; otherwise the asset's SKU is
            // left unchanged.
            if (result.SmBiosInfo != null && result.SmBiosInfo.SystemInfo != null && result.SmBiosInfo.SystemInfo.ContainsKey("SKUNumber") && !string.IsNullOrWhiteSpace(result.SmBiosInfo.SystemInfo["SKUNumber"].Value))
            {
                result.SystemInfo.SystemSku = result.SmBiosInfo.SystemInfo["SKUNumber"].Value;
                if (result.SmBiosInfo.SystemInfo["SKUNumber"].Value.ToLowerInvariant() != "not available")
                {
                    asset.SystemSKU = result.SmBiosInfo.SystemInfo["SKUNumber"].Value;
                }

            }
            return asset;
        }
    }
}
