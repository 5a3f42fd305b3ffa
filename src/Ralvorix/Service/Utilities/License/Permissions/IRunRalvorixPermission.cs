/*
 * A single license check: whether running is allowed at all.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface IRunRalvorixPermission
    {
        bool IsAllowedToRunRalvorix();
    }
}
