using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// Extension to "where ... key in ... " type of querry, allows for arbitrary comparer and extended interface in future
    /// </summary>
    /// <typeparam name="TKey">The key type to perform comparison on</typeparam>
    /// <typeparam name="TValue">The type of value whos key to compare</typeparam>
    public interface IWhereKeyWithKey<TKey, TValue>
    {
        /// <summary>
        /// Perform "in" type of querry, similar to SQL's where ... in (list) string
        /// </summary>
        /// <param name="rightList">List of possible keys to query by</param>
        /// <returns>Set of items whos key is present in given list</returns>
        IEnumerable<TValue> In(IEnumerable<TKey> rightList);

        /// <summary>
        /// Perform "not in" type of querry, similar to SQL's where ... not in (list) string
        /// </summary>
        /// <param name="rightList">List of possible keys to query by</param>
        /// <returns>Set of items whos key is not present in given list</returns>
        IEnumerable<TValue> NotIn(IEnumerable<TKey> rightList);
    }
}
