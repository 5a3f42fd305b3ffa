/*
 * Declares one call that scans a computer and returns its result as an IComputerScan.
 */
namespace Ralvorix.Echo.Client.IBL
{
    public interface IComputerScanReader
    {
        IComputerScan ScanComputer();
    }
}
