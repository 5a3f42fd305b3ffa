/*
 * Normalises MAC address text into six colon-separated, upper-case pairs and returns null when the
 * text cannot be brought into that shape.
 */
using System;
using System.Linq;
using System.Text;
using Ralvorix.Service.Utilities.Converters;
using Ralvorix.Service.Utilities.Converters.Strings;

namespace Ralvorix.Service.Utilities.MacAddresses
{
    public class MacAddressConverter : IConverter<String>, IConverter<String, String>
    {
        private readonly IConverter<String> _macAddressCharacterConverter = new DelimitedValuesConverter(':',
                                                                                                         new
                                                                                                             PadLeadingCharacterConverter
                                                                                                             ('0', 2));

        public string Convert(string macAddress)
        {
            if (macAddress == null)
                return null;

            // This is checked before trimming. A 6-character input gets a colon between each
            // character, so "ABCDEF" becomes "A:B:C:D:E:F" before the part converter runs.
            if (macAddress.Length == 6)
                macAddress = string.Join(":", macAddress.Select(x => x.ToString()));

            macAddress = macAddress.Trim();
            // Dots, spaces and dashes all count as separators, so "00-1a-2b-3c-4d-5e" reaches the
            // converter in colon-delimited form.
            macAddress = macAddress.Replace('.', ':').Replace(' ', ':').Replace('-', ':');
            macAddress = _macAddressCharacterConverter.Convert(macAddress);
            // A 12-character result without colons is cut into pairs, so "001A2B3C4D5E" becomes
            // "00:1A:2B:3C:4D:5E". Any other result must be 17 characters long with a colon at
            // index 2, or null is returned.
            if (macAddress.Length == 12 && !macAddress.Contains(':'))
                macAddress = macAddress.Substring(0, 2) + ":" + macAddress.Substring(2, 2) + ":" +
                             macAddress.Substring(4, 2) + ":" + macAddress.Substring(6, 2) + ":" +
                             macAddress.Substring(8, 2) + ":" + macAddress.Substring(10, 2);
            else if (macAddress.Length != 17 || macAddress[2] != ':')
                return null;
            return macAddress.ToUpperInvariant();
        }
    }
}
