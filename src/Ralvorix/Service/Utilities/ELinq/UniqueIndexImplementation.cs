/*
 * Builds a lookup from a list in which every key, including null, may occur at most once, and
 * answers each key with its selected value. Non-null keys live in a Dictionary, which cannot hold
 * a null key. The value for the null key is therefore kept in a separate list of at most one
 * entry, and every lookup method first branches on whether the key is null.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    public class UniqueIndexImplementation<TListItem, TKey, TValue> : IUniqueIndex<TKey, TValue>
    {
        protected Dictionary<TKey, TValue> _dict;
        protected List<TValue> _itemWithNullKey;

        public UniqueIndexImplementation(IEnumerable<TListItem> list, Func<TListItem, TKey> keyFunc, Func<TListItem, TValue> valueSelector)
        {
            _dict = new Dictionary<TKey, TValue>();
            _itemWithNullKey = new List<TValue>();
            list.ForEach(x => AddElement(keyFunc(x), valueSelector(x)));
        }

        protected void AddElement(TKey key, TValue v)
        {
            bool keyNull = key == null;
            if (keyNull)
            {
                if (_itemWithNullKey.Count > 0)
                {
                    throw new ArgumentException("More than one item found containing null key");
                }
                _itemWithNullKey.Add(v);
            }
            else
            {
                // A repeated non-null key makes Dictionary.Add throw ArgumentException, matching
                // the duplicate-null case above, so construction fails on any duplicate key.
                _dict.Add(key, v);
            }
        }

        public TValue Find(TKey key)
        {
            bool keyNull = key == null;
            TValue item;
            if (keyNull)
            {
                item = _itemWithNullKey.FirstOrThrow(() => new KeyNotFoundException());
            }
            else
            {
                // A missing non-null key throws KeyNotFoundException from the Dictionary indexer,
                // the same exception the null branch supplies.
                item = _dict[key];
            }

            return item;
        }

        public TValue this[TKey key]
        {
            get
            {
                return Find(key);
            }
        }

        public bool Contains(TKey key)
        {
            bool keyNull = key == null;
            return keyNull ? _itemWithNullKey.Count > 0 : _dict.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue item)
        {
            if (key == null)
            {
                item = _itemWithNullKey.Count > 0 ? _itemWithNullKey[0] : default(TValue);
                return _itemWithNullKey.Count > 0;
            }

            return _dict.TryGetValue(key, out item);
        }
    }
}
