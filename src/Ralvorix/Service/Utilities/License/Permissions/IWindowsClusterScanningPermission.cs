/*
 * A single check: whether Windows cluster scanning is allowed.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface IWindowsClusterScanningPermission
    {
        bool IsWindowsClusterScanningAllowed();
    }
}
