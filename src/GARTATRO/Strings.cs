using System;
using Ralvorix.Service.Utilities.Strings;

namespace GARTATRO
{
    /// <summary>The web console's string helpers: the library's MyStrings (Left, Mid, Right, Trim, …) and the ones the pages add.</summary>
    public class Strings : MyStrings
    {
        /// <summary>A path stored as "/images/x.png" is made relative to the site ("images/x.png").</summary>
        public static string StripLeftSlash(string path)
        {
            return path == null ? string.Empty : path.TrimStart('/', '\\');
        }

        public static string ReplaceFirst(string text, string search, string replacement, StringComparison comparison)
        {
            int index = text.IndexOf(search, comparison);
            return index < 0 ? text : text.Substring(0, index) + replacement + text.Substring(index + search.Length);
        }
    }
}
