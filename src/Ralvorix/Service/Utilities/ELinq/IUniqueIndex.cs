namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// A read-only interface for index of unique values. Can be used to find unique value with a matching key.
    /// </summary>
    /// <typeparam name="TKey">Type of key used for matching</typeparam>
    /// <typeparam name="TValue">Type of value to return</typeparam>
    public interface IUniqueIndex<TKey, TValue>
    {
        /// <summary>
        /// Finds first value matching the supplied key
        /// </summary>
        /// <param name="key">Key used for matching</param>
        /// <returns>Found value or default(TValue) if none found</returns>
        TValue Find(TKey key);

        /// <summary>
        /// Finds first value matching the supplied key
        /// </summary>
        /// <param name="key">Key used for matching</param>
        /// <returns>Found value or default(TValue) if none found</returns>
        TValue this[TKey key] { get; }

        /// <summary>
        /// Checks if given key exists in index
        /// </summary>
        /// <param name="key">Key to check for</param>
        /// <returns>True iff at least one item in index has that key</returns>
        bool Contains(TKey key);

        /// <summary>
        /// Attempts to find first value matching the supplied key
        /// </summary>
        /// <param name="key">Key used for matching</param>
        /// <param name="item">Resulting value, default(TValue) if none found</param>
        /// <returns>True iff a matching item was in index</returns>
        bool TryGetValue(TKey key, out TValue item);
    }
}
