/*
 * Lazy projection that passes each source item to selector along with a running long index
 * starting at offset.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    internal sealed class IndexedSelectEnumerable<T0, T1> : IEnumerable<T1>
    {
        public IndexedSelectEnumerable(IEnumerable<T0> source, long offset, Func<long, T0, T1> selector)
        {
            this.source = source;
            this.offset = offset;
            this.selector = selector;
        }

        public IEnumerator<T1> GetEnumerator()
        {
            // The counter is local, so every enumeration restarts at offset and enumerates the
            // source again.
            long index = offset;
            foreach (T0 item in source)
            {
                yield return selector(index++, item);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IEnumerable<T0> source;
        private long offset;
        private readonly Func<long, T0, T1> selector;
    }
}
