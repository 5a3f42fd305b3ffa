/*
 * Pairs items from two sequences by position into tuples, stopping as soon as either sequence runs
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    public class ZipImplementation<TLeft, TRight> : IEnumerable<Tuple<TLeft, TRight>>
    {
        private readonly IEnumerable<TLeft> leftSequence;
        private readonly IEnumerable<TRight> rightSequence;

        public ZipImplementation(IEnumerable<TLeft> leftSequence, IEnumerable<TRight> rightSequence)
        {
            this.leftSequence = leftSequence;
            this.rightSequence = rightSequence;
        }

        public IEnumerator<Tuple<TLeft, TRight>> GetEnumerator()
        {
            // Both enumerators are disposed even when the caller stops enumerating early.
            using (var left = leftSequence.GetEnumerator())
            using (var right = rightSequence.GetEnumerator())
            {
                // The left sequence is advanced first, so once it is exhausted the right one is
                // not advanced again; 1, 2, 3 with a, b gives (1, a) and (2, b).
                while (left.MoveNext() && right.MoveNext())
                {
                    yield return new Tuple<TLeft, TRight>(left.Current, right.Current);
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
