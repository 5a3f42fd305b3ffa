/*
 * Triggers a garbage collection on demand.
 */
namespace Ralvorix.Scanning
{
    public interface IMemoryHelper
    {
        void ForceGarbageCollector();
    }
}
