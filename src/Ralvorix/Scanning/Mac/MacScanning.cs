/*
 * Builds a MacScanResult from the text output of commands run through the data source. Two
 * system_profiler reports are split into lines, and fields are picked out by their labels. The
 * applications report is walked line by line into a list of applications. The "ether" entries of
 * ifconfig become MAC addresses without duplicates. A null command output is treated as empty
 * text, and the asset only gives and receives the local IPv4 address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvorix.Scanning.Mac.Model;
using Ralvorix.Service.Utilities.IpAddresses;
using Ralvorix.Service.Utilities.MacAddresses;
using Ralvorix.Service.Utilities.Strings;

namespace Ralvorix.Scanning.Mac
{
    using DataSource = Ralvorix.Service.Utilities.DataSource.DataSource;

    /// <summary>
    /// Scans a Mac through a data source: the system report's software, hardware and applications
    /// data types (system_profiler) and the network interfaces' MAC addresses (ifconfig).
    /// </summary>
    public class MacScanning
    {
        private readonly DataSource _source;
        private readonly MacAddressConverter _converter = new MacAddressConverter();

        public MacScanning(DataSource source)
        {
            _source = source;
        }

        public MacScanResult ScanMacintoshLocal(IMac asset)
        {
            asset.IpAddress = IpTools.GetLocalIPv4Address();
            var result = new MacScanResult { IpAddress = asset.IpAddress };

            var software = Lines("system_profiler SPSoftwareDataType");
            result.MacOSInfo = new MacOsInfo
            {
                SystemVersion = StringHelpers.FindValue(software, "System Version", ':', 0),
                KernelVersion = StringHelpers.FindValue(software, "Kernel Version", ':', 0),
                BootVolume = StringHelpers.FindValue(software, "Boot Volume", ':', 0),
                BootMode = StringHelpers.FindValue(software, "Boot Mode", ':', 0),
                ComputerName = StringHelpers.FindValue(software, "Computer Name", ':', 0),
                UserName = StringHelpers.FindValue(software, "User Name", ':', 0),
                UpTime = StringHelpers.FindValue(software, "Time since boot", ':', 0),
                SecureVirtualMemory = StringHelpers.FindValue(software, "Secure Virtual Memory", ':', 0)
            };
            result.AssetName = result.MacOSInfo.ComputerName;

            var hardware = Lines("system_profiler SPHardwareDataType");
            result.MacHwOverview = new MacHardwareOverview
            {
                MachineName = StringHelpers.FindValue(hardware, "Model Name", ':', 0),
                MachineModel = StringHelpers.FindValue(hardware, "Model Identifier", ':', 0),
                CPUType = StringHelpers.FindValue(hardware, "Processor Name", ':', 0),
                NrOfCPUs = StringHelpers.FindValue(hardware, "Number of Processors", ':', 0),
                CPUSpeed = StringHelpers.FindValue(hardware, "Processor Speed", ':', 0),
                Memory = StringHelpers.FindValue(hardware, "Memory", ':', 0),
                BootROMVersion = StringHelpers.FindValue(hardware, "Boot ROM Version", ':', 0),
                SerialNumber = StringHelpers.FindValue(hardware, "Serial Number (system)", ':', 0),
                PlatformUUID = StringHelpers.FindValue(hardware, "Hardware UUID", ':', 0)
            };

            // Each application is a line "    Name:" followed by its more deeply indented fields.
            result.MacApplicationList = new List<MacApplication>();
            MacApplication application = null;
            foreach (var line in Lines("system_profiler SPApplicationsDataType"))
            {
                // Exactly four spaces, then a non-space, then a colon ending the line. "
                // Safari:" starts an application, but "      Version: 17.1" does not match,
                // because its fifth character is a space.
                var entry = Regex.Match(line, @"^    (\S.*):\s*$");
                if (entry.Success)
                {
                    application = new MacApplication { Name = entry.Groups[1].Value };
                    result.MacApplicationList.Add(application);
                }
                else if (application != null && line.StartsWith("      "))
                {
                    // Field lines with six or more leading spaces go to the latest application;
                    // lines before the first application are skipped. Each line is tested against
                    // all three labels, and a value is kept only when non-empty, so a later line
                    // can't blank one already set.
                    var value = StringHelpers.FindValue(new[] { line }, "Version", ':', 0);
                    if (value.Length > 0) application.Version = value;
                    value = StringHelpers.FindValue(new[] { line }, "Location", ':', 0);
                    if (value.Length > 0) application.Location = value;
                    value = StringHelpers.FindValue(new[] { line }, "Obtained from", ':', 0);
                    if (value.Length > 0) application.Info = value;
                }
            }

            // Matches "ether" followed by 11 to 17 hex digits and colons, which admits short
            // octets such as "0:1c:42:0:0:8" (13 characters).
            foreach (Match ether in Regex.Matches(_source.RunCommand("ifconfig -a", false) ?? string.Empty, @"\sether\s+([0-9a-fA-F:]{11,17})"))
            {
                var mac = _converter.Convert(ether.Groups[1].Value);
                // Checked before adding, so an address shared by several interfaces appears once.
                if (!result.MacAddresses.Contains(mac))
                    result.MacAddresses.AddLast(mac);
            }
            return result;
        }

        private List<string> Lines(string command)
        {
            // Splits on '\n' only, so a '\r' stays at line ends. Null or empty output gives one
            // empty line.
            return (_source.RunCommand(command, false) ?? string.Empty).Split('\n').ToList();
        }
    }
}
