/*
 * Builds lists of a given length, either by calling a factory once per element or by repeating one
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Echo.Shared.Tools
{
    public static class Repeat
    {
        /// <summary>
        /// Calls func once per element, in order; a count of zero gives an empty list, and a
        /// negative count throws from Enumerable.Range.
        /// </summary>
        public static List<T> Times<T>(Func<T> func, int count)
        {
            return Enumerable.Range(0, count).ToList().Select(n => func()).ToList();
        }

        public static List<String> Times(string input, int count)
        {
            return Enumerable.Range(0, count).ToList().Select(n => input).ToList();
        }

        public static List<int> Times(int input, int count)
        {
            return Enumerable.Range(0, count).ToList().Select(n => input).ToList();
        }
    }
}
