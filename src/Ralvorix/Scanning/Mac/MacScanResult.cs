/*
 * Collects the output of one Mac scan as public fields, one per information section. Single
 * objects hold one-per-machine data and lists hold repeated items. Uptime, IP address, errors and
 * MAC addresses, which the mapper reads, come from the ComputerScanResult base.
 */
using Ralvorix.Scanning.Mac.Model;
using Ralvorix.Service.Utilities.BaseClasses;
using System.Collections.Generic;

namespace Ralvorix.Scanning.Mac
{
    public class MacScanResult : ComputerScanResult
    {
        /// <summary>
        /// No field here is initialised, so each stays null until assigned; the mapper checks this
        /// one and the hardware overview before reading them.
        /// </summary>
        public MacOsInfo MacOSInfo;
        public List<MacApplication> MacApplicationList;
        public List<MacExtension> MacExtensionList;
        public List<MacFramework> MacFrameworkList;
        public List<MacStartupItem> MacStartupItemList;
        public List<MacPrefPane> MacPrefPaneList;
        public List<MacPrinterSoftware> MacPrinterSoftwareList;
        public MacHardwareOverview MacHwOverview;
        public List<MacAudio> MacAudio;
        public List<MacPrinter> MacPrinters;
        public List<MacDiscBurning> MacDiscBurning;
        public MacDiagnostics MacDiagnostics;
        public List<MacBluetooth> MacBluetooth;
        public List<MacCardReader> MacCardReaders;
        public List<MacComponent> MacComponents;
        public List<MacMemory> MacMemories;
        public List<MacDisplayDataType> MacDisplays;
        public List<MacFireWire> MacFireWires;
        public List<MacParallelAta> MacParallelATA;
        public List<MacSerialAta> MacSerialATA;
        public List<MacUsb> MacUSBList;
        public MacPower MacPower;
        public List<MacNetwork> MacNetworks;
        public List<MacModem> MacModems;
        public List<MacNetworkVolume> MacNetworkVolumes;
        public List<MacHardDisk> MacHardDisks;
    }
}
