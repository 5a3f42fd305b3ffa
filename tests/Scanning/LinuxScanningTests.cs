using System;
using System.Linq;

using Ralvorix.Echo.Client.BL.Scanning.Model.Linux;
using Ralvorix.Scanning.DataSource;
using Ralvorix.Scanning.Linux;
using Xunit;

namespace Tests.Scanning
{
    public class LinuxScanningTests
    {
        // The agent's Linux inventory of this machine through the local /bin/sh data source.
        [Fact]
        public void ScansThisMachine()
        {
            var result = new LinuxScanning(new LocalDataSource(), new LinuxScanResult()).ScanLinuxLocal(new LinuxAsset());

            Assert.Equal(Environment.MachineName, result.AssetName.Trim());
            Assert.Contains("Debian", result.SystemInfo.OSRelease);
            Assert.StartsWith(System.IO.File.ReadAllLines("/proc/meminfo")[0].Split(':')[1].Trim().Split(' ')[0], result.SystemInfo.TotalMemory);
            Assert.Equal(Environment.ProcessorCount, result.SystemInfo.CpuCount);
            Assert.NotEmpty(result.HardDisks);
            Assert.NotEmpty(result.Volumes);
            Assert.NotEmpty(result.NetworkDetection);
            Assert.Contains(result.Software, s => s.Name == "mono-runtime");
        }
    }
}
