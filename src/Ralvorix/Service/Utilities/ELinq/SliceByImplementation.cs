/*
 * Splits a sequence into runs of consecutive elements whose keys are equal and yields one group
 * per run. Equal keys separated by a different key therefore land in separate groups instead of
 * being merged, and an empty source yields no groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.ELinq
{
    public class SliceByImplementation<TKey, TValue> : IEnumerable<IGrouping<TKey, TValue>>
    {
        private readonly IEnumerable<TValue> collection;
        private readonly Func<TValue, TKey> keyFunc;

        public SliceByImplementation(IEnumerable<TValue> elements, Func<TValue, TKey> keyFunc)
        {
            this.collection = elements;
            this.keyFunc = keyFunc;
        }

        public IEnumerator<IGrouping<TKey, TValue>> GetEnumerator()
        {
            // The source is enumerated up to three times (Any, First, then Skip(1)), so it must
            // produce the same elements each time.
            bool any = collection.Any();
            
            if (any)
            {
                TValue firstElement = collection.First();
                TKey currentKey = keyFunc(firstElement);
                Grouping<TKey, TValue> currentGroup = new Grouping<TKey, TValue>(currentKey);
                currentGroup.Add(firstElement);

                foreach (TValue element in collection.Skip(1))
                {
                    TKey elementKey = keyFunc(element);

                    // Keys compare with object.Equals, so two null keys count as equal; for keys
                    // A, A, B, A the groups are [A, A], [B], [A].
                    if (!object.Equals(elementKey, currentKey))
                    {
                        yield return currentGroup;
                        currentGroup = new Grouping<TKey, TValue>(elementKey);
                        currentKey = elementKey;
                    }

                    currentGroup.Add(element);
                }

                // return last group
                yield return currentGroup;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var enumerator = GetEnumerator();
            return enumerator;
        }
    }
}
