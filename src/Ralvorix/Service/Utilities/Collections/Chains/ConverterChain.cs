/*
 * Wraps another chain, or a new ListChain when none is given, and passes each added item through a
 * converter before storing it. Reads, enumeration and removal go straight to the wrapped chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ralvorix.Service.Utilities.Converters;

namespace Ralvorix.Service.Utilities.Collections.Chains
{
    public class ConverterChain<T> : IChain<T>
    {
        private readonly IChain<T> _chain;
        private readonly IConverter<T> _filter;

        public ConverterChain(IConverter<T> converter, IChain<T> chain = null)
        {
            _chain = chain ?? new ListChain<T>();
            _filter = converter;
        }

        public T GetFirst()
        {
            return _chain.GetFirst();
        }

        public void AddFirst(T obj)
        {
            obj = _filter.Convert(obj);
            _chain.AddFirst(obj);
        }

        public void AddLast(T obj)
        {
            obj = _filter.Convert(obj);
            _chain.AddLast(obj);
        }

        /// <summary>
        /// Remove does not convert its argument, so the caller must pass the stored, already
        /// converted value for it to match. Null is ignored.
        /// </summary>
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
