using Ralvorix.Echo.Client.BL.OsDetection;
using Ralvorix.Echo.Client.BL.Scanning;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.BL
{
    /// <summary>
    /// Factory class for getting IInventoryComputer for the detected operating system
    /// </summary>
    public class InventoryFactory
    {
        /// <summary>
        /// Gets the <see cref="IInventoryComputer"/> matching the operating system of this machine
        /// </summary>
        /// <param name="configSettings">The configSettings object containing initialization data.</param>
        /// <param name="debugLogging">True when the debug logging is turned on</param>
        /// <returns>The <see cref="IInventoryComputer"/> </returns>
        public IInventoryComputer GetInventoryComputer(IConfigSettings configSettings,bool debugLogging)
        {
            // Detection runs on every call. Windows is the only branch that scans up front, and it
            // passes that WMI scan into the computer.
            OperatingSystemDetector osDetector = new OperatingSystemDetector();
            OperatingSystemVersion vistionOs = osDetector.GetOperatingSystem();
            if (vistionOs.Os == OperatingSystemFamily.Windows)
            {
                ComputerScanReader scanReader = new ComputerScanReader();
                // The "as" cast yields null when the scan result is not a WindowsScan.
                return new WindowsInventoryComputer(scanReader.ScanComputer() as WindowsScan, configSettings);
            }
            if (vistionOs.Os == OperatingSystemFamily.Linux)
            {
                return new LinuxInventoryComputer();
            }
            if (vistionOs.Os == OperatingSystemFamily.Mac)
            {
                return new MacInventoryComputer();
            }
            Log.Error("Unsupported operating system");
            // Callers get null for an unrecognised platform and must check for it.
            return null;
        }
    }
}
