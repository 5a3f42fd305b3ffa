/*
 * A license combines the deployment, SQL Server scanning, asset limit, scan-server limit, run and
 * cluster scanning checks, plus feature access; the trial permission is not among them.
 */
using Ralvorix.Service.Utilities.License.Permissions;

namespace Ralvorix.Service.Utilities.License
{
    public interface ILicense : IDeploymentPermission, ISqlServerScanningPermission,
                                IAssetLimit, IScanserverLimit, IRunRalvorixPermission, IWindowsClusterScanningPermission
    {
        bool HasAccessToFeatures();
    }
}
