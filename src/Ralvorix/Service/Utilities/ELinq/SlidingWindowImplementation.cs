/*
 * Yields every run of subsetSize consecutive items as a separate list, moving forward one item at
 * a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    public class SlidingWindowImplementation<T> : IEnumerable<IEnumerable<T>>
    {
        private readonly IEnumerable<T> items;
        private readonly int subsetSize;

        public SlidingWindowImplementation(IEnumerable<T> list, int subsetSize)
        {
            if (subsetSize <= 0)
            {
                throw new ArgumentOutOfRangeException("subsetSize");
            }

            this.items = list;
            this.subsetSize = subsetSize;
        }

        public IEnumerator<IEnumerable<T>> GetEnumerator()
        {
            List<T> subset = new List<T>(subsetSize);
            foreach (T item in items)
            {
                subset.Add(item);

                // For items 1, 2, 3, 4 and size 3 this yields [1, 2, 3] and [2, 3, 4]; fewer items
                // than subsetSize yield nothing.
                if (subset.Count == subsetSize)
                {
                    // A copy is yielded because the buffer is shifted right after, which would
                    // otherwise change a window the caller already holds.
                    yield return new List<T>(subset);
                    subset.RemoveAt(0);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var enumerator = GetEnumerator();
            return enumerator;
        }
    }
}
