/*
 * A single check: whether a trial license is allowed.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface ITrialLicenseAllowedPermission
    {
        bool IsTrialLicenseAllowed();
    }
}
