/*
 * Wraps another chain, or a new ListChain when none is given, and screens items as they are added.
 * Reads, removal and enumeration go straight to the wrapped chain.
 */
using System.Collections;
using System.Collections.Generic;

using Ralvorix.Service.Utilities.Filters;

namespace Ralvorix.Service.Utilities.Collections.Chains
{
    public class FilteredChain<T> : IChain<T>
    {
        private readonly IChain<T> _chain;
        private readonly IFilter<T> _filter;

        public FilteredChain(IFilter<T> filter, IChain<T> chain = null)
        {
            _chain = chain ?? new ListChain<T>();
            _filter = filter;
        }

        public T GetFirst()
        {
            return _chain.GetFirst();
        }

        /// <summary>
        /// An item the filter matches is rejected, so the filter names what to exclude. For
        /// example, with a filter that matches null, AddFirst(null) stores nothing.
        /// </summary>
        public void AddFirst(T obj)
        {
            if (_filter.IsMatch(obj))
            {
                return;
            }
            _chain.AddFirst(obj);
        }

        /// <summary>
        /// Same exclusion rule as AddFirst, but a kept item goes to the end.
        /// </summary>
        public void AddLast(T obj)
        {
            if (_filter.IsMatch(obj))
            {
                return;
            }
            _chain.AddLast(obj);
        }

        public void Remove(T obj)
        {
            if (obj != null)
            {
                _chain.Remove(obj);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _chain.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
