using Ralvorix.Service.Utilities.BaseClasses;
using Ralvorix.Service.Utilities.DataSource;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    /// <summary>
    /// Scans the computer the agent runs on, reading through the given data source.
    /// </summary>
    public interface IInventoryComputer
    {
        IComputerScanResult ScanComputer(DataSource dataSource, bool debugLogging = false);
    }
}
