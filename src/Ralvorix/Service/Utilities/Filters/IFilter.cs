/*
 * A predicate on T; it is contravariant, so a filter for a base type serves derived types.
 */
namespace Ralvorix.Service.Utilities.Filters
{
    public interface IFilter<in T>
    {
        bool IsMatch(T obj);
    }
}
