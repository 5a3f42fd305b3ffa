/*
 * A cached item exposing a comparable key ID; K is covariant through out.
 */
using System;

namespace Ralvorix.Service.Utilities.Caching
{
    public interface ICachedData<out K> where K : IComparable<K>
    {
        K ID { get; }
    }
}
