/*
 * Base for ranges that enumerate themselves: enumeration begins at Start and keeps applying the
 * subclass's Next for as long as the subclass's Contains accepts the current value. Those two
 * overrides alone decide both the step size and the stopping point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Service.Utilities.ELinq
{
    public abstract class RangeBase<T> : IEnumerable<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T end;

        protected RangeBase(T start, T end)
        {
            Start = start;
            End = end;
        }

        protected abstract T Next(T current);

        public abstract bool Contains(T item);

        public T Start
        {
            get
            {
                return start;
            }

            set
            {
                start = value;
            }
        }

        public T End
        {
            get
            {
                return end;
            }

            set
            {
                end = value;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Contains is checked before every yield, including the first, so if Start itself
            // fails Contains the range yields nothing.
            for (T count = Start; Contains(count); count = Next(count))
            {
                yield return count;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator enumerator = GetEnumerator();
            return enumerator;
        }
    }
}
