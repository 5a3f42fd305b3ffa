using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix
{
    /// <summary>
    /// Sequence helpers that the library's code calls on lists and sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// The first item; the exception that makeException gives when there is none.
        /// </summary>
        public static T FirstOrThrow<T>(this IEnumerable<T> items, Func<Exception> makeException)
        {
            foreach (var item in items)
            {
                return item;
            }
            throw makeException();
        }
    }
}
