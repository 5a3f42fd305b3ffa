using System;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// Partial join that already knows its left key selector; completes the join by the right key selector.
    /// </summary>
    /// <typeparam name="TLeft">Type of left items</typeparam>
    /// <typeparam name="TRight">Type of right items</typeparam>
    /// <typeparam name="TKey">Type of key used for matching</typeparam>
    public interface IPartialJoinWithLeftKey<TLeft, TRight, TKey>
    {
        /// <summary>
        /// Completes the join by matching left keys with the keys selected from right items
        /// </summary>
        /// <param name="rightKeyFunc">Selector of key from right items</param>
        /// <returns>Pairs of matching left and right items</returns>
        IEnumerable<Tuple<TLeft, TRight>> Equals(Func<TRight, TKey> rightKeyFunc);
    }
}
