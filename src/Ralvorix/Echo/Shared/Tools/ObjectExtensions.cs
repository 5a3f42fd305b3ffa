/*
 * Extension that wraps any value, null included, in a new one-element list.
 */
using System.Collections.Generic;

namespace Ralvorix.Echo.Shared.Tools
{
    public static class ObjectExtensions
    {
        public static List<T> AsList<T>(this T value)
        {
            return new List<T> { value };
        }
    }
}
