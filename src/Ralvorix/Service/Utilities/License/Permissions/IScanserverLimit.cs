/*
 * Scan-server limit: whether it is exceeded, and its value as an int.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface IScanserverLimit
    {
        bool IsOverScanServerLimit();
        int GetScanServerLimit();
    }
}
