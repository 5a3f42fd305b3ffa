/*
 * Keeps an ordered list without duplicates. AddFirst moves an existing item to the front, while
 * AddLast leaves an existing item where it is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.Collections.Chains
{
    public class OrderedSetChain<T> : IChain<T>
    {
        private readonly List<T> _items = new List<T>();

        public T GetFirst()
        {
            return _items.FirstOrDefault();
        }

        /// <summary>
        /// Example: with [a, b, c], AddFirst(c) removes c and reinserts it at the front, giving [c,
        /// a, b].
        /// </summary>
        public void AddFirst(T obj)
        {
            if (_items.Contains(obj))
            {
                _items.Remove(obj);
            }
            _items.Insert(0, obj);
        }

        /// <summary>
        /// Example: with [a, b, c], AddLast(a) changes nothing.
        /// </summary>
        public void AddLast(T obj)
        {
            if (!_items.Contains(obj))
            {
                _items.Add(obj);
            }
        }

        public void Remove(T obj)
        {
            if (obj != null)
            {
                _items.Remove(obj);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
