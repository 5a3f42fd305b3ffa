using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// A read-only interface for index of non-unique values. Can be used to find a group of values with matching key.
    /// </summary>
    /// <typeparam name="TKey">Type of key used for matching</typeparam>
    /// <typeparam name="TValue">Type of value to return</typeparam>
    public interface IIndex<TKey, TValue>
    {
        /// <summary>
        /// Finds all values matching the supplied key
        /// </summary>
        /// <param name="key">Key used for matching</param>
        /// <returns>Set of found values, empty set if none found</returns>
        IEnumerable<TValue> Find(TKey key);

        /// <summary>
        /// Finds all values matching the supplied key
        /// </summary>
        /// <param name="key">Key used for matching</param>
        /// <returns>Set of found values, empty set if none found</returns>
        IEnumerable<TValue> this[TKey key] { get; }

        /// <summary>
        /// Checks if given key exists in index
        /// </summary>
        /// <param name="key">Key to check for</param>
        /// <returns>True iff at least one item in index has that key</returns>
        bool Contains(TKey key);
    }
}
