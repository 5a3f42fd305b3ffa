/*
 * A single check: whether an asset limit is exceeded.
 */
namespace Ralvorix.Service.Utilities.License.Permissions
{
    public interface IAssetLimit
    {
        bool IsOverAssetLimit();
    }
}
