/*
 * An enumerable sequence that is added to at either end, read at the front, and removed from by
 * item.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.Collections.Chains
{
    public interface IChain<T> : IEnumerable<T>
    {
        T GetFirst();
        void AddFirst(T obj);
        void AddLast(T obj);
        void Remove(T obj);
    }
}
