using System;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// Partial join that already knows its right list; continues by the left key selector.
    /// </summary>
    /// <typeparam name="TLeft">Type of left items</typeparam>
    /// <typeparam name="TRight">Type of right items</typeparam>
    public interface IPartialJoinWithRightList<TLeft, TRight>
    {
        /// <summary>
        /// Supplies the key selector for left items
        /// </summary>
        /// <typeparam name="TKey">Type of key used for matching</typeparam>
        /// <param name="leftKeyFunc">Selector of key from left items</param>
        /// <returns>Partial join waiting for the right key selector</returns>
        IPartialJoinWithLeftKey<TLeft, TRight, TKey> On<TKey>(Func<TLeft, TKey> leftKeyFunc);
    }
}
