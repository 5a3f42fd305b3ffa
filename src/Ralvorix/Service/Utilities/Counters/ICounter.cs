/*
 * Anything that reports a count as an int.
 */
namespace Ralvorix.Service.Utilities.Counters
{
    public interface ICounter
    {
        int Count();
    }
}
