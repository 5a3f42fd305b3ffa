/*
 * Holds the parsed hardware and software details from a Linux scan, which LinuxScanMapper copies
 * onto an asset.
 */
using System.Collections.Generic;
using Ralvorix.Scanning.Linux.Model;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Scanning.Linux
{
    /// <summary>
    /// Holds the result of scanning a Linux computer.
    /// </summary>
    public partial class LinuxScanResult : ComputerScanResult
    {
        public bool DmidecodeNotInstalled;
        /// <summary>
        /// Unlike the other fields, this has no initial value, so it stays null until set. The
        /// mapper checks it for null.
        /// </summary>
        public LinuxSMBiosInfo SmBiosInfo;
        public LinuxSystemInfo SystemInfo = new LinuxSystemInfo();
        /// <summary>
        /// The lists start empty, so code can iterate over them without null checks.
        /// </summary>
        public List<LinuxPciCard> GraphicsCards = new List<LinuxPciCard>();
        public List<LinuxPciCard> PciCards = new List<LinuxPciCard>();
        public List<LinuxSoundCard> SoundCards = new List<LinuxSoundCard>();
        public List<LinuxNetworkDetection> NetworkDetection = new List<LinuxNetworkDetection>();
        public List<LinuxHardDisk> HardDisks = new List<LinuxHardDisk>();
        public List<LinuxOpticalDrive> OpticalDrives = new List<LinuxOpticalDrive>();
        public List<LinuxVolume> Volumes = new List<LinuxVolume>();
        public List<LinuxSoftware> Software = new List<LinuxSoftware>();

        public LinuxScanResult()
        {
        }
    }
}
