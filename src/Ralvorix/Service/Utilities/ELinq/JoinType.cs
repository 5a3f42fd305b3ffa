using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities.ELinq
{
    /// <summary>
    /// How a fluent join pairs its items: SQL style, every left item with every right item of an equal
    /// key, null keys matching nothing.
    /// </summary>
    public class JoinType
    {
        public IEnumerable<Tuple<T0, T1>> CreateJoin<T0, T1, TKey>(IEnumerable<T0> left, IEnumerable<T1> right, Func<T0, TKey> leftKey, Func<T1, TKey> rightKey)
        {
            var rightByKey = right.Where(r => rightKey(r) != null).ToLookup(rightKey);
            foreach (var l in left)
            {
                var key = leftKey(l);
                if (key == null)
                    continue;
                foreach (var r in rightByKey[key])
                    yield return Tuple.Create(l, r);
            }
        }
    }
}
