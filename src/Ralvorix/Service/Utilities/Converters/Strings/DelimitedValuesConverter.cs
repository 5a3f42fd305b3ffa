/*
 * Splits a string on one delimiter, runs each piece through a converter and joins the pieces back
 * with the same delimiter.
 */
using System;
using System.Linq;

namespace Ralvorix.Service.Utilities.Converters.Strings
{
    public class DelimitedValuesConverter : IConverter<string>
    {
        private readonly char delimiter;
        private readonly IConverter<string, string> converter;

        public DelimitedValuesConverter(char delimiter, IConverter<string> converter)
            : this(delimiter, (IConverter<string, string>)converter)
        {
        }

        public DelimitedValuesConverter(char delimiter, IConverter<string, string> converter)
        {
            this.delimiter = delimiter;
            this.converter = converter;
        }

        /// <summary>
        /// Null stays null, and empty pieces are kept and converted too. Example: with ',' and a
        /// converter that pads with '0' to length 3, "1,22" becomes "001,022".
        /// </summary>
        public string Convert(string s)
        {
            if (s == null)
            {
                return null;
            }
            string[] parts = s.Split(delimiter);
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = converter.Convert(parts[i]);
            }
            return String.Join(delimiter.ToString(), parts);
        }
    }
}
