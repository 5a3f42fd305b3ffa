/*
 * Breaks a sequence into parts at each item the comparer matches to the separator. The separators
 * themselves are dropped, and an empty part is never yielded.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    public class SplitImplementation<T> : IEnumerable<IEnumerable<T>>
    {
        private readonly T separator;
        private readonly IEqualityComparer<T> comparer;
        private readonly IEnumerable<T> collection;

        public SplitImplementation(IEnumerable<T> collection, T separator, IEqualityComparer<T> comparer)
        {
            this.collection = collection;
            this.separator = separator;
            this.comparer = comparer;
        }

        public IEnumerator<IEnumerable<T>> GetEnumerator()
        {
            List<T> results = new List<T>();

            foreach (T item in collection)
            {
                // The comparer is called for every item, so it must not be null; for 1, 0, 0, 2,
                // 3, 0 with separator 0 the parts are [1] and [2, 3].
                if (comparer.Equals(item, separator))
                {
                    // split into parts if the part has atleast one item
                    if (results.Count > 0)
                    {
                        yield return results;
                        // A fresh list is started so that later items do not change the part
                        // already handed out.
                        results = new List<T>();
                    }
                    continue;
                }

                results.Add(item);
            }

            // return the last split if it is not empty
            if (results.Count > 0)
            {
                yield return results;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var enumerator = GetEnumerator();
            return enumerator;
        }
    }
}
