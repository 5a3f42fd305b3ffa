// Stand-in for a result type of the scanning service (not in the tree), used only by the WPF test harness's
// ScanManager: an empty data class.
namespace Ralvorix.Service.Domain.vCenter
{
    public class VCenter
    {
    }
}
