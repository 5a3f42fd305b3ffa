/*
 * A single check: whether some limit is exceeded.
 */
namespace Ralvorix.Service.Utilities.Limits
{
    public interface ILimit
    {
        bool IsOverLimit();
    }
}
