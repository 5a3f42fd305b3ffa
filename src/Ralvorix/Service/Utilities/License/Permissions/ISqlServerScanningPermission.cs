/*
 * A single check: whether SQL Server scanning is allowed.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface ISqlServerScanningPermission
    {
        bool IsSqlServerScanningAllowed();
    }
}
