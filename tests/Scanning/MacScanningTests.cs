/*
 * Runs the Mac scan on output recorded from a Mac, then maps the result onto an asset with the
 * mapper. RecordedDataSource turns each command into a file name by replacing spaces with
 * underscores, so a command "a b" reads Scanning/MacOutput/a_b.txt. A command with no file gets a
 * shell-style "not found" message instead.
 */
using System.IO;
using System.Linq;
using Ralvorix.Echo.Client.BL.Scanning.Model.Mac;
using Ralvorix.Scanning.Mac;
using Ralvorix.Service.Utilities.DataSource;
using Xunit;

namespace Tests.Scanning
{
    public class MacScanningTests
    {
        // Answers each command from the output recorded on a Mac (MacOutput/<command>.txt).
        class RecordedDataSource : DataSource
        {
            public RecordedDataSource() : base("", "test", "studio-mac") { }

            protected override string ExecuteCommand(string command)
            {
                var file = Path.Combine("Scanning", "MacOutput", command.Replace(' ', '_') + ".txt");
                // The "not found" text has the shape of a shell error, so the scan meets it as a
                // failed command, not as empty output.
                return File.Exists(file) ? File.ReadAllText(file) : "sh: " + command + ": not found";
            }
        }

        // The agent's Mac scan, followed through from recorded output onto the asset by the mapper.
        [Fact]
        public void ScansAndMapsAMac()
        {
            var asset = new MacAsset();
            var result = new MacScanning(new RecordedDataSource()).ScanMacintoshLocal(asset);
            // The address is cleared after the scan, so the check below shows the mapper fills it
            // from the result.
            asset.IpAddress = null;

            new MacScanMapper().MapMacScanResultToAsset(result, asset);

            Assert.Equal("Studio Mac", asset.AssetName);
            Assert.Equal("Macmini8,1", asset.Model);
            Assert.Equal("C07XK1ABJYVW", asset.SerialNumber);
            Assert.Equal(result.IpAddress, asset.IpAddress);
            Assert.Equal("macOS 13.6 (22G120)", result.MacOSInfo.SystemVersion);
            Assert.Equal(new[] { "Safari", "Visual Studio Code" }, result.MacApplicationList.Select(a => a.Name));
            Assert.Equal("1.83.1", result.MacApplicationList[1].Version);
            // Both MAC addresses come out upper-cased, in the order the recorded output gives
            // them.
            Assert.Equal(new[] { "3C:22:FB:A1:B2:C3", "08:00:27:0D:0E:0F" }, asset.MacAddresses.ToArray());
        }
    }
}
