/*
 * Replaces a value by its mapped value when the value is a key in the dictionary, and passes every
 * other value through unchanged.
 */
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.Converters
{
    public class DictionaryConverter<T> : IConverter<T>
    {
        private readonly Dictionary<T, T> dictionaryConv;

        public DictionaryConverter(Dictionary<T, T> dict)
        {
            // Keeps a reference to the caller's dictionary, so later changes to it change the
            // mapping.
            this.dictionaryConv = dict;
        }

        public DictionaryConverter(T from, T to): this(new Dictionary<T,T> { {from, to} })
        {}

        public T Convert(T obj)
        {
            T result;
            // A null key makes Dictionary.TryGetValue throw ArgumentNullException.
            if (dictionaryConv.TryGetValue(obj, out result))
            {
                return result;
            }
            return obj;
        }
    }
}
