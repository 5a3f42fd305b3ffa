using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace Ralvorix.Service.Utilities.Strings
{
    /// <summary>
    /// Reads values out of command output.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// The text after the separator on the line whose part before the separator is key
        /// (occurrence counts from 0 among such lines), trimmed; empty when there is none.
        /// </summary>
        public static string FindValue(IEnumerable<string> lines, string key, char separator, int occurrence)
        {
            var line = lines.Where(l => l.IndexOf(separator) > 0 && l.Substring(0, l.IndexOf(separator)).Trim() == key)
                .Skip(occurrence).FirstOrDefault();
            return line == null ? string.Empty : line.Substring(line.IndexOf(separator) + 1).Trim();
        }

        /// <summary>
        /// Trims the value and turns each run of white space into one space.
        /// </summary>
        public static string RemoveJunk(string value)
        {
            return Regex.Replace(value ?? string.Empty, @"\s+", " ").Trim();
        }

        public static string ReplaceFirstOccurrence(string text, string search, string replacement)
        {
            var index = text.IndexOf(search, StringComparison.Ordinal);
            return index < 0 ? text : text.Remove(index, search.Length).Insert(index, replacement);
        }

        public static bool CaseInsensitiveContains(this string text, string value, StringComparison comparison)
        {
            return text != null && text.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// The text as a read-only SecureString; null gives an empty one.
        /// </summary>
        public static SecureString StringToSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (var c in text ?? string.Empty)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
