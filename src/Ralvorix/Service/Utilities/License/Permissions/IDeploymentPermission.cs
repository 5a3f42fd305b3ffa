/*
 * A single check: whether deployment is allowed.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface IDeploymentPermission
    {
        bool IsDeploymentAllowed();
    }
}
