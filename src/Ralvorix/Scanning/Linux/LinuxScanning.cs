/*
 * Collects hardware, network, disk and software inventory from a Unix-like host by running shell
 * commands through the data source and parsing their text output. ScanLinux drives the scan in a
 * fixed order on one LinuxScanResult: system info, sound cards, network interfaces and the MAC
 * priority list, gateway, disks, optical drives, volumes, software, uptime and finally SMBIOS
 * tables. Most outputs pass through ErrorCheck, which turns shell error text into an empty string,
 * so each parser sees blank input instead of messages. Right after system info is read, the result
 * object replaces the logger for the remaining steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvorix.Scanning.Linux.Enums;
using Ralvorix.Scanning.Linux.Model;
using Ralvorix.Service.Utilities;
using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.Converters;
using Ralvorix.Service.Utilities.ELinq;
using Ralvorix.Service.Utilities.IpAddresses;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.MacAddresses;
using Ralvorix.Service.Utilities.Strings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ralvorix.Scanning.Linux
{
    using DataSource = Ralvorix.Service.Utilities.DataSource.DataSource;
    public class LinuxScanning
    {
        /// <summary>
        /// Not readonly because ScanLinux reassigns it to the scan result. ScanSystemInfo therefore
        /// logs to the constructor's logger, and every later step logs into the result.
        /// </summary>
        private IScanLogging _logging;
        /// <summary>
        /// Every shell command goes through this data source. Its UserName, Sudo and ServerName
        /// values are read as well: UserName fills asset error text, and a non-blank Sudo enables
        /// sudo retries and, together with ServerName, the HTTPS memory lookup.
        /// </summary>
        private readonly DataSource _source;
        /// <summary>
        /// Shared MAC normaliser. Callers here treat a blank result as "this token is not a MAC
        /// address" and keep looping over tokens until it returns something.
        /// </summary>
        private readonly MacAddressConverter _converter = new MacAddressConverter();

        /// <summary>
        /// Both arguments are stored as given; nothing runs on the host until a scan method is
        /// called.
        /// </summary>
        public LinuxScanning(DataSource source, IScanLogging logging)
        {
            _source = source;
            _logging = logging;
        }

        /// <summary>
        /// Overwrites the asset's IP with this machine's local IPv4 before scanning, and the
        /// interface matching in ScanLinux uses that value. If the lookup throws, the error is
        /// logged and the scan goes on with whatever IP the asset already carried.
        /// </summary>
        public LinuxScanResult ScanLinuxLocal(ILinux asset)
        {
            try
            {
                asset.IpAddress = IpTools.GetLocalIPv4Address();
            }
            catch (Exception e)
            {
                _logging.LogToFile(e, LogSection.LogLinux.ToString());
            }
            return ScanLinux(asset);
        }

        /// <summary>
        /// Runs the scan steps in a fixed order on one result object and always returns it. An
        /// exception that escapes a step is logged by the outer catch, the fields filled before it
        /// stay set, and the later steps are skipped.
        /// </summary>
        public LinuxScanResult ScanLinux(ILinux asset)
        {
            var linuxScanResult = new LinuxScanResult();

            try
            {
                linuxScanResult.IpAddress = asset.IpAddress;
                linuxScanResult.AssetName = GetHostname();

                linuxScanResult.SystemInfo = ScanSystemInfo();
                // ScanSystemInfo, called just before, still logs to the injected logger. Sound,
                // network, disk, software and SMBIOS steps log into the result itself, so moving
                // this line changes where their messages end up.
                _logging = linuxScanResult;

                linuxScanResult.SoundCards = ScanSoundCardsInfo();

                // GetNetwork returns a list even when it fails, so the loop below needs no null
                // check.
                linuxScanResult.NetworkDetection = GetNetwork(asset);

                //Sort the network addresses. This is used to send the asset to the correct Site in Ralvorix.
                //Prio based on ip detection.
                foreach (LinuxNetworkDetection networkdetection in linuxScanResult.NetworkDetection)
                {
                    // The asset IP is used as a regular expression prefix, so an interface matches
                    // when its IPv4 starts with that text: an asset IP "a.b.c.5" matches both
                    // "a.b.c.5" and "a.b.c.50". A null asset IP leaves the pattern "^", which
                    // matches every interface that has an IPv4.
                    bool isConnectedToGateway = !string.IsNullOrWhiteSpace(networkdetection.Ip4) && Regex.IsMatch(networkdetection.Ip4, "^" + asset.IpAddress);
                    if (isConnectedToGateway)
                    {
                        // Matching interfaces go to the front and the rest to the back, so after
                        // the loop the last matching interface is first. With interfaces A
                        // (match), B (no match) and C (match), the list reads C, A, B.
                        linuxScanResult.MacAddresses.AddFirst(networkdetection.Mac);
                    }
                    else
                    {
                        linuxScanResult.MacAddresses.AddLast(networkdetection.Mac);
                    }
                }

                // When the asset carries no MAC, a probed one is placed ahead of all interface
                // MACs; an empty probe result adds nothing.
                if (string.IsNullOrEmpty(asset.Mac))
                {
                    string mac = GetCurrentMacAddress(asset);
                    if (!string.IsNullOrEmpty(mac))
                        linuxScanResult.MacAddresses.AddFirst(mac);
                }
                

                // GetDiskInfo only sets gateways on the network detections, so it must run after
                // GetNetwork. It returns early when that list is empty.
                GetDiskInfo(linuxScanResult);
                linuxScanResult.HardDisks = ScanHardDisksInfo(asset, LogSection.LogLinuxDisks.ToString());
                linuxScanResult.OpticalDrives = ScanOpticalDrivesInfo();
                linuxScanResult.Volumes = ScanVolumesInfo();

                GetSoftwareInfo(asset, linuxScanResult);

                // Seconds of uptime; 0 means neither uptime source gave a usable figure.
                linuxScanResult.Uptime = GetUptime(asset);

                // type collects a command prefix through a chain of probes, and each probe runs
                // only while type is still blank. The prefix is glued straight in front of
                // checkCommand for the access test and in front of " -t <number>" for each table
                // query. A blank type after the probes marks the SMBIOS tool as not installed.
                var type = string.Empty;
                string checkCommand;
                // The concrete type chosen below fixes the field tables and the split pattern used
                // for multi-record tables.
                LinuxSMBiosInfo smBiosInfo;
                if (asset.isSolaris)
                {
                    checkCommand = "sbiosinfo";
                    smBiosInfo = new SolarisSmBiosInfo();

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        // The output of "which smbios" becomes the prefix itself. Outputs reading
                        // "which:", "no smbios in" or "not found" are cleared so that the next
                        // probe runs.
                        type = _source.RunCommand("which smbios", false) ?? string.Empty;
                        if (type.Contains("which:") || type.Contains("no smbios in") || type.ToLowerInvariant().Contains("not found"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = "prtdiag";
                        var result = _source.RunCommand("which " + type + " 2> /dev/null", false) ?? string.Empty;
                        if (!result.Contains("no " + type + " in"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = "/opt/sfw/bin/prtdiag";
                        var result = _source.RunCommand("which " + type + " 2> /dev/null", false) ?? string.Empty;
                        if (!result.Contains("no " + type + " in"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        // The last Solaris probe repeats the first one with sudo.
                        type = _source.RunCommand("which smbios", true) ?? string.Empty;
                        if (type.Contains("which:") || type.Contains("no smbios in") || type.ToLowerInvariant().Contains("not found"))
                            type = string.Empty;
                    }
                }
                else
                {
                    checkCommand = "dmidecode";
                    smBiosInfo = new DmiDecodeInfo();
                    if (string.IsNullOrWhiteSpace(type))
                    {
                        // On other systems the first probe reads $PATH and drops its trailing
                        // newline. Output containing ":/bin", "/sbin:" or "not found" is cleared
                        // so that the next probe runs.
                        type = _source.RunCommand("echo $PATH", false) ?? string.Empty;
                        type = type.TrimEnd('\n');
                        if (type.Contains(":/bin") || type.Contains("/sbin:") || type.ToLowerInvariant().Contains("not found"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = "which " + type;
                        var result = _source.RunCommand("which " + type + " 2> /dev/null", false) ?? string.Empty;
                        if (!result.Contains("no " + type + " in"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        type = "/usr/sbin/dmidecode";
                        var result = _source.RunCommand("which " + type + " 2> /dev/null", false) ?? string.Empty;
                        if (!result.Contains("no " + type + " in"))
                            type = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(type))
                    {
                        // The final probe rereads $PATH with sudo. Sudo refusals such as "illegal
                        // option" or "not allowed in the sudoers file" clear it as well.
                        type = _source.RunCommand("echo $PATH", true) ?? string.Empty;
                        if (type.Contains(":/bin") || type.Contains("/sbin:") || type.ToLowerInvariant().Contains("not found") || 
                            type.ToLowerInvariant().Contains("illegal option") || type.Contains("not allowed in the sudoers file"))
                            type = string.Empty;
                    }
                }

                if (!string.IsNullOrWhiteSpace(type))
                {
                    // Output ending in "ps: not found" trims the prefix and switches every later
                    // SMBIOS command to sudo; otherwise useSudo stays false.
                    var psResult = _source.RunCommand("ps -e", false);
                    var useSudo = false;
                    if (!string.IsNullOrWhiteSpace(psResult) && psResult.Trim().EndsWith("ps: not found"))
                    {
                        type = type.Trim();
                        useSudo = true;
                    }

                    // checkCommand is reused: from here on it holds the output of the access test,
                    // not the tool name.
                    checkCommand = _source.RunCommand(type + checkCommand, useSudo);

                    // Only the text after the first colon is kept, which drops a leading tool
                    // prefix. "sudo: no tty present" becomes "no tty present". With no colon,
                    // IndexOf gives -1, so i is 0 and the whole text is kept.
                    var i = checkCommand.IndexOf(':') + 1;
                    checkCommand = checkCommand.Substring(i).Trim();

                    // The first matching message decides the outcome. Three sudo complaints become
                    // asset errors, whose text is the user name or a fixed marker, while
                    // "Permission denied" only sets DmidecodeNotInstalled. In all four cases no
                    // SMBIOS data is collected.
                    if (checkCommand.Contains("password is required"))
                    {
                        linuxScanResult.AssetErrors.Add(new AssetError() { Errortype = AssetErrorType.LinuxWrongSudoPassword, ErrorText = _source.UserName });

                        _logging.LogDebug(LogSection.LogLinux.ToString(), asset, "[REASON] Dmidecode not added: " + checkCommand);

                    }
                    else if (checkCommand.Contains("no tty present"))
                    {
                        linuxScanResult.AssetErrors.Add(new AssetError() { Errortype = AssetErrorType.LinuxTtyRequired, ErrorText = "NOTTYPRESENT" });

                        _logging.LogDebug(LogSection.LogLinux.ToString(), asset, "[REASON] Dmidecode not added: " + checkCommand);
                    }
                    else if (checkCommand.Contains("Permission denied"))
                    {
                        linuxScanResult.DmidecodeNotInstalled = true;

                        _logging.LogDebug(LogSection.LogLinux.ToString(), asset, "[REASON] Dmidecode not added: " + checkCommand);
                    }
                    else if (checkCommand.Contains("not allowed in the sudoers file"))
                    {
                        linuxScanResult.AssetErrors.Add(new AssetError() { Errortype = AssetErrorType.LinuxNoSudoRights, ErrorText = _source.UserName });

                        _logging.LogDebug(LogSection.LogLinux.ToString(), asset, "[REASON] Dmidecode not added: " + checkCommand);
                    }
                    else
                    {
                        try
                        {
                            // Single-record tables are filled in place on the info object.
                            // Processor, memory module and memory device tables become lists built
                            // by their item creator and split on the info's split pattern. An
                            // exception raised anywhere in this block is logged and leaves
                            // SmBiosInfo unset on the result.
                            ValuesToItem(smBiosInfo.BiosBiosInfo, DmiType.BIOS, type, useSudo);
                            ValuesToItem(smBiosInfo.SystemInfo, DmiType.System, type, useSudo);
                            ValuesToItem(smBiosInfo.BaseBoardInfo, DmiType.Baseboard, type, useSudo);
                            ValuesToItem(smBiosInfo.Enclosure, DmiType.Chassis, type, useSudo);
                            smBiosInfo.ProcessorInfo = ValuesToItems(smBiosInfo.newProcessorInfo, smBiosInfo.split, DmiType.Processor, type, useSudo);
                            ValuesToItem(smBiosInfo.MemoryControllerInfo, DmiType.MemoryController, type, useSudo);
                            smBiosInfo.MemoryModuleInfo = ValuesToItems(smBiosInfo.newMemoryModuleInfo, smBiosInfo.split, DmiType.MemoryModule, type, useSudo);
                            smBiosInfo.MemoryDeviceInfo = ValuesToItems(smBiosInfo.newMemoryDeviceInfo, smBiosInfo.split, DmiType.MemoryDevice, type, useSudo);
                            ValuesToItem(smBiosInfo.BootStatus, DmiType.SystemBoot, type, useSudo);

                            // Zero readings are blanked. "0 MHz" loses "MHz" and becomes "0 ",
                            // which int.TryParse accepts with its trailing space, so the field is
                            // emptied. "2400 MHz" parses to 2400 and stays. "Unknown" turns into
                            // empty text that does not parse, so the field keeps "Unknown".
                            foreach (SMBiosItem item in smBiosInfo.ProcessorInfo)
                            {
                                foreach (KeyValuePair<string, SMBiosField> value in item)
                                {
                                    string testValue = value.Value.Value.Trim().Replace("MHz", string.Empty).Replace("Unknown", string.Empty);
                                    if (int.TryParse(testValue, out int intValue) && intValue == 0)
                                    {
                                        value.Value.Value = string.Empty;
                                    }
                                }
                            }

                            if (linuxScanResult.SystemInfo != null)
                            {
                                // A processor record counts only when it has a family and that
                                // family mentions neither "core i" nor "ethernet"; the filtered
                                // list drives the count below.
                                List<SMBiosItem> actualProcessors = new List<SMBiosItem>();
                                foreach (var item in smBiosInfo.ProcessorInfo)
                                {
                                    if (String.IsNullOrWhiteSpace(item[SMBiosField.ProcessorFamily].Value))
                                        continue;

                                    string processorFamily = item[SMBiosField.ProcessorFamily].Value;
                                    if (!String.IsNullOrWhiteSpace(processorFamily) &&
                                        (processorFamily.ToLowerInvariant().Contains("core i") ||
                                        processorFamily.ToLowerInvariant().Contains("ethernet")))
                                        continue;

                                    actualProcessors.Add(item);
                                }
                                // The SMBIOS count replaces the earlier CPU count only when more
                                // than one processor passes the filter; with one record, the count
                                // from ScanSystemInfo stays. The name is set from the first record
                                // as "<Manufacturer> <Version>" only when no name was found before
                                // and the manufacturer is not blank.
                                if (actualProcessors.Count() > 1)
                                {
                                    if (String.IsNullOrWhiteSpace(linuxScanResult.SystemInfo.CpuName) && !String.IsNullOrWhiteSpace(actualProcessors[0][SMBiosField.Manufacturer].Value))
                                    {
                                        linuxScanResult.SystemInfo.CpuName = actualProcessors[0][SMBiosField.Manufacturer].Value + " " + actualProcessors[0][SMBiosField.Version].Value;
                                    }
                                    linuxScanResult.SystemInfo.CpuCount = actualProcessors.Count();
                                }
                            }

                            linuxScanResult.SmBiosInfo = smBiosInfo;
                        }
                        catch (Exception ex)
                        {
                            _logging.LogToFile(asset, ex, "[REASON] Dmidecode not added");
                        }
                    }
                }
                else
                {
                    linuxScanResult.DmidecodeNotInstalled = true;
                }

                // A firmware string read by ScanSystemInfo becomes the BIOS version when SMBIOS
                // did not provide one. If no SMBIOS data was collected, an empty DmiDecodeInfo is
                // created just to hold it.
                if (linuxScanResult.SystemInfo != null && !string.IsNullOrWhiteSpace(linuxScanResult.SystemInfo.Firmware))
                {
                    if (linuxScanResult.SmBiosInfo == null)
                    {
                        linuxScanResult.SmBiosInfo = new DmiDecodeInfo();
                    }
                    if (string.IsNullOrWhiteSpace(linuxScanResult.SmBiosInfo.BiosBiosInfo[SMBiosField.Version].Value))
                    {
                        linuxScanResult.SmBiosInfo.BiosBiosInfo[SMBiosField.Version].Value = linuxScanResult.SystemInfo.Firmware;
                    }
                }
            }
            catch (Exception ex)
            {
                _logging.LogToFile(asset, ex, "[REASON] Scanning Failed");
            }

            return linuxScanResult;
        }

        /// <summary>
        /// Reads mounted filesystems from df and turns each data row into a LinuxHardDisk. The
        /// commands are tried in the order df, df -Ph (only if the first call throws), df -m, df
        /// -Pm and df -h, moving on while a row ends in ":" or no rows remain. An exception during
        /// parsing ends the loop, and the disks added so far are returned.
        /// </summary>
        public List<LinuxHardDisk> ScanHardDisksInfo(IAsset asset, string logSection)
        {
            var harddisks = new List<LinuxHardDisk>();

            try
            {
                string type = "df";
                string output = string.Empty;
                try
                {
                    output = ErrorCheck(_source.RunCommand(type, false));
                }
                catch (Exception ex)
                {
                    _logging.LogToFile(ex, "[MESSAGE] Selecting disk info via type '" + type + "' failed. Will retry with 'df -Ph'");
                    type = "df -Ph";
                    _logging.LogToFile(ex, "[MESSAGE] Selecting disk info via type '" + type + "'");
                    output = ErrorCheck(_source.RunCommand(type, false));
                }
                
                _logging.LogDebug(logSection, asset, type + "\n" + output);

                // containsTitle is fixed here from the first output and is not recomputed for the
                // fallback outputs below.
                var containsTitle = output.CaseInsensitiveContains("Mounted on", StringComparison.InvariantCultureIgnoreCase);
                var lines = ConvertResult(output, containsTitle);

                // A row ending in ":" or an empty row list sends the scan to the next df variant.
                // Each fallback reruns this test on its own output.
                if (lines.Any(l => l.EndsWith(":")) || lines.Count <= 0)
                {
                    output = ErrorCheck(_source.RunCommand("df -m", false));
                    _logging.LogDebug(logSection, asset, "df -m\n" + output);
                    lines = ConvertResult(output, false);
                }

                if (lines.Any(l => l.EndsWith(":")) || lines.Count <= 0)
                {
                    output = ErrorCheck(_source.RunCommand("df -Pm", false));
                    _logging.LogDebug(logSection, asset, "df -Pm\n" + output);
                    lines = ConvertResult(output, false);
                }

                if (lines.Any(l => l.EndsWith(":")) || lines.Count <= 0)
                {
                    output = ErrorCheck(_source.RunCommand("df -h", false));
                    _logging.LogDebug(logSection, asset, "df -Ph\n" + output);
                    lines = ConvertResult(output, false);
                }

                var isWindowslike = false;
                var tempFilesystem = string.Empty;
                foreach (string line in lines)
                {
                    var drive = new LinuxHardDisk();
                    _logging.LogDebug(logSection, asset, "Adding: " + line);

                    if (containsTitle)
                    {
                        // Columns are split on single spaces with empties dropped, so runs of
                        // spaces collapse. With a header, the expected order is filesystem, size,
                        // used, available, percent and mount point.
                        var columns = line.Split(' ').Where(l => !string.IsNullOrWhiteSpace(l)).ToList();

                        int extraColumn = 0;
                        // A first column holding "//" is read together with the next token as the
                        // filesystem, and every later column index shifts by one. For "//host/my
                        // share 100 40 60 40% /mnt", Filesystem is "//host/my share", Size 102400,
                        // Used 40960, Available 61440 and the mount point "/mnt".
                        if (columns[0].Contains("//"))
                        {
                            extraColumn = 1;
                            drive.Filesystem = columns[0] + " " + columns[1];
                        }

                        else
                            drive.Filesystem = columns[0] ?? string.Empty;

                        // Plain df counts 1K blocks, so column values are multiplied by 1024.
                        // For example "20" becomes 20480. A value that does not parse becomes 0.
                        var arrayValue = 1024;

                        var size = columns[1 + extraColumn];

                        // A row with fewer columns than these indexes throws, and the outer catch
                        // ends the scan with the disks already added.
                        long.TryParse(size, out long sizeResult);
                        sizeResult *= arrayValue;

                        long.TryParse(columns[2 + extraColumn], out long usedResult);
                        usedResult *= arrayValue;

                        long.TryParse(columns[3 + extraColumn], out long availableResult);
                        availableResult *= arrayValue;


                        drive.Size = sizeResult.ToString(CultureInfo.InvariantCulture);
                        drive.Used = usedResult.ToString(CultureInfo.InvariantCulture);
                        drive.Available = availableResult.ToString(CultureInfo.InvariantCulture);
                        // The percentage is copied as text, sign included; the rest is the mount point.
                        drive.Percentage = columns[4 + extraColumn] ?? string.Empty;
                        // Joining the remaining columns keeps mount points that contain spaces,
                        // though each run of spaces inside them comes back as a single space.
                        drive.MountedOn = string.Join(" ", columns.Skip(5 + extraColumn));
                    }

                    else
                    {
                        int index = line.IndexOf(" /", StringComparison.Ordinal);
                        // A row without " /" is taken as a filesystem name standing alone and held
                        // in tempFilesystem. The next row, read with isWindowslike set, uses that
                        // name as its filesystem, and its own leftover text becomes the size. The
                        // flag and the held name are cleared after that row.
                        if (index == -1)
                        {
                            _logging.LogDebug(logSection, asset, "Detected Windows-like structure");
                            isWindowslike = true;
                            tempFilesystem = line;
                            continue;
                        }

                        drive.MountedOn = line.Substring(index + 2).Trim();

                        string line2 = line.Remove(index + 1);
                        drive.Percentage = line2.Substring(line2.LastIndexOf(' ')).Trim();
                        line2 = line2.Remove(line2.LastIndexOf(' ')).Trim();
                        drive.Available = line2.Substring(line2.LastIndexOf(' ')).Trim();
                        line2 = line2.Remove(line2.LastIndexOf(' ')).Trim();
                        drive.Used = line2.Substring(line2.LastIndexOf(' ')).Trim();
                        line2 = line2.Remove(line2.LastIndexOf(' ')).Trim();
                        if (isWindowslike)
                        {
                            isWindowslike = false;
                            drive.Size = line2;
                            drive.Filesystem = tempFilesystem;
                            tempFilesystem = string.Empty;
                        }
                        else
                        {
                            drive.Size = line2.Substring(line2.LastIndexOf(' ')).Trim();
                            line2 = line2.Remove(line2.LastIndexOf(' ')).Trim();
                            drive.Filesystem = line2;
                        }
                    }
                    _logging.LogDebug(logSection, asset, "Drive Filesystem: " + drive.Filesystem);
                    harddisks.Add(drive);
                }
            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[ERROR] Getting disk info");
            }

            return harddisks;
        }

        /// <summary>
        /// Lists block devices whose names contain "sr" under /sys/block and reads each device's
        /// attribute files. It returns null when uname does not report Linux, when the listing is
        /// empty or when any read throws, so callers must accept null.
        /// </summary>
        public List<LinuxOpticalDrive> ScanOpticalDrivesInfo()
        {
            try
            {
                var sysBlockResult = _source.RunCommand("uname -s", false).TrimEnd('\n');
                if (sysBlockResult.StartsWith("Linux") && !sysBlockResult.Contains("not found"))
                {
                    // grep matches "sr" anywhere in the name, not only as a prefix.
                    var result = ErrorCheck(_source.RunCommand("ls /sys/block/ | grep sr", false));
                    if (result != string.Empty)
                    {
                        string[] lines = result.Split('\n');
                        var driveNames = lines.ToList();
                        var drives = new List<LinuxOpticalDrive>();
                        // Splitting on '\n' leaves an empty last entry when the output ends with a
                        // newline, and it is removed here. Each field is then read by quoting the
                        // device name into a sysfs path; sr0 gives cat
                        // /sys/block/'sr0'/device/vendor, with the trailing newline trimmed.
                        driveNames.RemoveAll(x => string.IsNullOrEmpty(x));

                        foreach (string driveName in driveNames)
                        {
                            var drive = new LinuxOpticalDrive();
                            drive.Vendor = ErrorCheck(_source.RunCommand("cat /sys/block/" + QuoteArgument(driveName) + "/device/vendor", false).TrimEnd('\n'));
                            drive.Path = ErrorCheck(_source.RunCommand("cat /sys/block/" + QuoteArgument(driveName) + "/device/model", false).TrimEnd('\n'));
                            drive.Product = ErrorCheck(_source.RunCommand("cat /sys/block/" + QuoteArgument(driveName) + "/device/model", false).TrimEnd('\n'));
                            drive.Bus = ErrorCheck(_source.RunCommand("cat /sys/block/" + QuoteArgument(driveName) + "/device/type", false).TrimEnd('\n'));
                            drive.Mount = ErrorCheck(_source.RunCommand("cat /sys/block/" + QuoteArgument(driveName) + "/device/queue_type", false).TrimEnd('\n'));
                            drives.Add(drive);
                        }
                        return drives;
                    }
                }
            } catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Failed getting optical drive info.");
            }

            return null;
        }

        /// <summary>
        /// Lists sd* block devices and reads the size, removable flag, model and state of each.
        /// Like the optical scan, it returns null when not on Linux, when nothing is listed or on
        /// failure.
        /// </summary>
        public List<LinuxVolume> ScanVolumesInfo()
        {
            try
            {
                var sysBlockResult = _source.RunCommand("uname -s", false).TrimEnd('\n');
                if (sysBlockResult.StartsWith("Linux") && !sysBlockResult.Contains("not found"))
                {
                    // ls -d with a trailing slash prints directory paths such as
                    // "/sys/block/sda/", so the reads below use paths like "/sys/block/sda//size",
                    // where the doubled slash resolves like a single one.
                    var result = ErrorCheck(_source.RunCommand("ls -d /sys/block/sd*/", false));
                    if (result != string.Empty)
                    {
                        string[] lines = result.Split('\n');
                        var driveNames = lines.ToList();
                        var volumes = new List<LinuxVolume>();
                        driveNames.RemoveAll(x => string.IsNullOrEmpty(x));

                        foreach (string driveName in driveNames)
                        {
                            var volume = new LinuxVolume();
                            volume.Type = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/device/vendor", false).TrimEnd('\n'));
                            try
                            {
                                volume.Size = (Convert.ToDouble(ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/size", false))) / 1024 / 1024).ToString();
                            }
                            catch (Exception ex)
                            {
                                _logging.LogToFile(ex, "[REASON] Convert Size failed");
                            }
                            volume.Mounted = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/removable", false).TrimEnd('\n'));
                            volume.Path = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/device/model", false).TrimEnd('\n'));
                            // The removable flag picks the branch: "1" fills MountPoint from the
                            // dev file, and any other value clears the Path read just above.
                            if (volume.Mounted == "1")
                            {
                                volume.MountPoint = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/dev", false).TrimEnd('\n'));
                            }
                            else
                            {
                                volume.Path = string.Empty;
                            }
                            volume.label = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(driveName) + "/device/state", false).TrimEnd('\n'));
                            volumes.Add(volume);
                        }
                        return volumes;
                    }
                }

            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Failed getting optical drive info.");
            }

            return null;
        }

        /// <summary>
        /// Tries two sources in order and returns the first non-empty list: lspci lines for the
        /// sound devices found under /dev/snd, then the sink list from pacmd. It returns null when
        /// uname does not report Linux, when neither source yields entries, or when an exception
        /// occurs.
        /// </summary>
        public List<LinuxSoundCard> ScanSoundCardsInfo()
        {
            try
            {
                var sysBlockResult = _source.RunCommand("uname -s", false).TrimEnd('\n');
                if (sysBlockResult.StartsWith("Linux") && !sysBlockResult.Contains("not found"))
                {
                    // The $(...) part runs on the remote shell. It lists /dev/snd/pc*, keeps each
                    // name from its sixth "c"-separated field on, and passes the results to lspci
                    // as arguments.
                    var result = ErrorCheck(_source.RunCommand("lspci -nmms $(ls /dev/snd/pc* | cut -d c -f 6-)", false));
                    if (!string.IsNullOrEmpty(result))
                    {
                        string[] lines = result.Split('\n');
                        var Lines = lines.ToList();
                        var soundCards = new List<LinuxSoundCard>();
                        Lines.RemoveAll(x => string.IsNullOrEmpty(x));

                        foreach (string line in Lines)
                        {
                            var card = new LinuxSoundCard();
                            // The remote shell extracts each line's fourth double-quote-separated
                            // field, which is stored as Parent and reused as the lspci -s
                            // selector. Card and Vendor then run the same pipeline.
                            string lspciId = ErrorCheck(_source.RunCommand("echo " + QuoteArgument(line) + " | cut -d \\\" -f 4", false).TrimEnd('\n'));
                            card.Parent = lspciId;
                            card.Card = ErrorCheck(_source.RunCommand("lspci -s " + QuoteArgument(lspciId) + " | cut -d : -f 3 | cut -d \\( -f 1", false).TrimEnd('\n'));
                            card.Vendor = ErrorCheck(_source.RunCommand("lspci -s " + QuoteArgument(lspciId) + " | cut -d : -f 3 | cut -d \\( -f 1", false).TrimEnd('\n'));

                            soundCards.Add(card);
                        }

                        return soundCards;
                    }
                }

                // This second source is reached only when the first one yielded no output, and
                // uname is queried again before it.
                sysBlockResult = _source.RunCommand("uname -s", false).TrimEnd('\n');
                if (sysBlockResult.StartsWith("Linux") && !sysBlockResult.Contains("not found"))
                {
                    string json = ErrorCheck(_source.RunCommand(@"pacmd list-sinks", true));
                    // Everything from the first "- sink" on is wrapped in brackets, with a
                    // trailing comma removed, and parsed as a JSON array. Text that is not valid
                    // JSON makes the parser throw; the outer catch logs that and the method
                    // returns null.
                    IEnumerable<JToken> sinks = !string.IsNullOrEmpty(json) && json.IndexOf("- sink") >= 0 ? JsonConvert.DeserializeObject<JArray>("[" + json.Substring(json.IndexOf("- sink")).Trim().TrimEnd(',') + "]").ToList() : null;

                    if (!string.IsNullOrEmpty(json) && !sinks.IsNullOrEmpty())
                    {
                        var soundCards = new List<LinuxSoundCard>();

                        foreach (var sink in sinks)
                        {
                            var soundCard = new LinuxSoundCard();
                            // Each sink's "card" and "name" values are copied as text.
                            soundCard.Card = sink["card"].ToString();
                            soundCard.Vendor = sink["name"].ToString();
                            soundCards.Add(soundCard);
                        }

                        return soundCards;
                    }
                }

            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Failed getting sound card info.");
            }

            return null;
        }

        /// <summary>
        /// Splits df output into data lines. With a header, the header line and blank lines are
        /// dropped. Without one, lines starting with "/" are dropped as well, then the first line
        /// and the first empty line.
        /// </summary>
        private static List<string> ConvertResult(string output, bool containsTitle)
        {
            var result = output.Split('\n').ToList();

            if (containsTitle)
                result = result.Skip(1).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            else
            {
                result = result.Where(l => !l.StartsWith("/")).ToList();
                result.RemoveAt(0);
                result.Remove(string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Wraps a value in single quotes for the remote shell and rewrites each inner quote as
        /// '\'' (close, escaped quote, reopen). "it's" becomes 'it'\''s', and null becomes ''.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Tries four shell probes in turn. The first non-blank token wins (in the last probe, the
        /// first that reads as a MAC), and an empty string is returned when all fail.
        /// </summary>
        private string GetCurrentMacAddress(IAsset asset)
        {
            string mac = string.Empty;
            _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Mac not found via getting ip. Attempting to get mac via other ways.");

            try
            {
                // The first probe runs only if a shell and the ip command exist. awk looks at
                // interface headers whose name starts with "en", skips those marked SLAVE, and
                // prints the "ether" value from the next line. The output is split on '\n' and the
                // first non-blank piece is returned.
                string result = ErrorCheck(_source.RunCommand("sh -x >>/dev/null 2>&1 && type ip >>/dev/null 2>&1 && ip link show | awk '/^[0-9]+: en/ {if (!match($0, /SLAVE/)) {getline; if (($1 == \"ether\")) printf \"%s\", $2}}'", false));
                _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Mac result via first attempt:\n{result}");
                string[] macs = result.Split('\n');
                foreach (string macAddress in macs)
                {
                    if (!string.IsNullOrWhiteSpace(macAddress))
                    {
                        mac = macAddress;
                        return mac;
                    }
                }

                // get mac via different way.
                result = ErrorCheck(_source.RunCommand("(type nmcli >>/dev/null 2>&1 && nmcli dev show || true) 2>/dev/null | grep -F -A1 CONNECTION | awk '{printf \"%s\", $2}'", false));
                _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Mac result via second attempt:\n{result}");
                string[] macColomns = result.Split(' ');
                foreach (string macAddress in macColomns)
                {
                    if (!string.IsNullOrWhiteSpace(macAddress))
                    {
                        mac = macAddress;
                        return mac;
                    }
                }

                // get mac via other way.
                result = ErrorCheck(_source.RunCommand("sh -x >>/dev/null 2>&1 && type ip >>/dev/null 2>&1 && ip route | awk '/^default/ {if ($3 && system(\"ip -oneline link show dev \" $5 \" | grep -F \" $3 \" 1>/dev/null\") == 0) {printf \"%s\", $5; exit}}' || true", false));
                // The third probe reads the default route and prints its fifth field when that
                // device's link line contains the route's third field. The first non-blank
                // space-separated token is returned as it is.
                _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Mac result via third attempt:\n{result}");
                macColomns = result.Split(' ');
                result = string.Empty;
                foreach (string macAddress in macColomns)
                {
                    if (!string.IsNullOrWhiteSpace(macAddress))
                    {
                        mac = macAddress;
                        return mac;
                    }
                }

                // The last probe returns the first token of the route reply that reads as a MAC.
                result = ErrorCheck(_source.RunCommand("ip -4 route get " + QuoteArgument(asset.IpAddress), false));
                _logging.LogSection(LogSection.LogLinuxNetwork.ToString(), $"Mac result via fourth attempt:\n{result}");
                macColomns = result.Split(' ');
                foreach (string macAddress in macColomns)
                {
                    if (!string.IsNullOrWhiteSpace(_converter.Convert(macAddress)))
                    {
                        mac = _converter.Convert(macAddress);
                        return mac;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends probing and returns mac, which is still empty here because
                // each success returns at once.
                _logging.LogToFile(ex, "[REASON] Unable to get mac address from other methods.");
            }

            return mac;
        }

        /// <summary>
        /// Fills kernel and OS names, model, serial, memory and CPU data by trying commands for
        /// several systems in sequence. Nearly every step runs only while its field is still blank,
        /// so the step order sets priority: broadly Linux /proc and sysfs first, then BSD sysctl,
        /// macOS system_profiler, Solaris psrinfo and DMI sources. An exception stops the remaining
        /// steps, and the partly filled object is returned.
        /// </summary>
        private LinuxSystemInfo ScanSystemInfo()
        {
            var systemInfo = new LinuxSystemInfo();
            try
            {
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Getting System Info");
                // The uname flags read node name (-n), kernel name (-s), release (-r), version
                // (-v), machine (-m), processor (-p), platform (-i) and operating system (-o).
                // Each trailing newline is trimmed.
                systemInfo.NetworkNodeHostname = ErrorCheck(_source.RunCommand("uname -n", false).TrimEnd('\n'));
                systemInfo.KernelName = ErrorCheck(_source.RunCommand("uname -s", false).TrimEnd('\n'));
                systemInfo.KernelRelease = ErrorCheck(_source.RunCommand("uname -r", false).TrimEnd('\n'));
                systemInfo.KernelVersion = ErrorCheck(_source.RunCommand("uname -v", false).TrimEnd('\n'));
                systemInfo.MachineHardwareName = ErrorCheck(_source.RunCommand("uname -m", false).TrimEnd('\n'));
                systemInfo.ProcessorType = ErrorCheck(_source.RunCommand("uname -p", false).TrimEnd('\n'));
                // Output that starts with "Illegal" and got past ErrorCheck is blanked for the
                // three flags that not every uname accepts.
                if (systemInfo.ProcessorType.StartsWith("Illegal"))
                    systemInfo.ProcessorType = string.Empty;
                systemInfo.HardwarePlatform = ErrorCheck(_source.RunCommand("uname -i", false).TrimEnd('\n'));
                if (systemInfo.HardwarePlatform.StartsWith("Illegal"))
                    systemInfo.HardwarePlatform = string.Empty;
                systemInfo.OperatingSystem = ErrorCheck(_source.RunCommand("uname -o", false).TrimEnd('\n'));
                if (systemInfo.OperatingSystem.StartsWith("Illegal"))
                    systemInfo.OperatingSystem = string.Empty;
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.NetworkNodeHostname);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.KernelName);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.KernelRelease);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.KernelVersion);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.MachineHardwareName);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.ProcessorType);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.HardwarePlatform);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting System Info: " + systemInfo.OperatingSystem);
                #region OSRelease
                var osRelease = ErrorCheck(_source.RunCommand("cat /etc/*-release", false));
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Cat Etc Release Result: " + osRelease);
                string[] etcReleaseLines = osRelease.Split('\n');
                // The double quotes around the found value are trimmed, and the NAME key is tried
                // when PRETTY_NAME yields nothing.
                systemInfo.OSRelease = StringHelpers.FindValue(etcReleaseLines, "PRETTY_NAME", '=', 0).Trim('"');

                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease))
                {
                    systemInfo.OSRelease = StringHelpers.FindValue(etcReleaseLines, "NAME", '=', 0).Trim('"');
                }
                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease))
                {
                    // Next come the first release line containing "16.06", then the first
                    // containing "Enterprise", each taken whole.
                    systemInfo.OSRelease = etcReleaseLines.FirstOrDefault(l => l.Contains("16.06"));
                }
                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease))
                {
                    systemInfo.OSRelease = etcReleaseLines.FirstOrDefault(l => l.Contains("Enterprise"));
                }

                // A blank release, or one containing "Unknown Linux" or the second literal, falls
                // back to uname -o, then to lsb_release -ds prefixed with "Linux - ", then to the
                // kernel name. With uname -o "GNU/Linux", OSRelease becomes "GNU/Linux" and the
                // later steps are skipped.
                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease) || systemInfo.OSRelease.ToLowerInvariant().Contains("Unknown Linux".ToLowerInvariant()) || systemInfo.OSRelease.ToLowerInvariant().Contains("RedHatEnterpriseAS-2.1Enterprise".ToLowerInvariant()))
                {
                    systemInfo.OSRelease = systemInfo.OperatingSystem;
                }
                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease))
                {
                    string lsbRelease = ErrorCheck(_source.RunCommand("lsb_release -ds", false)).Trim();
                    if (!string.IsNullOrWhiteSpace(lsbRelease))
                    {
                        systemInfo.OSRelease = "Linux - " + lsbRelease;
                    }
                }
                if (string.IsNullOrWhiteSpace(systemInfo.OSRelease))
                {
                    systemInfo.OSRelease = systemInfo.KernelName;
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting OSRelease Info: " + systemInfo.OSRelease);
                #endregion

                // The sysfs reads below run only when uname -s starts with "Linux"; the block
                // device list comes from ls -d.
                string sysBlockResult = _source.RunCommand("uname -s", false).TrimEnd('\n');
                if (sysBlockResult.StartsWith("Linux") && !sysBlockResult.Contains("not found"))
                {
                    string sysBlockName = ErrorCheck(_source.RunCommand("ls -d /sys/block/*/", false));
                    if (!string.IsNullOrEmpty(sysBlockName))
                    {
                        // With several block devices, the first one's path is used.
                        sysBlockName = sysBlockName.Split('\n')[0];
                        if (string.IsNullOrWhiteSpace(systemInfo.PCManufacturer))
                        {
                            systemInfo.PCManufacturer = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(sysBlockName) + "/device/vendor", false).TrimEnd('\n'));
                        }
                        if (string.IsNullOrWhiteSpace(systemInfo.Model))
                        {
                            systemInfo.Model = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(sysBlockName) + "/device/model", false).TrimEnd('\n'));
                        }
                        if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                        {
                            systemInfo.Serial = ErrorCheck(_source.RunCommand("cat " + QuoteArgument(sysBlockName) + "/device/serial", false).TrimEnd('\n'));
                        }
                        _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.PCManufacturer);
                        _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Model);
                        _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Serial);
                    }
                    else
                    {
                        _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Unable to use '<block>/device' endpoints");
                    }
                }
                else
                {
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Linux version is invalid for '<block>/device' endpoints");
                }

                // awk prints $1 and $2 with no separator, for example "MemTotal:16318480". The ':'
                // lookup then yields "16318480", and " KB" is appended to give "16318480 KB",
                // matching the kB unit /proc/meminfo uses.
                string commandOutput = ErrorCheck(_source.RunCommand("awk '/MemTotal/ {print $1 $2}' /proc/meminfo", false));
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                if (!string.IsNullOrWhiteSpace(commandOutput) && !commandOutput.ToLowerInvariant().Contains("no such file"))
                {
                    List<string> memoryLines = commandOutput.Split('\n').ToList();
                    systemInfo.TotalMemory = StringHelpers.FindValue(memoryLines, "MemTotal", ':', 0);
                    if (!string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                    {
                        systemInfo.TotalMemory += " KB";
                    }
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting Memory Info: " + systemInfo.TotalMemory);

                if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                {
                    // The HTTPS lookup needs a server name and a sudo password; the password is
                    // sent with UserName as the web credentials. Proxy = null bypasses any system
                    // proxy, and XmlResolver = null stops the document from resolving external
                    // resources.
                    if (!string.IsNullOrEmpty(_source.ServerName) && !string.IsNullOrWhiteSpace(_source.Sudo))
                    {
                        try
                        {
                            string memorySize = string.Empty;
                            var client = new WebClient { Credentials = new NetworkCredential(_source.UserName, _source.Sudo), Proxy = null };
                            string hardwareXml = client.DownloadString("https://" + _source.ServerName + "/mob/?moid=ha-host&doPath=hardware");
                            var document = new XmlDocument { XmlResolver = null };
                            document.LoadXml(hardwareXml);
                            int nodeIndex = 0;
                            int childIndex = 0;
                            bool propertyFound = false;
                            bool valueFound = false;
                            // The walk looks inside top-level "property" elements for a child
                            // whose text is "memorySize"; a later "value" child then supplies the
                            // size, and both loops stop.
                            while (!propertyFound && nodeIndex < document.DocumentElement.ChildNodes.Count)
                            {
                                XmlNode node = document.DocumentElement.ChildNodes[nodeIndex];
                                if (node.Name == "property")
                                {
                                    while (!valueFound && childIndex < node.ChildNodes.Count)
                                    {
                                        XmlNode child = node.ChildNodes[childIndex];
                                        if (!propertyFound && child.InnerText == "memorySize")
                                        {
                                            propertyFound = true;
                                        }
                                        else if (propertyFound && child.Name == "value")
                                        {
                                            memorySize = child.InnerText;
                                            valueFound = true;
                                        }
                                        childIndex++;
                                    }
                                }
                                nodeIndex++;
                            }

                            if (!string.IsNullOrEmpty(memorySize))
                            {
                                // The value is read as bytes, divided by 1000 and floored:
                                // "17179869184" gives 17179869.184, stored as "17179869 KB". A
                                // parse error lands in the catch, which logs it and leaves memory
                                // blank.
                                decimal kiloBytes = decimal.Parse(memorySize) / 1000m;
                                systemInfo.TotalMemory = decimal.Floor(kiloBytes).ToString() + " KB";
                            }
                        }
                        catch (Exception)
                        {
                            _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Unable to get memory info from the host");
                        }
                    }

                    if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                    {
                        // free -k is the last Linux source. The value of the "Mem" row is stored
                        // as returned, without a " KB" suffix.
                        commandOutput = ErrorCheck(_source.RunCommand("free -k", false));
                        _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                        if (!string.IsNullOrWhiteSpace(commandOutput) && !commandOutput.ToLowerInvariant().Contains("no such file"))
                        {
                            List<string> memoryLines = commandOutput.Split('\n').ToList();
                            systemInfo.TotalMemory = StringHelpers.FindValue(memoryLines, "Mem", ':', 0);
                        }
                    }
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting Memory Info: " + systemInfo.TotalMemory);

                // cpuinfo output is not passed through ErrorCheck. Because && binds tighter than
                // ||, the block also runs for any output containing the second release literal.
                string cpuInfo = _source.RunCommand("cat /proc/cpuinfo", false);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), cpuInfo);
                if (!string.IsNullOrWhiteSpace(cpuInfo) && !cpuInfo.ToLowerInvariant().Contains("no such file") || cpuInfo.ToLowerInvariant().Contains("RedHatEnterpriseAS-2.1Enterprise".ToLowerInvariant()))
                {
                    // Each processor block in /proc/cpuinfo ends with a blank line, so splitting
                    // on "\n\n" gives one piece per processor plus a trailing piece. Two blocks
                    // followed by "\n\n" split into three pieces, which gives CpuCount 2.
                    systemInfo.CpuCount = Regex.Split(cpuInfo, "\n\n").Count() - 1;
                    systemInfo.CpuName = StringHelpers.RemoveJunk(StringHelpers.FindValue(cpuInfo.Split('\n'), "model name", ':', 0));
                    if (string.IsNullOrWhiteSpace(systemInfo.CpuName))
                    {
                        // "Processor" is tried when no "model name" line yields a value.
                        systemInfo.CpuName = StringHelpers.RemoveJunk(StringHelpers.FindValue(cpuInfo.Split('\n'), "Processor", ':', 0));
                    }
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting CPU Info: " + systemInfo.CpuName);

                if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                {
                    commandOutput = ErrorCheck(_source.RunCommand("sysctl hw.realmem", false));
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                    // sysctl prints either "hw.realmem: 8589934592" or "hw.realmem=8589934592", so
                    // both separators are tried. The bytes are divided by 1024, which gives
                    // "8388608 KB".
                    string realMemory = StringHelpers.FindValue(commandOutput.Split('\n'), "hw.realmem", ':', 0);
                    if (string.IsNullOrWhiteSpace(realMemory))
                    {
                        realMemory = StringHelpers.FindValue(commandOutput.Split('\n'), "hw.realmem", '=', 0);
                    }
                    if (long.TryParse(realMemory, out long memoryBytes))
                    {
                        systemInfo.TotalMemory = (memoryBytes / 1024L) + " KB";
                    }
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting Memory Info: " + systemInfo.TotalMemory);

                if (string.IsNullOrWhiteSpace(systemInfo.CpuName))
                {
                    // Runs only when no CPU name is known yet. The count is kept only if it
                    // parses, and the model is read with '=' only.
                    commandOutput = ErrorCheck(_source.RunCommand("sysctl hw.ncpu hw.model", false));
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                    string cpuCountValue = StringHelpers.FindValue(commandOutput.Split('\n'), "hw.ncpu", ':', 0);
                    if (string.IsNullOrWhiteSpace(cpuCountValue))
                    {
                        cpuCountValue = StringHelpers.FindValue(commandOutput.Split('\n'), "hw.ncpu", '=', 0);
                    }
                    if (int.TryParse(cpuCountValue, out int parsedCpuCount))
                    {
                        systemInfo.CpuCount = parsedCpuCount;
                    }
                    systemInfo.CpuName = StringHelpers.RemoveJunk(StringHelpers.FindValue(commandOutput.Split('\n'), "hw.model", '=', 0));
                }
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting CPU Info: " + systemInfo.CpuName);

                // system_profiler is tried by name and then by absolute path. Its "Memory" value,
                // such as "16 GB", is stored unchanged.
                if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory) || string.IsNullOrWhiteSpace(systemInfo.CpuName))
                {
                    commandOutput = ErrorCheck(_source.RunCommand("system_profiler SPHardwareDataType", false));
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                    if (string.IsNullOrWhiteSpace(commandOutput))
                    {
                        commandOutput = ErrorCheck(_source.RunCommand("/usr/sbin/system_profiler SPHardwareDataType", false));
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), commandOutput);
                    string[] profilerLines = commandOutput.Split('\n');

                    if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                    {
                        systemInfo.TotalMemory = StringHelpers.FindValue(profilerLines, "Memory", ':', 0);
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting Memory Info: " + systemInfo.TotalMemory);

                    if (string.IsNullOrWhiteSpace(systemInfo.CpuName))
                    {
                        // The profiler gives the count from "Number of Processors" and the name
                        // from "Processor Name", plus "Processor Speed" when present. "Quad-Core
                        // X" and "2.3 GHz" give "Quad-Core X 2.3 GHz" before RemoveJunk is
                        // applied.
                        string processorCount = StringHelpers.FindValue(profilerLines, "Number of Processors", ':', 0);
                        if (int.TryParse(processorCount, out int profilerCpuCount))
                        {
                            systemInfo.CpuCount = profilerCpuCount;
                        }

                        string processorName = StringHelpers.FindValue(profilerLines, "Processor Name", ':', 0);
                        string processorSpeed = StringHelpers.FindValue(profilerLines, "Processor Speed", ':', 0);
                        if (!string.IsNullOrWhiteSpace(processorName))
                        {
                            if (string.IsNullOrWhiteSpace(processorSpeed))
                            {
                                systemInfo.CpuName = StringHelpers.RemoveJunk(processorName);
                            }
                            else
                            {
                                systemInfo.CpuName = StringHelpers.RemoveJunk(processorName + " " + processorSpeed);
                            }
                        }
                        else
                        {
                            string psrInfo = ErrorCheck(_source.RunCommand("psrinfo -pv", false));
                            _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), psrInfo);
                            if (string.IsNullOrWhiteSpace(psrInfo))
                            {
                                psrInfo = ErrorCheck(_source.RunCommand("/usr/sbin/psrinfo -pv", false));
                            }
                            _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), psrInfo);

                            string clockSpeed = string.Empty;
                            if (!string.IsNullOrEmpty(psrInfo))
                            {
                                // Dropping the trailing newline first makes the last split piece a
                                // real line and not an empty string.
                                if (psrInfo.EndsWith("\n"))
                                {
                                    psrInfo = psrInfo.Substring(0, psrInfo.Length - 1);
                                }

                                string[] psrLines = psrInfo.Split('\n');
                                int lineIndex = 0;
                                foreach (string psrLine in psrLines)
                                {
                                    int clockIndex = psrLine.IndexOf("clock ");
                                    if (clockIndex >= 0)
                                    {
                                        // The text after "clock " minus its final character is
                                        // kept: "(chipid 0, clock 2400 MHz)" gives "2400 MHz".
                                        // Later lines with "clock " overwrite earlier ones.
                                        clockSpeed = psrLine.Substring(clockIndex + 6, psrLine.Length - clockIndex - 7);
                                        clockSpeed = StringHelpers.RemoveJunk(clockSpeed);
                                    }

                                    if (lineIndex == psrLines.Length - 1)
                                    {
                                        // Only the last line becomes the CPU name; the clock speed
                                        // is appended when that line lacks "MHz" and a speed was
                                        // found.
                                        systemInfo.CpuName = !psrLine.Contains("MHz") && !string.IsNullOrEmpty(clockSpeed) ? psrLine + " " + clockSpeed : psrLine;
                                    }
                                    lineIndex++;
                                }
                            }
                        }
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting CPU Info: " + systemInfo.CpuName);

                    if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                    {
                        systemInfo.Serial = StringHelpers.FindValue(profilerLines, "Serial Number (system)", ':', 0);
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Serial);

                    if (string.IsNullOrWhiteSpace(systemInfo.Model))
                    {
                        systemInfo.Model = StringHelpers.FindValue(profilerLines, "Model Identifier", ':', 0);
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Model);

                    // Firmware is read from "Boot ROM Version" only when uname -o gave nothing,
                    // and ScanLinux later copies it into the BIOS version.
                    if (string.IsNullOrWhiteSpace(systemInfo.OperatingSystem))
                    {
                        systemInfo.Firmware = StringHelpers.FindValue(profilerLines, "Boot ROM Version", ':', 0);
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting Firmware Info: " + systemInfo.Firmware);
                }
                else
                {
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 10 Getting CPU info: done (TotalMemory, CpuName are not empty)");
                }

                if (string.IsNullOrWhiteSpace(systemInfo.Serial) || string.IsNullOrWhiteSpace(systemInfo.Model))
                {
                    // Runs only while the serial or model is missing. This command lists DMI
                    // attribute paths under /sys/class/dmi/id and ignores errors. When it prints
                    // nothing, dmidecode runs with sudo -n, which fails instead of prompting for a
                    // password.
                    var dmi = ErrorCheck(_source.RunCommand("(ls -d /sys/class/dmi/id/board_* || true ; ls -d /sys/class/dmi/id/chassis_* || true ; ls -d /sys/class/dmi/id/product_* || true ; ls -d /sys/class/dmi/id/sys_* || true) 2>/dev/null", false));
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), dmi);

                    if (string.IsNullOrWhiteSpace(dmi))
                    {
                        dmi = ErrorCheck(_source.RunCommand("sh -x >>/dev/null 2>&1 && type dmidecode >>/dev/null 2>&1 && sudo -n dmidecode -t 1 -t 2 -t 3 -t 4 -t 39", false));
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), dmi);

                    var dmiValues = Regex.Split(dmi, "\n");

                    if (string.IsNullOrWhiteSpace(systemInfo.Model))
                    {
                        var productName = StringHelpers.FindValue(dmiValues, "Product Name", ':', 0).Trim();
                        systemInfo.Model = productName;
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Model);

                    if (string.IsNullOrEmpty(systemInfo.Serial))
                    {
                        var count = 19;
                        var serial = ErrorCheck(_source.RunCommand("system_profiler SPHardwareDataType | grep \"Serial Number (system)\"", false));
                        serial = StringHelpers.RemoveJunk(serial.Replace("Serial Number (system)", string.Empty).Replace(":", string.Empty));
                        var index = serial.IndexOf(":");
                        if (!string.IsNullOrEmpty(serial) && index > 0)
                        {
                            index = index + count;
                            var sns = serial.Substring(index, serial.Length - index);
                            if (!string.IsNullOrEmpty(sns))
                                systemInfo.Serial = StringHelpers.RemoveJunk(sns);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                    {
                        var i = 0;
                        while (i < dmiValues.Count())
                        {
                            var value = dmiValues[i].Trim().ToLowerInvariant();
                            if (value.Contains("Serial Number".ToLowerInvariant()))
                            {
                                break;
                            }

                            i++;
                        }

                        // This scan starts at the top of dmiValues. Lines made only of digits are
                        // skipped, a blank line ends the search with no serial, and the first
                        // other line, trimmed, becomes the serial.
                        i = 0;
                        while (i < dmiValues.Count())
                        {
                            var value = dmiValues[i].Trim().ToLowerInvariant();
                            if (string.IsNullOrWhiteSpace(value))
                            {
                                break;
                            }

                            if (value.All(char.IsDigit))
                            {
                                i++;
                                continue;
                            }

                            systemInfo.Serial = dmiValues[i].Trim();
                            break;
                        }
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Serial);
                }
                else
                {
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Serial or PCManufacturer are not empty.");
                }

                if (string.IsNullOrWhiteSpace(systemInfo.Serial) || systemInfo.CpuCount <= 0)
                {
                    var cmd = "grep -E \"DMI type 0,|DMI type 1,\" -h -A4 /sys/firmware/dmi/entries/*";
                    var output = ErrorCheck(_source.RunCommand(cmd, false));
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), output);

                    var values = Regex.Split(output, "\n");
                    var tryGetCpuCount = StringHelpers.FindValue(values, "Version", '=', 0).Trim();
                    if (string.IsNullOrWhiteSpace(systemInfo.Serial) && !tryGetCpuCount.ToLowerInvariant().Contains("Not Specified".ToLowerInvariant()))
                    {
                        systemInfo.Serial = tryGetCpuCount;
                    }

                    if (systemInfo.CpuCount <= 0 && int.TryParse(StringHelpers.FindValue(values, "Processor Family", '=', 0).Trim(), out int cpuCount) && cpuCount > 0)
                    {
                        systemInfo.CpuCount = cpuCount;
                    }
                }
                else
                {
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Serial and CpuCount are not empty.");
                }

                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.Serial);
                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Done Getting More System Info: " + systemInfo.CpuCount);

                if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory) || string.IsNullOrWhiteSpace(systemInfo.CpuName))
                {
                    // The uname -a && sysctl -a output is not passed through ErrorCheck. An
                    // hw.model value that starts with a number is split: "4 ExampleCPU 2.0GHz"
                    // gives CpuCount 4 and CpuName "ExampleCPU 2.0GHz".
                    var cmd = "uname -a && sysctl -a";
                    var result = _source.RunCommand(cmd, false);
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), result);

                    var values = Regex.Split(result, "\n");

                    if (string.IsNullOrWhiteSpace(systemInfo.CpuName))
                    {
                        systemInfo.CpuName = StringHelpers.FindValue(values, "hw.model", ':', 0).Trim();
                        var modelSplit = systemInfo.CpuName.Split(new[] { ' ', '\t' });

                        if (modelSplit.Length > 0)
                        {
                            if (int.TryParse(modelSplit[0], out int tryCpuCount))
                            {
                                systemInfo.CpuCount = tryCpuCount;
                                systemInfo.CpuName = systemInfo.CpuName.Substring(modelSplit[0].Length).Trim();
                            }
                        }
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 1 Getting CPU info: " + systemInfo.CpuName);
                    values = result.Split('\n');

                    if (string.IsNullOrWhiteSpace(systemInfo.CpuName))
                    {
                        systemInfo.CpuName = StringHelpers.FindValue(values, "hw.model", ':', 0).Trim();
                        var modelSplit = systemInfo.CpuName.Split(new[] { ' ', '\t' });

                        if (int.TryParse(modelSplit[0], out int tryCpuCount))
                        {
                            systemInfo.CpuName = systemInfo.CpuName.Substring(modelSplit[0].Length).Trim();
                        }
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 2 Getting CPU info: " + systemInfo.CpuName);

                    if (systemInfo.CpuCount <= 0)
                    {
                        systemInfo.CpuName = StringHelpers.FindValue(values, "hw.model", '=', 0).Trim();
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 3 Getting CPU info: " + systemInfo.CpuName);

                    if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                    {
                        systemInfo.TotalMemory = StringHelpers.FindValue(values, "hw.physmem", ':', 0).Trim();

                        // hw.physmem may carry a bracketed note: "8589934592 (8192 MB)" keeps
                        // "8589934592". Because the test is > 0, a value that starts with "(" is
                        // left whole, and the value is stored without a unit.
                        int split = systemInfo.TotalMemory.IndexOf('(');
                        if (split > 0)
                        {
                            systemInfo.TotalMemory = systemInfo.TotalMemory.Remove(split).Trim();
                        }
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 4 Getting CPU info: " + systemInfo.TotalMemory);

                    if (string.IsNullOrWhiteSpace(systemInfo.TotalMemory))
                    {
                        systemInfo.TotalMemory = StringHelpers.FindValue(values, "hw.physmem", '=', 0).Trim();

                        int split = systemInfo.TotalMemory.IndexOf('(');
                        if (split > 0)
                        {
                            systemInfo.TotalMemory = systemInfo.TotalMemory.Remove(split).Trim();
                        }
                    }
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 5 Getting CPU info: " + systemInfo.TotalMemory);

                    if (string.IsNullOrWhiteSpace(systemInfo.Model))
                    {
                        // Surrounding double and single quotes are trimmed from the hw.product
                        // value.
                        systemInfo.Model = StringHelpers.FindValue(values, "hw.product", ':', 0).Trim().Trim('"', '\'');
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 5 Getting CPU info: " + systemInfo.Model);

                    if (string.IsNullOrWhiteSpace(systemInfo.Model))
                    {
                        systemInfo.Model = StringHelpers.FindValue(values, "hw.product", '=', 0).Trim().Trim('"', '\'');
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 6 Getting CPU info: " + systemInfo.Model);

                    if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                    {
                        systemInfo.Serial = StringHelpers.FindValue(values, "hw.sn", ':', 0).Trim();
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 7 Getting CPU info: " + systemInfo.Serial);

                    if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                    {
                        systemInfo.Serial = StringHelpers.FindValue(values, "hw.sn", '=', 0).Trim();
                    }

                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 8 Getting CPU info: " + systemInfo.Serial);
                }
                else
                {
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 10 Getting CPU info: done (TotalMemory, CpuName are not empty)");
                }

                if (string.IsNullOrWhiteSpace(systemInfo.Serial))
                {
                    // NOTE: empty serial fallback.

                    var command = "cat /etc/hostid";
                    string output = _source.RunCommand(command, false);
                    output = ErrorCheck(output);
                    _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), output);

                    // IndexOf gives -1 when the marker is absent, which makes hostsIndex 2, and
                    // the > 2 test rejects that. Otherwise the slice starts three characters into
                    // the marker and ends before "_moref". Without both markers in that order, the
                    // whole /etc/hostid text is used.
                    int hostsIndex = output.IndexOf("STRUCT class=\"host\"", StringComparison.InvariantCultureIgnoreCase) + 3;
                    int hostsMoref = output.IndexOf("_moref", StringComparison.InvariantCultureIgnoreCase);

                    if (hostsIndex > 2 && hostsMoref > hostsIndex)
                    {
                        output = output.Substring(hostsIndex, hostsMoref - hostsIndex).Trim();
                    }

                    if (!string.IsNullOrWhiteSpace(output))
                    {
                        systemInfo.Serial = output;
                    }
                }

                _logging.LogSection(LogSection.LogLinuxSystemInfo.ToString(), "Step 9 Getting CPU info: " + systemInfo.Serial);
            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Failed getting linux system info.");
            }

            return systemInfo;
        }

        /// <summary>
        /// Fills PciCards and GraphicsCards on the result from lspci -vmm, retried with sudo when
        /// the output is empty or a usage message, and falls back to /proc/bus/pci/devices when
        /// that still fails. Entries whose class contains "display controller" go to the graphics
        /// list. The lists are replaced only when a source produced output; otherwise they are left
        /// as they were.
        /// </summary>
        private void ScanPciDevices(LinuxScanResult result)
        {
            try
            {
                var lspciResult = ErrorCheck(_source.RunCommand("lspci -vmm", false));

                if (string.IsNullOrWhiteSpace(lspciResult) || lspciResult.ToLowerInvariant().StartsWith("usage:"))
                {
                    lspciResult = ErrorCheck(_source.RunCommand("lspci -vmm", true));
                }

                if (!string.IsNullOrWhiteSpace(lspciResult) && !lspciResult.ToLowerInvariant().StartsWith("usage:"))
                {
                    string[] lines = lspciResult.Split('\n');
                    var pciCards = new List<LinuxPciCard>();
                    var graphicsCards = new List<LinuxPciCard>();
                    var pciBundle = new List<string>();
                    foreach (string line in lines)
                    {
                        // A bundle becomes a card when a blank line is reached. The blank line is
                        // then added to the cleared bundle, so each later bundle starts with it. A
                        // record with no blank line after it is never turned into a card.
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            try
                            {
                                var pciCard = new LinuxPciCard()
                                {
                                    Name = StringHelpers.FindValue(pciBundle, "Device:", ':', 1),
                                    Manufacturer = StringHelpers.FindValue(pciBundle, "Vendor:", ':', 0),
                                    SubsystemName = StringHelpers.FindValue(pciBundle, "SDevice:", ':', 0),
                                    SubsystemManufacturer = StringHelpers.FindValue(pciBundle, "SVendor:", ':', 0),
                                    Type = StringHelpers.FindValue(pciBundle, "Class:", ':', 0),
                                    DeviceId = StringHelpers.FindValue(pciBundle, "Device:", ':', 0)
                                };

                                // Cards without a Name are dropped, and a parse exception skips
                                // just that record.
                                if (!string.IsNullOrWhiteSpace(pciCard.Name))
                                {
                                    if (pciCard.Type.ToLowerInvariant().Contains("display controller"))
                                        graphicsCards.Add(pciCard);
                                    else
                                        pciCards.Add(pciCard);
                                }
                            }
                            catch { }

                            pciBundle.Clear();
                        }
                        pciBundle.Add(line);
                    }

                    result.GraphicsCards = graphicsCards;
                    result.PciCards = pciCards;
                    return;
                }

                var devices = ErrorCheck(_source.RunCommand("cat /proc/bus/pci/devices", false));

                if (!string.IsNullOrWhiteSpace(devices) && !devices.ToLowerInvariant().StartsWith("usage:"))
                {
                    var pciCards = new List<LinuxPciCard>();
                    var graphicsCards = new List<LinuxPciCard>();
                    string[] lines = devices.Split('\n');
                    var pciBundle = new List<string>();
                    foreach (string line in lines)
                    {
                        // In this fallback, a line that does not start with a space closes the
                        // previous bundle. At the first such line the bundle is still empty, so
                        // indexing it throws and the empty catch moves on. DeviceId is cut from
                        // just after the first '@' of the bundle's first line, with a length set
                        // by its first space or tab.
                        if (!line.StartsWith(" "))
                        {
                            try
                            {
                                var pciCard = new LinuxPciCard();
                                pciCard.Manufacturer = StringHelpers.FindValue(pciBundle, "Vendor:", '=', 0).Trim('\'');
                                pciCard.Name = StringHelpers.FindValue(pciBundle, "Device:", '=', 0).Trim('\'');
                                pciCard.Type = StringHelpers.FindValue(pciBundle, "Class:", '=', 0);
                                pciCard.DeviceId = pciBundle[0].Substring(pciBundle[0].IndexOf('@') + 1, pciBundle[0].IndexOfAny(new[] { ' ', '\t' }) - pciBundle[0].IndexOf('@'));

                                if (!StringHelpers.FindValue(pciBundle, "Class:", '=', 1).ToLowerInvariant().Contains("display controller"))
                                    pciCards.Add(pciCard);
                                else
                                    graphicsCards.Add(pciCard);
                            }
                            catch { }

                            pciBundle.Clear();
                        }
                        pciBundle.Add(line);
                    }
                    result.GraphicsCards = graphicsCards;
                    result.PciCards = pciCards;

                    return;
                }
            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Getting PCI info");
            }
        }

        /// <summary>
        /// Gets an interface listing by trying ip a, ifconfig, netstat -i, netstat -ien and
        /// lsifconfig in turn, then picks a parser by the shape of the text: the lsifconfig path,
        /// the "ip a" format, ifconfig output containing "broadcast", or the older "Link encap"
        /// ifconfig format. A final pass runs ip -4 route get for interfaces that have a
        /// non-loopback IPv4 but no MAC. On an exception, the interfaces parsed so far are
        /// returned.
        /// </summary>
        private List<LinuxNetworkDetection> GetNetwork(IAsset asset)
        {
            var networkDectection = new List<LinuxNetworkDetection>();

            try
            {
                _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "Parsing network detection.");
                string result;
                string type = "ip a";

                result = _source.RunCommand(type, false);
                // Only "ip a" gets the sudo retry on permission messages; a refused result comes
                // back blank, so the next tool is tried.
                result = GetResultWhenAndSudoPasswordIsSet(asset, result, type);

                if (string.IsNullOrWhiteSpace(result) || result.Contains("unrecognized option"))
                {
                    result = ErrorCheck(_source.RunCommand("ifconfig", false));

                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing IFCONFIG: {result}");
                }

                if (string.IsNullOrWhiteSpace(result) || result.Contains("illegal option"))
                {
                    result = ErrorCheck(_source.RunCommand("netstat -i", false));

                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing NETSTAT -I: {result}");
                }

                if (string.IsNullOrWhiteSpace(result) || result.Contains("illegal option"))
                {
                    result = ErrorCheck(_source.RunCommand("netstat -ien", false));

                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing NETSTAT -IEN: {result}");
                }

                // Once this branch is entered, result is replaced by the lsifconfig output, even
                // when that output is blank, and the parser below runs on it.
                if (string.IsNullOrWhiteSpace(result) || result.Contains("illegal option"))
                {
                    result = ErrorCheck(_source.RunCommand("lsifconfig", false));

                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing LSIFCONFIG: {result}");

                    string[] ifConfigLines = result.Split('\n');
                    foreach (string ifConfigLine in ifConfigLines)
                    {
                        var ipLine = ifConfigLine.Trim();
                        // Lines starting with "lo" are skipped, and the rest are split on spaces;
                        // a line is used only when its fourth field parses as an IP address. Each
                        // interface entry is created once by name, and a later IPv4 or IPv6 on the
                        // same name replaces the earlier one.
                        if (string.IsNullOrWhiteSpace(ipLine) || ipLine.ToLowerInvariant().StartsWith("lo"))
                        {
                            continue;
                        }

                        string[] detection = ipLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        string interfaceName = detection[0];
                        if (detection.Length < 4 || !IPAddress.TryParse(detection[3], out IPAddress ip))
                        {
                            continue;
                        }

                        LinuxNetworkDetection existingDetection = networkDectection.FirstOrDefault(detect => detect.Name == interfaceName);
                        if (existingDetection == null)
                        {
                            existingDetection = new LinuxNetworkDetection { Name = interfaceName };
                            networkDectection.Add(existingDetection);
                        }

                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            existingDetection.Ip4 = ip.ToString();
                        }

                        else if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            existingDetection.Ip6 = ip.ToString();
                        }
                    }

                    string lsipResult = ErrorCheck(_source.RunCommand("lsip", false));
                    if (!lsipResult.Contains("no route to host") && !string.IsNullOrWhiteSpace(lsipResult))
                    {
                        _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Non empty result of LSIP: {result}");
                        string[] lsIp = lsipResult.Split('\n');
                        foreach (string ip in lsIp)
                        {
                            string trimmedIp = ip.Trim();
                            string[] split = trimmedIp.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (split.Length < 2)
                                continue;

                            // lsip lines read "<hex MAC> <adapter>". A leading "0x" is removed,
                            // the rest must parse as a positive hex number, and the hex text goes
                            // to the converter for every interface with that name. "0x001a2b3c4d5e
                            // en0" gives "001a2b3c4d5e" for en0, while a zero value is skipped.
                            string macString = split[0].Trim().ToLowerInvariant();
                            string adapter = split[1];
                            if (macString.StartsWith("0x"))
                                macString = macString.Substring(2);

                            if (long.TryParse(macString, NumberStyles.HexNumber, null, out long macDecimal) && macDecimal > 0)
                            {
                                foreach (LinuxNetworkDetection detection in networkDectection)
                                {
                                    if (detection.Name == adapter)
                                        detection.Mac = _converter.Convert(macString);
                                }
                            }
                        }
                    }

                    foreach (LinuxNetworkDetection detection in networkDectection)
                    {
                        // Each interface name is quoted into ipconfig. Output reporting "unknown
                        // hardware address type" leaves that interface unchanged.
                        result = ErrorCheck(_source.RunCommand("ipconfig " + QuoteArgument(detection.Name), false));
                        _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "Executing IPCONFIG " + detection.Name + " -> " + result);
                        if (result.Contains("unknown hardware address type"))
                        {
                            continue;
                        }

                        string[] ipConfig = result.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        // Stopping one short of the end keeps ipConfig[i + 1] in range; the token
                        // after each marker is copied.
                        for (int i = 0; i < ipConfig.Length - 1; i++)
                        {
                            string ifConfigLine = ipConfig[i];
                            if (string.Equals(ifConfigLine, "Bcast:", StringComparison.InvariantCultureIgnoreCase))
                            {
                                detection.Mask = ipConfig[i + 1];
                            }

                            if (string.Equals(ifConfigLine, "HWaddr", StringComparison.InvariantCultureIgnoreCase))
                            {
                                detection.Broadcast = ipConfig[i + 1];
                            }
                        }
                    }
                }

                else if (Regex.IsMatch(result, @"^\d+: \S+: <", RegexOptions.Multiline))
                {
                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "ip address output detected");

                    // "ip a" starts each interface with "<index>: <name>[@<link>]: <FLAGS>"; its MAC
                    // follows "link/ether", its first IPv4 address "inet" as address/prefix length.
                    foreach (string iface in Regex.Split(result, @"\n(?=\d+: )"))
                    {
                        Match inet = Regex.Match(iface, @"\sinet ([\d.]+)/(\d+)(?: brd ([\d.]+))?");
                        ulong mask = inet.Success ? 0xFFFFFFFFUL << (32 - int.Parse(inet.Groups[2].Value)) : 0;
                        networkDectection.Add(new LinuxNetworkDetection
                        {
                            Name = Regex.Match(iface, @"^\d+: ([^:@\s]+)").Groups[1].Value,
                            Mac = _converter.Convert(Regex.Match(iface, @"link/ether (\S+)").Groups[1].Value),
                            Ip4 = inet.Groups[1].Value,
                            Broadcast = inet.Groups[3].Value,
                            Mask = inet.Success ? string.Join(".", new[] { 24, 16, 8, 0 }.Select(shift => (byte)(mask >> shift))) : string.Empty,
                            Ip6 = Regex.Match(iface, @"\sinet6 ([^/\s]+)").Groups[1].Value
                        });
                    }
                }

                else if (result.Contains("broadcast"))
                {
                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "Linux 5.0 detected");

                    // Removes each tab-indented "RX packets … TX packets …" pair of lines. Then
                    // the "mtu N" or "options N" value that ends a line right before an inet line
                    // is dropped.
                    result = Regex.Replace(result, @"\n\tRX packets.*?\n\tTX packets.*?\n", string.Empty);
                    result = Regex.Replace(result, @"(mtu|options)\s\d+\n\tinet", "\n\tinet");

                    string[] interfaces = Regex.Split(result, "\n\n");
                    List<string> list = interfaces.ToList();
                    list.RemoveAll(string.IsNullOrWhiteSpace);
                    bool hasfoundMac = false;
                    foreach (string iface in list)
                    {
                        var detection = new LinuxNetworkDetection();
                        List<string> lines = iface.Split('\n').ToList();
                        lines.RemoveAll(string.IsNullOrWhiteSpace);

                        // Whitespace lines were removed, so lines[0] holds text, and a chunk whose
                        // first line is indented is skipped. The name is the first token without
                        // its trailing colon: "eth0: flags=4163<UP>" gives "eth0".
                        if (lines[0][0] == ' ' || lines[0][0] == '\t')
                            continue;

                        detection.Name = lines[0].Remove(lines[0].IndexOfAny(new[] { ' ', '\t' })).TrimEnd(':');
                        string line = StringHelpers.FindValue(lines, "flags", ' ', 0);
                        // Here and below, each looked-up value is cut at its first space, which
                        // keeps only its first token.
                        detection.LinkEncap = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                        line = StringHelpers.FindValue(lines, "ether", ' ', 0);
                        if (string.IsNullOrWhiteSpace(line))
                            line = StringHelpers.FindValue(lines, "ether ", ' ', 0);

                        line = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;
                        detection.Mac = _converter.Convert(line);

                        if (!string.IsNullOrWhiteSpace(detection.Mac))
                            hasfoundMac = true;

                        line = StringHelpers.FindValue(lines, "inet ", ':', 0);
                        detection.Ip4 = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                        // When the ':' lookup finds no IPv4, every "inet" occurrence is collected
                        // together with the broadcast, netmask and prefixlen at the same position
                        // x, and the lists are stored space-separated. The loop ends at the first
                        // missing inet.
                        if (string.IsNullOrWhiteSpace(detection.Ip4))
                        {
                            int x = 0;
                            var ips = new List<string>();
                            var broadcasts = new List<string>();
                            var netmasks = new List<string>();

                            while (true)
                            {
                                line = StringHelpers.FindValue(lines, "inet ", ' ', x);
                                line = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;
                                if (string.IsNullOrWhiteSpace(line))
                                    break;

                                ips.Add(line);

                                line = StringHelpers.FindValue(lines, "broadcast ", ' ', x);
                                line = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;
                                broadcasts.Add(line);

                                line = StringHelpers.FindValue(lines, "netmask ", ' ', x);
                                line = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                                if (line.ToLowerInvariant().StartsWith("0x"))
                                {
                                    line = string.Format("{0}.{1}.{2}.{3}",
                                        int.Parse(line.Substring(2, 2), NumberStyles.HexNumber),
                                        int.Parse(line.Substring(4, 2), NumberStyles.HexNumber),
                                        int.Parse(line.Substring(6, 2), NumberStyles.HexNumber),
                                        int.Parse(line.Substring(8, 2), NumberStyles.HexNumber));
                                }

                                string cidrNetmask = StringHelpers.FindValue(lines, "prefixlen ", ' ', x);
                                cidrNetmask = cidrNetmask.Contains(' ') ? cidrNetmask.Remove(cidrNetmask.IndexOf(' ')) : cidrNetmask;
                                line = string.IsNullOrEmpty(cidrNetmask) ? line : line + "/" + cidrNetmask;

                                netmasks.Add(line);
                                x++;
                            }
                            detection.Ip4 = string.Join(" ", ips);
                            detection.Broadcast = string.Join(" ", broadcasts);
                            detection.Mask = string.Join(" ", netmasks);
                        }
                        else
                        {
                            line = StringHelpers.FindValue(lines, "broadcast ", ' ', 0);
                            detection.Broadcast = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                            line = StringHelpers.FindValue(lines, "netmask ", ' ', 0);
                            detection.Mask = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                            if (detection.Mask.ToLowerInvariant().StartsWith("0x"))
                            {
                                detection.Mask = string.Format("{0}.{1}.{2}.{3}",
                                    int.Parse(detection.Mask.Substring(2, 2), NumberStyles.HexNumber),
                                    int.Parse(detection.Mask.Substring(4, 2), NumberStyles.HexNumber),
                                    int.Parse(detection.Mask.Substring(6, 2), NumberStyles.HexNumber),
                                    int.Parse(detection.Mask.Substring(8, 2), NumberStyles.HexNumber));
                            }
                        }

                        line = StringHelpers.FindValue(lines, "inet6 ", ' ', 0);
                        detection.Ip6 = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;

                        line = line.Contains("Scope:") ? line.Substring(line.IndexOf("Scope:") + 7).Trim() : string.Empty;
                        detection.Scope = line.Contains(' ') ? line.Remove(line.IndexOf(' ')) : line;
                        networkDectection.Add(detection);
                    }

                    // When no block gave a MAC, each interface is asked separately with ifconfig
                    // and awk. Single-digit parts are padded, so "0:1a:2b:3:4d:5e" becomes
                    // "00:1a:2b:03:4d:5e", and '.' is accepted as a separator too. The first line
                    // that converts wins.
                    if (!hasfoundMac)
                    {
                        _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "No mac found when executing ifconfig");

                        foreach (LinuxNetworkDetection detection in networkDectection)
                        {
                            string[] ifconfigResult = ErrorCheck(_source.RunCommand("ifconfig " + QuoteArgument(detection.Name) + " | awk '/ether/ {print $2}'", false)).Split('\n');

                            _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "ifconfig " + detection.Name + " -> " + string.Join(" ", ifconfigResult));

                            foreach (string line in ifconfigResult)
                            {
                                var values = line.Trim().Split(new[] { '.', ':' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < values.Length; i++)
                                {
                                    if (values[i].Length == 1)
                                    {
                                        values[i] = "0" + values[i];
                                    }
                                }

                                string mac = string.Join(":", values);
                                detection.Mac = _converter.Convert(mac);
                                if (!string.IsNullOrWhiteSpace(detection.Mac))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                else
                {
                    // Handles the older format with "Link encap:", "HWaddr", "inet addr:",
                    // "Bcast:" and "Mask:" labels: each value starts right after its label and
                    // ends at the next space or newline. If that terminator is missing, Remove(-1)
                    // throws and the outer catch ends the whole network parse.
                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, "No dynamic ifconfig system found. Trying fixed system.");

                    string[] interfaces = Regex.Split(result, "\n\n");
                    var list = interfaces.ToList();
                    list.Remove(string.Empty);

                    foreach (var iface in list)
                    {

                        var detection = new LinuxNetworkDetection();
                        var encap = string.Empty;
                        var mac = string.Empty;
                        var ip4 = string.Empty;
                        var ip6 = string.Empty;
                        var mask = string.Empty;
                        var bcast = string.Empty;
                        var scope = string.Empty;

                        if (iface.Contains(":"))
                        {
                            detection.Name = iface.Substring(0, iface.IndexOf(":")).Trim();
                        }
                        if (iface.Contains("Link encap:"))
                        {
                            encap = iface.Substring(iface.IndexOf("Link encap:") + 11);
                            detection.LinkEncap = encap.Remove(encap.IndexOf(' '));
                        }
                        if (iface.Contains("HWaddr"))
                        {
                            mac = iface.Substring(iface.IndexOf("HWaddr") + 7);
                            detection.Mac = _converter.Convert(mac.Remove(mac.IndexOf('\n')).ToUpperInvariant());
                        }
                        if (iface.Contains("inet addr:"))
                        {
                            ip4 = iface.Substring(iface.IndexOf("inet addr:") + 10);
                            detection.Ip4 = ip4.Remove(ip4.IndexOf(' '));
                        }
                        if (iface.Contains("Bcast:"))
                        {
                            bcast = iface.Substring(iface.IndexOf("Bcast:") + 6);
                            detection.Broadcast = bcast.Remove(bcast.IndexOf(' '));
                        }
                        if (iface.Contains("Mask:"))
                        {
                            mask = iface.Substring(iface.IndexOf("Mask:") + 5);
                            detection.Mask = mask.Remove(mask.IndexOf('\n'));
                        }
                        if (iface.Contains("Global"))
                        {
                            ip6 = iface.Substring(iface.IndexOf("Global") + 12);
                            detection.Ip6 = ip6.Remove(ip6.IndexOf(' '));
                        }
                        if (iface.Contains("Scope:"))
                        {
                            scope = iface.Substring(iface.IndexOf("Scope:") + 6);
                            detection.Scope = scope.Remove(scope.IndexOf('\n'));
                        }

                        networkDectection.Add(detection);
                    }
                }

                // Loopback (127.*) addresses and interfaces without an IPv4 are left alone.
                // Otherwise the first token of the route reply that converts as a MAC is used;
                // when none converts, the value from the last token is kept.
                foreach (var detection in networkDectection)
                {
                    if (string.IsNullOrWhiteSpace(detection.Mac) && !string.IsNullOrWhiteSpace(detection.Ip4) && !detection.Ip4.StartsWith("127."))
                    {
                        result = ErrorCheck(_source.RunCommand("ip -4 route get " + QuoteArgument(detection.Ip4), false));
                        _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing IP: {detection.Ip4} -> {result}");
                        string[] ResultColomns = result.Split(' ');

                        foreach (string col in ResultColomns)
                        {
                            detection.Mac = _converter.Convert(col);
                            if (!string.IsNullOrWhiteSpace(detection.Mac))
                                break;
                        }
                    }
                }

                _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, string.Empty);
            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[MESSAGE] Parsing network detection failed");
            }
            return networkDectection;
        }

        /// <summary>
        /// Retries a command with sudo when its output shows a permission or sudo complaint and a
        /// sudo password is set. A second complaint, or no password, yields an empty string so
        /// callers move on to another tool. Any other output is returned unchanged, without
        /// ErrorCheck.
        /// </summary>
        private string GetResultWhenAndSudoPasswordIsSet(IAsset asset, string result, string type)
        {
            if (CheckResults(result))
            {
                if (!string.IsNullOrWhiteSpace(_source.Sudo))
                {
                    result = ErrorCheck(_source.RunCommand(type ?? string.Empty, true));
                    _logging.LogDebug(LogSection.LogLinuxNetwork.ToString(), asset, $"Executing SUDO {type}: {result}");
                    if (CheckResults(result))
                        result = string.Empty;
                }
                else
                {
                    result = string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// Plain, case-sensitive substring checks; any one match counts as a refusal.
        /// </summary>
        private static bool CheckResults(string result)
        {
            return result.Contains("password is required") || result.Contains("incorrect password attempt") || result.Contains("no tty present") || result.Contains("Permission denied") || result.Contains("not allowed in the sudoers file") || result.Contains("Sorry, user");
        }

        private void GetDiskInfo(LinuxScanResult linuxScanResult)
        {
            if (linuxScanResult.NetworkDetection == null || !(linuxScanResult.NetworkDetection.Count > 0))
                return;

            string result = ErrorCheck(_source.RunCommand("ip route show default", false));

            if (string.IsNullOrWhiteSpace(result))
                return;
            result = result.Trim();
            // Trimming first keeps leading spaces from shifting token positions. "default via <gw>
            // dev eth0 proto dhcp" gives eth0 the gateway "<gw>", and only the first interface
            // with that name is updated.
            string[] result_columns = result.Split(' ');

            // The first route reads "default via <gateway> dev <interface> ...": the interface named
            // by the fifth token gets the third as its gateway.
            if (result_columns.Length >= 5)
            {
                foreach (LinuxNetworkDetection client in linuxScanResult.NetworkDetection)
                {
                    if (client.Name == result_columns[4])
                    {
                        client.Gateway = result_columns[2];
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Normalises command output: blank becomes "", leading bash setlocale warning lines are
        /// dropped, and output that starts with a shell or option error becomes "". Output under
        /// 2000 characters that merely contains a refusal or usage text is blanked too, while
        /// longer output is returned whole. "-bash: lspci: command not found" returns "".
        /// </summary>
        public static string ErrorCheck(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return string.Empty;

            // Each pass removes one leading line, and a warning with no newline empties the
            // string. "bash: warning: setlocale: LC_ALL: cannot change locale\nok" becomes "ok".
            while (s.StartsWith("bash: warning: setlocale") || s.StartsWith("bash: warning: setlocale:"))
            {
                int index = s.IndexOf('\n');
                if (index == -1)
                    s = string.Empty;
                else
                    s = s.Substring(index + 1);
            }

            // The checks run on a lower-cased copy, so their literals are lower case.
            string stringValue = s.ToLowerInvariant().TrimStart();

            if (stringValue.StartsWith("Syntax Warning".ToLowerInvariant()) || stringValue.StartsWith("not found") ||
                stringValue.StartsWith("command not found") || stringValue.StartsWith("-bash") || stringValue.StartsWith("illegal option") ||
                stringValue.StartsWith("invalid option") || stringValue.StartsWith("unrecognized option"))
                return string.Empty;

            if (stringValue.Length < 2000 && (stringValue.Contains("permission denied") ||
                                              stringValue.Contains("sorry, user") || stringValue.Contains("usage: ") ||
                                              stringValue.Contains("command failed") || stringValue.Contains("is not recognized as an internal or external command, operable program or batch file")
                                              || stringValue.Contains("the term '.*' is not recognized as a name of a cmdlet, function, script file, or executable program")
                                              || stringValue.Contains("'.*' is not recognized as an internal or external command, operable program or batch file")))
                return string.Empty;

            return s;
        }

        /// <summary>
        /// Detects the package system through a series of probes and parses the first one that
        /// passes: rpm with a custom format, rpm records split by '|', plain rpm -qa, pacman -Q,
        /// pacman -Qi, dpkg-query, and then a last listing command. Each passing branch replaces
        /// linuxScanResult.Software and returns, so later probes never run; if none passes,
        /// Software is left untouched. Exceptions whose message says "not found" are only
        /// debug-logged.
        /// </summary>
        private void GetSoftwareInfo(IAsset asset, LinuxScanResult linuxScanResult)
        {
            try
            {
                var checkFedora = ErrorCheck(_source.RunCommand("sh -c 'set -- $(lsb_release -d); echo $2'", false).TrimEnd('\n'));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Which software script: " + checkFedora);
                if (checkFedora.StartsWith("Linux") && !checkFedora.Contains("not found"))
                {
                    var softwareTree = new List<LinuxSoftware>();

                    var softwareOutput = ErrorCheck(_source.RunCommand(@"rpm -qa --qf '%{NAME}:%{VERSION}:%{RELEASE}:%{INSTALLTIME:date}:%{ARCH}:%{SUMMARY}|\n'", false));
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "LOGGING RPM");
                    string[] softwareLines = softwareOutput.Split('\n');
                    var lines = softwareLines.ToList();
                    lines.RemoveAll(x => string.IsNullOrEmpty(x));

                    while (lines.Count > 1 && !lines[0].StartsWith("rpm: symbol lookup error"))
                    {
                        lines.RemoveAt(0);
                    }

                    string linestring = lines[0];

                    int dashIndex1 = linestring.IndexOf('-');
                    linestring = linestring.Remove(dashIndex1, 1);
                    int dashIndex2 = linestring.IndexOf('-');
                    linestring = linestring.Remove(dashIndex2, 1);

                    int macInstallDateSeperatorIndex = linestring.IndexOf('-') + 2;

                    dashIndex2 = dashIndex2 + 1;

                    lines.RemoveAt(0);

                    foreach (string line in lines)
                    {
                        try
                        {
                            if (line[1] != 'i')
                                continue;
                            var software = new LinuxSoftware
                            {
                                Name = line.Remove(dashIndex2).Substring(dashIndex1 + 1).TrimEnd(' '),
                                Version = line.Remove(macInstallDateSeperatorIndex).Substring(dashIndex2 + 1).TrimEnd(' ')
                            };
                            // Versions are capped at 50 characters.
                            software.Version = MyStrings.Left(software.Version, 50);
                            softwareTree.Add(software);
                        }
                        catch (Exception e)
                        {
                            _logging.LogToFile(e, $@"[WHILE HANDLING SOFTWARE NAME] on {_source.ServerName}: " + linestring + Environment.NewLine);
                        }
                    }

                    linuxScanResult.Software = softwareTree;
                    return;
                }

                string result = ErrorCheck(_source.RunCommand("which software", false).TrimEnd('\n'));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Which software - chck: " + result);

                if (result.StartsWith("Linux") && !result.Contains("not found"))
                {
                    var software = new List<LinuxSoftware>();
                    // Each package prints six newline-separated fields and ends with '|'.
                    // "pkg\n1.0\n1.el9\nx86_64\n<date>\nA tool|" gives Name pkg, Version 1.0,
                    // Release 1.el9, Architecture x86_64, InstallDate <date> and Description "A
                    // tool". Records with fewer than six fields are logged and skipped.
                    string rpmOutput = ErrorCheck(_source.RunCommand("rpm -qa --qf '%{NAME}\\n%{VERSION}\\n%{RELEASE}\\n%{ARCH}\\n%{INSTALLTIME:date}\\n%{SUMMARY}|'", false));
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Selecting rpm software info");
                    string[] packages = rpmOutput.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Found " + packages.Length + " rpm entries");
                    foreach (string package in packages)
                    {
                        try
                        {
                            string[] fields = package.Split('\n');
                            if (fields.Length < 6)
                            {
                                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Skipping rpm entry: " + package);
                                continue;
                            }

                            var addSoftware = new LinuxSoftware()
                            {
                                Name = fields[0],
                                Version = fields[1],
                                Release = fields[2],
                                Architecture = fields[3],
                                InstallDate = fields[4],
                                Description = fields[5]
                            };

                            if (!string.IsNullOrWhiteSpace(addSoftware.Name))
                            {
                                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Adding software: " + addSoftware.Name);
                                software.Add(addSoftware);
                            }
                            else
                            {
                                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Skipping software without name: " + package);
                            }
                        }
                        catch (Exception e)
                        {
                            _logging.LogSection(LogSection.LogLinuxSoftware.ToString(), asset, e);
                        }
                    }

                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Found " + software.Count + " software entries added");
                    linuxScanResult.Software = software;
                    return;
                }

                // A line is split at its first space. The text before it is split at its last '-'
                // into name and version, and the text after it becomes the description: "pkg-1.2 A
                // tool" gives Name "pkg", Version "1.2" and Description "A tool". Any line that
                // throws is dropped silently.
                result = ErrorCheck(_source.RunCommand("rpm -qa", false));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Selecting rpm (production software) info via type 'rpm -qa: " + result);

                if (!string.IsNullOrWhiteSpace(result) && !result.Trim().ToLowerInvariant().Contains("not found"))
                {
                    var software = new List<LinuxSoftware>();
                    string[] lines = result.Split('\n');
                    foreach (string line in lines)
                    {
                        try
                        {
                            var addSoftware = new LinuxSoftware();
                            int releaseSeperator = line.IndexOf(' ');
                            addSoftware.Description = line.Substring(releaseSeperator + 1).Trim();
                            string linePiece = line.Remove(releaseSeperator);
                            releaseSeperator = linePiece.LastIndexOf('-');
                            addSoftware.Name = linePiece.Remove(releaseSeperator).Trim();
                            addSoftware.Version = linePiece.Substring(releaseSeperator + 1).Trim();
                            software.Add(addSoftware);
                        }
                        catch
                        {
                        }
                    }
                    linuxScanResult.Software = software;
                    return;
                }

                result = ErrorCheck(_source.RunCommand("pacman -Q 2>/dev/null", false));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Pacman result: " + result);

                if (!string.IsNullOrEmpty(result) && !result.Trim().ToLowerInvariant().Contains("command not found"))
                {
                    var software = new List<LinuxSoftware>();
                    string[] lines = result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in lines)
                    {
                        try
                        {
                            string[] columns = line.Split(new[] { "\n" }, StringSplitOptions.None);

                            if (columns.Length < 3)
                                continue;
                            var addSoftware = new LinuxSoftware { Name = columns[0], Version = columns[1], Release = columns[2] };

                            if (!string.IsNullOrWhiteSpace(addSoftware.Name))
                                software.Add(addSoftware);
                        }
                        catch (Exception e)
                        {
                            _logging.LogToFile(e, $@"[WHILE HANDLING SOFTWARE NAME] on {_source.ServerName}:" + line + Environment.NewLine);
                        }
                    }
                    linuxScanResult.Software = software;
                    return;
                }

                result = ErrorCheck(_source.RunCommand("pacman -Qi 2>/dev/null", false));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Pacman result: " + result);

                if (!string.IsNullOrEmpty(result) && !result.Trim().ToLowerInvariant().Contains("invalid option"))
                {
                    var software = new List<LinuxSoftware>();
                    // pacman -Qi prints one blank-line-separated block per package, with a "Key :
                    // value" line for each field. Blocks without a Name are skipped.
                    string[] lines = Regex.Split(result, "\n\n");
                    foreach (string line in lines)
                    {
                        try
                        {
                            string[] columns = line.Split(new[] { "\n" }, StringSplitOptions.None);
                            var addSoftware = new LinuxSoftware()
                            {
                                Name = StringHelpers.FindValue(columns, "Name", ':', 0),
                                Version = StringHelpers.FindValue(columns, "Version", ':', 0),
                                Architecture = StringHelpers.FindValue(columns, "Architecture", ':', 0),
                                Description = StringHelpers.FindValue(columns, "Description", ':', 0),
                                InstallDate = StringHelpers.FindValue(columns, "Install Date", ':', 0),
                            };

                            if (!string.IsNullOrWhiteSpace(addSoftware.Name))
                                software.Add(addSoftware);
                        }
                        catch (Exception e)
                        {
                            _logging.LogToFile(e, $@"[WHILE HANDLING SOFTWARE NAME] on {_source.ServerName}:" + line + Environment.NewLine);
                        }
                    }

                    linuxScanResult.Software = software;
                    return;
                }

                result = ErrorCheck(_source.RunCommand("sh -c 'which dpkg-query > /dev/null && uname -s'", false).TrimEnd('\n'));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, ("which apt-get result: " + result));

                // The detection command prints uname -s only when dpkg-query is found on the path.
                if (result.StartsWith("Linux") && !result.Contains("not found"))
                {
                    // dpkg-query lists the installed packages, one line of seven tab-separated
                    // fields each (versions may hold colons).
                    result = ErrorCheck(_source.RunCommand(@"dpkg-query -W -f='${db:Status-Abbrev}\t${Package}\t${Version}\t${Architecture}\t${Installed-Size}\t${Maintainer}\t${binary:Summary}\n'", false));
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "apt-get -qq check: " + result);

                    var software = new List<LinuxSoftware>();
                    string[] lines = Regex.Split(result, "\n");
                    foreach (string line in lines)
                    {
                        string trimmedLine = line.Trim();
                        // The literal is lower-cased before the test, so only lines starting with
                        // "solaris_universal" in lower case are skipped.
                        if (string.IsNullOrWhiteSpace(trimmedLine) || trimmedLine.Trim().StartsWith("Solaris_Universal".ToLowerInvariant()))
                            continue;

                        try
                        {
                            // "ii \tpkg\t1.0-1\tamd64\t120\tmaint\tA tool" gives Name pkg, Version
                            // 1.0-1, Architecture amd64 and Description "A tool". The size and
                            // maintainer columns are not stored, and the status column is used
                            // only as the name when the name is blank.
                            var split = trimmedLine.Split('\t');
                            if (split.Length < 7)
                                continue;

                            // These fixed positions assume at least seven tab-separated fields,
                            // which the check above enforces.
                            const int version = 2;
                            const int name = 1;
                            const int architecture = 3;
                            const int description = 6;

                            var addSoftware = new LinuxSoftware()
                            {
                                Name = split[name],
                                Version = split[version],
                                Architecture = split[architecture],
                                Description = split[description]
                            };

                            if (string.IsNullOrWhiteSpace(addSoftware.Name))
                            {
                                addSoftware.Name = split[0];
                            }

                            if (!string.IsNullOrWhiteSpace(addSoftware.Name))
                            {
                                software.Add(addSoftware);
                            }
                        }
                        catch (Exception e)
                        {
                            _logging.LogToFile(e, $@"[WHILE HANDLING SOFTWARE NAME] on {_source.ServerName}:" + trimmedLine + Environment.NewLine);
                        }
                    }

                    linuxScanResult.Software = software;
                    return;
                }

                result = ErrorCheck(_source.RunCommand("sh -c '. <(uname -s)'", false).TrimEnd('\n'));
                _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "which emerge result: " + result);

                if (result.StartsWith("Linux") && !result.Contains("not found"))
                {
                    result = ErrorCheck(_source.RunCommand("solaris_universal", false));
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, "Detect Universal solaris: " + result);
                    var software = new List<LinuxSoftware>();
                    string[] lines = Regex.Split(result, "\n");
                    foreach (string line in lines)
                    {
                        string l = line.Trim();
                        if (l.StartsWith("Solaris_Universal".ToLowerInvariant()) ||
                            string.IsNullOrWhiteSpace(l))
                            continue;

                        try
                        {
                            // Lines are split into at most three parts, so the description keeps
                            // its inner spaces: "pkg 1.0 A small tool" gives Name pkg, Version 1.0
                            // and Description "A small tool". Lines with fewer than three parts
                            // are skipped.
                            string[] lineArray = l.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                            if (lineArray.Length < 3)
                                continue;

                            var addSoftware = new LinuxSoftware
                            {
                                Name = lineArray[0],
                                Version = lineArray[1],
                                Description = lineArray[2]
                            };

                            if (!string.IsNullOrWhiteSpace(addSoftware.Name))
                                software.Add(addSoftware);
                        }
                        catch (Exception e)
                        {
                            _logging.LogToFile(e, $@"[WHILE HANDLING SOFTWARE NAME] on {_source.ServerName}:" + l + Environment.NewLine);
                        }
                    }

                    linuxScanResult.Software = software;
                    return;
                }

                _logging.DBG(asset, "out of possible softwarescans");
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLowerInvariant().Contains("not found"))
                {
                    _logging.LogDebug(LogSection.LogLinuxSoftware.ToString(), asset, $@"[WHILE HANDLING SOFTWARE] on " + _source.ServerName + ": " + ex.Message);
                }
                else
                {
                    _logging.LogToFile(asset, ex, $@"[WHILE HANDLING SOFTWARE] on " + _source.ServerName);
                }
            }
        }

        /// <summary>
        /// Returns the whole seconds of /proc/uptime's first figure when positive. Otherwise it
        /// parses "uptime" output, and returns 0 when neither works.
        /// </summary>
        private long GetUptime(IAsset asset)
        {
            string result = string.Empty;
            try
            {
                result = ErrorCheck(_source.RunCommand("cat /proc/uptime", false)).Trim();

                // Only whole seconds count: "12345.67 54321.00" gives 12345. A zero, empty or
                // unparsable value falls through to the uptime command.
                if (long.TryParse(result.Split('.')[0], out long value) && value > 0)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                _logging.DBG(asset, ex, "[WHILE HANDLING UPTIME] on " + _source.ServerName + ": Could not get bootdelay: " + result);
            }

            try
            {
                result = ErrorCheck(_source.RunCommand("uptime", false));

                if (result.StartsWith("illegal option"))
                {
                    return 0;
                }

                string workingResult = result;
                // The text is sliced between " up " and a point four characters before ",  load
                // averages" (with two spaces). Trailing commas and spaces are trimmed, and the
                // rest goes to UptimeConverter.
                int firstUpTimeDelimiter = workingResult.IndexOf(" up ", StringComparison.Ordinal);
                int lastUpDateUserDelimiter = workingResult.IndexOf(",  load averages", StringComparison.Ordinal);


                // Returns 0 when either marker is missing, when Remove would get a negative index,
                // or when the slice would start at or after its end.
                if (firstUpTimeDelimiter < 0 || lastUpDateUserDelimiter < 4 || lastUpDateUserDelimiter - 4 <= firstUpTimeDelimiter + 3)
                {
                    return 0;
                }

                workingResult = workingResult.Remove(lastUpDateUserDelimiter - 4).TrimEnd(',', ' ');
                workingResult = workingResult.Substring(firstUpTimeDelimiter + 3).TrimStart(' ');
                return UptimeConverter.ConvertUptime(workingResult);
            }
            catch (Exception ex)
            {
                _logging.DBG(asset, ex, $@"[WHILE HANDLING UPTIME] on " + _source.ServerName + ": with result: " + result);
            }
            return 0;
        }

        /// <summary>
        /// Runs one table query and splits its output with the split regex. Every piece, including
        /// any text before the first match, becomes a new item from itemCreator and is filled by
        /// FillValues. Blank output gives an empty list, while an exception is logged and returns
        /// null, so callers can get null instead of a list.
        /// </summary>
        private List<SMBiosItem> ValuesToItems(SMBiosItemCreator itemCreator, string split, DmiType dmiType, string command, bool useSudo)
        {
            try
            {
                string output = _source.RunCommand(command + " -t " + (int)dmiType, useSudo);

                if (string.IsNullOrWhiteSpace(output))
                {
                    return new List<SMBiosItem>();
                }

                string[] lines = Regex.Split(output, split);
                var items = new List<SMBiosItem>();

                foreach (string line in lines)
                {
                    var item = itemCreator();

                    FillValues(line, item);
                    items.Add(item);
                }

                return items;
            }
            catch (Exception e)
            {
                _logging.LogToFile(e, $@"[WHILE HANDLING DMIDECODE TYPE ]" + dmiType);
                return null;
            }
        }

        /// <summary>
        /// Fills one item in place from a single table query. For the memory controller table, the
        /// fields typed MemoryModule and MemoryDevice are fetched by their own BiosName when still
        /// empty; lines starting with '#' are dropped and the rest are joined into one line. Errors
        /// are logged and leave the item partly filled.
        /// </summary>
        private void ValuesToItem(SMBiosItem item, DmiType type, string command, bool useSudo)
        {
            try {
   
                    string output = _source.RunCommand(command + " -t " + (int)type, useSudo);

                    if (!string.IsNullOrWhiteSpace(output)) {
                        FillValues(output, item);

                        if (type == DmiType.MemoryController) {
                            SMBiosField version = item.Values.FirstOrDefault(f => f.Type == DmiType.MemoryModule);
                            SMBiosField serial = item.Values.FirstOrDefault(f => f.Type == DmiType.MemoryDevice);

                            if (string.IsNullOrEmpty(version.Value)) {
                                string result = _source.RunCommand(command + " -t " + version.BiosName + " 2>/dev/null", useSudo);
                                version.Value =
                                    Regex.Replace(
                                        string.Join(" ",
                                            result.Split(new[] { Environment.NewLine },
                                                    StringSplitOptions.RemoveEmptyEntries)
                                                .Where(r => !r.TrimStart().StartsWith("#"))), "\n", string
                                            .Empty);
                            }

                            if (string.IsNullOrEmpty(serial.Value)) {
                                string result = _source.RunCommand(command + " -t " + serial.BiosName + " 2>/dev/null", useSudo);
                                serial.Value =
                                    Regex.Replace(
                                        string.Join(" ",
                                            result.Split(new[] { Environment.NewLine },
                                                    StringSplitOptions.RemoveEmptyEntries)
                                                .Where(r => !r.TrimStart().StartsWith("#"))), "\n", string
                                            .Empty);
                            }
                        }
                    }
               
            }
            catch (Exception e) {
                _logging.LogToFile(e, $@"[WHILE HANDLING DMIDECODE TYPE ]" + type);
            }
        }

        /// <summary>
        /// Returns the trimmed hostname output, or an empty string when the command throws.
        /// </summary>
        private string GetHostname()
        {
            try
            {
                return _source.RunCommand("hostname", false).Trim();
            }
            catch (Exception ex)
            {
                _logging.LogToFile(ex, "[REASON] Failed getting hostname.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Gathers "key: value" lines. A key line ending in ":" absorbs the following lines that
        /// have no colon. Each field then takes the first value under its item key, as dmidecode
        /// labels it; a "Record.Label" key reads the label only from output holding that record.
        /// </summary>
        public void FillValues(string text, IEnumerable<KeyValuePair<string, SMBiosField>> items)
        {
            string[] lines = text.Split('\n');
            var values = new List<string>();
            for (int i = 0; i < lines.Count(); i++)
            {
                string line = lines[i].Trim();
                // The header test uses the untrimmed line, so the line must end in the colon
                // itself. "Characteristics:" followed by "PCI is supported" and "BIOS is
                // upgradeable" gives "Characteristics: PCI is supported BIOS is upgradeable".
                if (lines[i].EndsWith(":"))
                {
                    i++;
                    var subValues = new List<string>();
                    while (i < lines.Count() && !lines[i].Contains(":"))
                    {
                        subValues.Add(lines[i].Trim());
                        i++;
                    }
                    line = line + " " + string.Join(" ", subValues);
                }

                if (line.Contains(":"))
                {
                    values.Add(line);
                }
            }

            foreach (KeyValuePair<string, SMBiosField> item in items)
            {
                // For a plain key, dot is -1, so Substring(0) keeps the whole key and the record
                // test passes. For "Memory Device.Size" the output must contain a line reading
                // "Memory Device", and "Size" is then looked up; otherwise the field is set to
                // empty.
                int dot = item.Key.IndexOf('.');
                bool inRecord = dot < 0 || lines.Any(l => l.Trim() == item.Key.Remove(dot));
                item.Value.Value = inRecord ? StringHelpers.FindValue(values, item.Key.Substring(dot + 1), ':', 0) : string.Empty;
            }
        }

        /// <summary>
        /// Cuts the text at its first '#' and trims it: "Version 1.0 # note" becomes "Version 1.0".
        /// Text without '#' is only trimmed.
        /// </summary>
        public string DeleteUnneededText(string text)
        {
            if (text.Contains("#"))
            {
                text = text.Remove(text.IndexOf("#"));
            }
            return text.Trim();
        }
    }
}
