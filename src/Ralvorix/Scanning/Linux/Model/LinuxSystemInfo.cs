/*
 * Gathers system-wide facts for one machine in a single object: manufacturer, memory, CPU count
 * and name, host name, kernel name, release and version, hardware and processor types, operating
 * system, OS release, model, serial, SKU and firmware. Every property is a direct get/set over a
 * private field. CpuCount is the only int; every other value is kept as unparsed text. Several
 * properties have names that differ from their fields, so a search for one name can miss the
 * other.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Linux.Model {

    public class LinuxSystemInfo {
        /// <summary>
        /// All backing fields are hidden from the debugger, so each value shows once, under its
        /// property name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pcManufacturer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _totalRam;
        /// <summary>
        /// Because this is an int, it reads 0 rather than null until set, so a zero cannot be told
        /// apart from a count that was never filled in.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cpuCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _cpuName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _networkHostName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _kernelName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _kernelRelease;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _kernelVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _machineHardwareName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _processorType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _hardwarePlatform;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _systemInfo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _osRelease;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _model;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _serial;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _skuNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _firmware;

        public string PCManufacturer {
            get { return _pcManufacturer; }
            set { _pcManufacturer = value; }
        }

        /// <summary>
        /// TotalMemory is backed by _totalRam. The value is text, so its units stay whatever the
        /// setter supplied.
        /// </summary>
        public string TotalMemory {
            get { return _totalRam; }
            set { _totalRam = value; }
        }

        public int CpuCount {
            get { return _cpuCount; }
            set { _cpuCount = value; }
        }

        public string CpuName {
            get { return _cpuName; }
            set { _cpuName = value; }
        }

        /// <summary>
        /// NetworkNodeHostname reads and writes _networkHostName.
        /// </summary>
        public string NetworkNodeHostname {
            get { return _networkHostName; }
            set { _networkHostName = value; }
        }

        /// <summary>
        /// The three kernel properties are independent strings; nothing keeps them consistent with
        /// each other or with OSRelease.
        /// </summary>
        public string KernelName {
            get { return _kernelName; }
            set { _kernelName = value; }
        }

        public string KernelRelease {
            get { return _kernelRelease; }
            set { _kernelRelease = value; }
        }

        public string KernelVersion {
            get { return _kernelVersion; }
            set { _kernelVersion = value; }
        }

        public string MachineHardwareName {
            get { return _machineHardwareName; }
            set { _machineHardwareName = value; }
        }

        public string ProcessorType {
            get { return _processorType; }
            set { _processorType = value; }
        }

        public string HardwarePlatform {
            get { return _hardwarePlatform; }
            set { _hardwarePlatform = value; }
        }

        /// <summary>
        /// OperatingSystem is stored in _systemInfo, despite the different name.
        /// </summary>
        public string OperatingSystem {
            get { return _systemInfo; }
            set { _systemInfo = value; }
        }

        public string OSRelease {
            get { return _osRelease; }
            set { _osRelease = value; }
        }

        public string Model {
            get { return _model; }
            set { _model = value; }
        }

        public string Serial {
            get { return _serial; }
            set { _serial = value; }
        }

        /// <summary>
        /// SystemSku is stored in _skuNumber.
        /// </summary>
        public string SystemSku {
            get { return _skuNumber; }
            set { _skuNumber = value; }
        }

        public string Firmware {
            get { return _firmware; }
            set { _firmware = value; }
        }
    }
}
