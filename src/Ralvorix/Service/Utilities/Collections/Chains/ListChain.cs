/*
 * Keeps items in a plain list in insertion order and allows duplicates. AddFirst inserts at index
 * 0, which shifts every other item along by one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.Collections.Chains
{
    public class ListChain<T> : IChain<T>
    {
        private readonly List<T> _items = new List<T>();

        public T GetFirst()
        {
            // Returns default(T) when the chain is empty.
            return _items.FirstOrDefault();
        }

        public void AddFirst(T obj)
        {
            _items.Insert(0, obj);
        }

        public void AddLast(T obj)
        {
            _items.Add(obj);
        }

        /// <summary>
        /// Removes only the first equal item. Null is ignored.
        /// </summary>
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
