using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// A key with the items gathered under it, in the order they were added.
    /// </summary>
    public class Grouping<TKey, TValue> : IGrouping<TKey, TValue>
    {
        private readonly List<TValue> _items = new List<TValue>();

        public Grouping(TKey key)
        {
            Key = key;
        }

        public TKey Key { get; }

        public void Add(TValue item)
        {
            _items.Add(item);
        }

        public IEnumerator<TValue> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
