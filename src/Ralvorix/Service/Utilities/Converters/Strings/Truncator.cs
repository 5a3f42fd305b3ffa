/*
 * Cuts strings down to at most maxLength characters.
 */
using System;

namespace Ralvorix.Service.Utilities.Converters.Strings
{
    public class Truncator : IConverter<string>
    {
        private readonly int maxLength;

        public Truncator(int maxLength)
        {
            if (maxLength < 0)
            {
                throw new ArgumentOutOfRangeException("maxLength", maxLength, "maxLength should not be negative");
            }

            this.maxLength = maxLength;
        }

        /// <summary>
        /// Null becomes the empty string rather than null. Example: with maxLength 3, "abcdef"
        /// gives "abc", and "ab" is returned as it is.
        /// </summary>
        public string Convert(string s)
        {
            if (s == null)
            {
                return string.Empty;
            }

            return s.Length <= maxLength ? s : s.Substring(0, maxLength);
        }
    }
}
