using System;
using System.Linq;
using Ralvorix.Echo.Client.BL.Scanning.Model.Linux;
using Ralvorix.Scanning.DataSource;
using Ralvorix.Scanning.Linux;
using Ralvorix.Scanning.Linux.Model;
using Ralvorix.Scanning.Utils;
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

            AssertIsThisMachine(result);
        }

        // The same scan over SSH to this machine's sshd (user and password made by .ci/run),
        // with a command run through sudo.
        [Fact]
        public void ScansThisMachineOverSsh()
        {
            var user = Environment.GetEnvironmentVariable("SCAN_SSH_USER") ?? "scantest";
            var password = Environment.GetEnvironmentVariable("SCAN_SSH_PASSWORD") ?? "scantest-pw";
            using (var ssh = new SshHelper().CreateNewSsh())
            {
                ssh.Connect("127.0.0.1", 22);
                ssh.Login(user, password);
                var source = new SshDataSource(password, user, "127.0.0.1", ssh);

                Assert.Equal("0", source.RunCommand("id -u", true).Trim());
                AssertIsThisMachine(new LinuxScanning(source, new LinuxScanResult()).ScanLinux(new LinuxAsset { IpAddress = "127.0.0.1" }));
            }
        }

        static void AssertIsThisMachine(LinuxScanResult result)
        {
            Assert.Equal(Environment.MachineName, result.AssetName.Trim());
            Assert.Contains("Debian", result.SystemInfo.OSRelease);
            var memTotal = System.IO.File.ReadAllLines("/proc/meminfo")[0].Split(':')[1].Trim().Split(' ')[0];
            Assert.StartsWith(memTotal, result.SystemInfo.TotalMemory);
            Assert.Equal(Environment.ProcessorCount, result.SystemInfo.CpuCount);
            Assert.NotEmpty(result.HardDisks);
            Assert.NotEmpty(result.Volumes);
            Assert.NotEmpty(result.NetworkDetection);
            Assert.Contains(result.Software, s => s.Name == "mono-runtime");
            Assert.Contains(result.Software, s => s.Name == "bsdutils" && s.Version.StartsWith("1:"));
            Assert.True(result.Uptime > 0);
        }

        // A dmidecode processor record is read under the key the scan looks processor families up by.
        [Fact]
        public void ReadsTheFamilyOfADmidecodeProcessor()
        {
            var processor = new DmiDecodeInfo().newProcessorInfo();
            new LinuxScanning(null, null).FillValues("Processor Information\n\tFamily: Xeon\n\tManufacturer: Intel", processor);
            Assert.Equal("Xeon", processor[SMBiosField.ProcessorFamily].Value);
        }

        // The mapper fills blanks only, lets SMBIOS (read from dmidecode-style output) win over system info,
        // and keeps an unavailable SKU off the asset.
        [Fact]
        public void MapsAScanResultOntoAnAsset()
        {
            var result = new LinuxScanResult { AssetName = "host1\n", IpAddress = "10.0.0.5", SmBiosInfo = new DmiDecodeInfo() };
            result.SystemInfo.PCManufacturer = "Generic";
            result.SystemInfo.Serial = "SYS-1";
            new LinuxScanning(null, null).FillValues("System Information\n\tManufacturer: Dell Inc.\n\tVersion: A01", result.SmBiosInfo.SystemInfo);
            result.SmBiosInfo.SystemInfo["SKUNumber"].Value = "Not Available";
            result.MacAddresses.AddLast("AA:BB:CC:00:00:01");
            var asset = new LinuxAsset { AssetName = "given", IpAddress = "10.0.0.9", MacAddresses = new Ralvorix.Echo.Client.BL.Scanning.Model.Mac.MacAddressCollection() };

            new LinuxScanMapper().MapLinuxScanResultToAsset(result, asset);

            Assert.Equal("given", asset.AssetName);
            Assert.Equal("host1\n", asset.Hostname);
            Assert.Equal("10.0.0.9", asset.IpAddress);
            Assert.Equal("Dell Inc.", asset.Manufacturer);
            Assert.Equal("SYS-1", asset.SerialNumber);
            Assert.Null(asset.SystemSKU);
            Assert.Equal("AA:BB:CC:00:00:01", asset.MacAddresses.GetFirst());
        }
    }
}
