/*
 * Tests the Linux scan through its data sources: a live scan of the test machine, run both locally
 * and over SSH to its own sshd, and a scan fed by recorded command output. They also cover the
 * dmidecode parsing helper, shell error filtering, and the mapping of a result onto an asset. Live
 * results are compared with the machine's own /proc/meminfo, processor count and package list, so
 * they hold only on a Debian host with mono-runtime installed. RecordedSource overrides
 * ExecuteCommand with a dictionary keyed by the exact command strings the scan issues, and any
 * other command gives empty output.
 */
using System;
using System.Collections.Generic;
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
            // Credentials come from the environment, with fixed defaults when the variables are
            // unset.
            var user = Environment.GetEnvironmentVariable("SCAN_SSH_USER") ?? "scantest";
            var password = Environment.GetEnvironmentVariable("SCAN_SSH_PASSWORD") ?? "scantest-pw";
            using (var ssh = new SshHelper().CreateNewSsh())
            {
                ssh.Connect("127.0.0.1", 22);
                ssh.Login(user, password);
                var source = new SshDataSource(password, user, "127.0.0.1", ssh);

                // Passing true runs the command elevated; uid 0 shows that path works before the
                // full scan relies on it.
                Assert.Equal("0", source.RunCommand("id -u", true).Trim());
                AssertIsThisMachine(new LinuxScanning(source, new LinuxScanResult()).ScanLinux(new LinuxAsset { IpAddress = "127.0.0.1" }));
            }
        }

        static void AssertIsThisMachine(LinuxScanResult result)
        {
            Assert.Equal(Environment.MachineName, result.AssetName);
            Assert.Contains("Debian", result.SystemInfo.OSRelease);
            // The first line of /proc/meminfo reads like "MemTotal:  8000000 kB"; splitting at ':'
            // and then taking the first word after trimming gives "8000000", which TotalMemory
            // must start with.
            var memTotal = System.IO.File.ReadAllLines("/proc/meminfo")[0].Split(':')[1].Trim().Split(' ')[0];
            Assert.StartsWith(memTotal, result.SystemInfo.TotalMemory);
            Assert.Equal(Environment.ProcessorCount, result.SystemInfo.CpuCount);
            Assert.NotEmpty(result.HardDisks);
            Assert.NotEmpty(result.NetworkDetection);
            Assert.Contains(result.Software, s => s.Name == "mono-runtime");
            // bsdutils has an epoch in its version, so the "1:" prefix shows the version is kept
            // whole and not cut at the colon.
            Assert.Contains(result.Software, s => s.Name == "bsdutils" && s.Version.StartsWith("1:") && !string.IsNullOrEmpty(s.Architecture));
            Assert.Contains(result.HardDisks, d => d.MountedOn == "/" && long.Parse(d.Size) > 0);
            // At least one interface must be fully read, with its MAC, IPv4 address and mask all
            // present.
            Assert.Contains(result.NetworkDetection, n => n.Mac != null && n.Ip4 != "" && n.Mask != "");
            Assert.True(result.Uptime > 0);
        }

        // The scan of a Debian machine from its recorded command output (ip, df, hostname, dpkg-query,
        // ip route); a command not recorded prints nothing.
        [Fact]
        public void ScansRecordedDebianOutput()
        {
            // The asset's address is the one the recorded "ip -4 route get" command is keyed on,
            // so that lookup finds its output.
            var result = new LinuxScanning(new RecordedSource(), new LinuxScanResult()).ScanLinux(new LinuxAsset { IpAddress = "192.0.2.2" });

            Assert.Equal("vm", result.AssetName);
            var eth0 = result.NetworkDetection.Single(n => n.Name == "eth0");
            Assert.Equal(new[] { "192.0.2.2", "255.255.255.0", "192.0.2.255", "02:FC:00:00:00:01", "192.0.2.1" },
                new[] { eth0.Ip4, eth0.Mask, eth0.Broadcast, eth0.Mac, eth0.Gateway });
            Assert.Equal("02:FC:00:00:00:01", result.MacAddresses.First());
            // The word "local" that opens the recorded route answer must not end up among the MAC
            // addresses.
            Assert.DoesNotContain("local", result.MacAddresses);
            // Sizes are df's 1K-blocks times 1024: 264212084 × 1024 = 270553174016 and 12341620 ×
            // 1024 = 12637818880.
            Assert.Equal(new[] { "/dev/vda 270553174016 /", "tmpfs 12637818880 /sys/fs/cgroup" },
                result.HardDisks.Select(d => d.Filesystem + " " + d.Size + " " + d.MountedOn));
            // Only the two recorded packages appear, their architectures in dpkg-query order.
            Assert.Equal(new[] { "amd64", "all" }, result.Software.Select(s => s.Architecture));
            // The first block device's own files; the missing programs give no value.
            Assert.Equal("0x1af4", result.SystemInfo.PCManufacturer);
            Assert.Null(result.SoundCards);
            Assert.Null(result.Volumes);
        }

        // Shell error answers, as bash, cat and sudo word them, give an empty value; output stays.
        [Fact]
        public void ShellErrorsGiveNoValue()
        {
            // Each of these messages must be recognised as an error and come back as an empty
            // string.
            foreach (var error in new[] { "-bash: lspci: command not found\n", "cat: /dev/mem: Permission denied\n",
                "Sorry, user scantest may not run sudo on vm.\n" })
                Assert.Equal("", LinuxScanning.ErrorCheck(error));
            // Ordinary output comes back unchanged, trailing newline included.
            Assert.Equal("QEMU HARDDISK\n", LinuxScanning.ErrorCheck("QEMU HARDDISK\n"));
        }

        // dmidecode's values are read under the labels that are the items' keys; a "Record.Label" key
        // from that record, and a label introducing indented lines takes them along.
        [Fact]
        public void ReadsDmidecodeValuesUnderTheirKeys()
        {
            // FillValues uses neither a data source nor a result, so both can be null here.
            var scanning = new LinuxScanning(null, null);
            var processor = new DmiDecodeInfo().newProcessorInfo();
            // The "Family" line lands under the item keyed SMBiosField.ProcessorFamily.
            scanning.FillValues("Processor Information\n\tFamily: Xeon\n\tManufacturer: Intel", processor);
            Assert.Equal("Xeon", processor[SMBiosField.ProcessorFamily].Value);

            var bios = new DmiDecodeInfo().BiosBiosInfo;
            scanning.FillValues("Handle 0x0000, DMI type 0, 26 bytes\nBIOS Information\n\tVendor: SeaBIOS\n\tRelease Date: 04/01/2014\n" +
                "\tCharacteristics:\n\t\tBIOS characteristics not supported\n\t\tTargeted content distribution is supported\n", bios);
            Assert.Equal("SeaBIOS", bios["Vendor"].Value);
            // A key prefixed with "BIOS Information." reads the value from that record.
            Assert.Equal("04/01/2014", bios["BIOS Information.Release Date"].Value);
            // The indented lines under "Characteristics:" are joined with single spaces into one
            // value.
            Assert.Equal("BIOS characteristics not supported Targeted content distribution is supported", bios["BIOS Information.Characteristics"].Value);
        }

        // The mapper fills blanks only, lets SMBIOS (read from dmidecode-style output) win over system info,
        // and keeps an unavailable SKU off the asset.
        [Fact]
        public void MapsAScanResultOntoAnAsset()
        {
            // The trailing newline in the host name is kept as it is, as the Hostname assertion
            // below shows.
            var result = new LinuxScanResult { AssetName = "host1\n", IpAddress = "10.0.0.5", SmBiosInfo = new DmiDecodeInfo() };
            // System-info values that the SMBIOS values must override on the asset.
            result.SystemInfo.PCManufacturer = "Generic";
            result.SystemInfo.Serial = "SYS-1";
            new LinuxScanning(null, null).FillValues("System Information\n\tManufacturer: Dell Inc.\n\tProduct Name: OptiPlex 7010\n\tVersion: A01\n\tSerial Number: 5XYZ", result.SmBiosInfo.SystemInfo);
            // Set after parsing, so the mapper sees an unavailable SKU and leaves SystemSKU null.
            result.SmBiosInfo.SystemInfo["SKUNumber"].Value = "Not Available";
            result.MacAddresses.AddLast("AA:BB:CC:00:00:01");
            var asset = new LinuxAsset { AssetName = "given", IpAddress = "10.0.0.9", MacAddresses = new Ralvorix.Echo.Client.BL.Scanning.Model.Mac.MacAddressCollection() };

            new LinuxScanMapper().MapLinuxScanResultToAsset(result, asset);

            // The asset's own name and address were already set, so the mapper leaves them alone.
            Assert.Equal("given", asset.AssetName);
            Assert.Equal("host1\n", asset.Hostname);
            Assert.Equal("10.0.0.9", asset.IpAddress);
            Assert.Equal("Dell Inc.", asset.Manufacturer);
            Assert.Equal("5XYZ", asset.SerialNumber);
            Assert.Equal("OptiPlex 7010", asset.Model);
            Assert.Null(asset.SystemSKU);
            Assert.Equal("AA:BB:CC:00:00:01", asset.MacAddresses.GetFirst());
        }

        /// <summary>
        /// Answers with a Debian machine's recorded output; a command not recorded prints nothing.
        /// </summary>
        class RecordedSource : Ralvorix.Service.Utilities.DataSource.DataSource
        {
            /// <summary>
            /// Keys must match the scan's commands character for character, quoting included; one
            /// differing byte gives empty output.
            /// </summary>
            static readonly Dictionary<string, string> Output = new Dictionary<string, string>
            {
                ["hostname"] = "vm\n",
                ["uname -s"] = "Linux\n",
                ["ip a"] = "1: lo: <LOOPBACK,UP,LOWER_UP> mtu 65536 qdisc noqueue state UNKNOWN group default qlen 1000\n" +
                           "    link/loopback 00:00:00:00:00:00 brd 00:00:00:00:00:00\n    inet 127.0.0.1/8 scope host lo\n" +
                           "       valid_lft forever preferred_lft forever\n" +
                           "4: eth0: <BROADCAST,MULTICAST,UP,LOWER_UP> mtu 1400 qdisc pfifo_fast state UP group default qlen 1000\n" +
                           "    link/ether 02:fc:00:00:00:01 brd ff:ff:ff:ff:ff:ff\n" +
                           "    inet 192.0.2.2/24 brd 192.0.2.255 scope global eth0\n       valid_lft forever preferred_lft forever\n" +
                           "    inet6 fe80::fc:ff:fe00:1/64 scope link \n       valid_lft forever preferred_lft forever\n",
                ["ip -4 route get '192.0.2.2'"] = "local 192.0.2.2 dev lo table local src 192.0.2.2 uid 0 \n    cache <local> \n",
                ["ip route show default"] = "default via 192.0.2.1 dev eth0 \n",
                ["df"] = "Filesystem     1K-blocks     Used Available Use% Mounted on\n" +
                         "/dev/vda       264212084 13848912  82929060  15% /\n" +
                         "tmpfs           12341620        0  12341620   0% /sys/fs/cgroup\n",
                ["ls -d /sys/block/*/"] = "/sys/block/vda/\n/sys/block/zram0/\n",
                ["cat '/sys/block/vda/'/device/vendor"] = "0x1af4\n",
                ["sh -c 'which dpkg-query > /dev/null && uname -s'"] = "Linux\n",
                [@"dpkg-query -W -f='${db:Status-Abbrev}\t${Package}\t${Version}\t${Architecture}\t${Installed-Size}\t${Maintainer}\t${binary:Summary}\n'"] =
                    "ii \tbsdutils\t1:2.38.1-5+deb12u3\tamd64\t355\tutil-linux packagers <util-linux@packages.debian.org>\tbasic utilities from 4.4BSD-Lite\n" +
                    "ii \tadduser\t3.134\tall\t686\tDebian Adduser Developers <adduser@packages.debian.org>\tadd and remove users and groups\n",
            };

            /// <summary>
            /// The base takes a password, a user and a host name, in that order, as the Mac test's
            /// recorded source also passes them.
            /// </summary>
            public RecordedSource() : base(null, "root", "vm")
            {
            }

            protected override string ExecuteCommand(string command)
            {
                // An unrecorded command gives empty output, not an error message.
                return Output.TryGetValue(command, out var output) ? output : "";
            }
        }
    }
}
