namespace Ralvorix.Service.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     Maps a joined list like 'var,var,var' to and from a collection.
    /// </summary>
    public static class MappingHelpers
    {
        #region Public Methods

        // Like: strA,strB,strC
        public static string GetStringFromList(IEnumerable<string> list, string separator)
        {
            // A null list gives an empty string, not null. For example, ["a","b"] with "," gives
            // "a,b".
            return list == null ? string.Empty : string.Join(separator, list);
        }

        // Like: strA,strB,strC
        public static List<string> GetListFromString(string list, string separator)
        {
            // Null, empty or whitespace-only input gives an empty list. Empty pieces are dropped,
            // so "a,,b" gives ["a","b"]. Pieces are not trimmed, so "a, b" gives ["a"," b"].
            return string.IsNullOrWhiteSpace(list)
                          ? new List<string>(0)
                          : list.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        #endregion
    }
}
