/*
 * Holds the left and right sequences, the left key selector and the join kind until the right key
 * selector arrives.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.ELinq
{
    internal struct PartialJoinWithLeftKey<T0, T1, T2> : IPartialJoinWithLeftKey<T0, T1, T2>
    {
        public PartialJoinWithLeftKey(IEnumerable<T0> left, IEnumerable<T1> right, Func<T0, T2> leftKey, JoinType joinType)
        {
            this.left = left;
            this.right = right;
            this.leftKey = leftKey;
            this.joinType = joinType;
        }
        /// <summary>
        /// Overloads Equals with a key selector rather than overriding object.Equals; all parts go
        /// to joinType.CreateJoin, which builds the pairs.
        /// </summary>
        public IEnumerable<Tuple<T0, T1>> Equals(Func<T1, T2> rightKey)
        {
            return this.joinType.CreateJoin(left, right, leftKey, rightKey);
        }
        private readonly IEnumerable<T0> left;
        private readonly IEnumerable<T1> right;
        private readonly Func<T0, T2> leftKey;
        private readonly JoinType joinType;
    }
}
