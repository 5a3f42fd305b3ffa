/*
 * A keyed priority collection; Pop and Peek return nullable pairs, while the Value methods return
 * bare values.
 */
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.Collections
{
    public interface Heap<K,V>
    {
        void Add(K key, V value);
        V PeekValue();
        V PopValue();
        KeyValuePair<K, V>? Pop();
        KeyValuePair<K, V>? Peek();
    }
}
