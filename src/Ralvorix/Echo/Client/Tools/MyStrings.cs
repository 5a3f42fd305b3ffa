/*
 * Static string, XML, date and compression helpers that share no state, so they can be called in
 * any order. Most string helpers take part of a string, change its case or search it.
 * DecodeCompressedStream is the only method that calls another: it uses ReadAllBytesFromStream to
 * fill a buffer sized from a gzip stream's trailer. CleanSoftwareName removes a trailing version
 * number from a product name.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Ralvorix.Echo.Client.Tools
{
    public class MyStrings
    {
        #region XML Methods

        /// <summary>
        /// Null or whitespace-only input returns empty, so "   " becomes "". Only &amp;, &lt;, &gt;
        /// and " are replaced, and every other character is copied as is, so "a&lt;b" becomes
        /// "a&amp;lt;b".
        /// </summary>
        public static string XMLEncode(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            string safetext = string.Empty;

            for (int i = 0; i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '&':
                        safetext += "&amp;";
                        break;
                    case '<':
                        safetext += "&lt;";
                        break;
                    case '>':
                        safetext += "&gt;";
                        break;
                    case '"':
                        safetext += "&quot;";
                        break;
                    default:
                        safetext += text[i];
                        break;
                }
            }

            return safetext;
        }

        /// <summary>
        /// XmlConvert.DecodeName turns _xHHHH_ sequences back into characters; other text comes
        /// back unchanged.
        /// </summary>
        public static string XMLDecode(string text)
        {
            return XmlConvert.DecodeName(text);
        }

        public static bool IsNumeric(string sMaybeANumber)
        {
            double ignored;
            // TryParse uses the current culture's number format, so whether a decimal or group
            // separator is accepted depends on it.
            return double.TryParse(sMaybeANumber, out ignored);
        }

        public static bool IsDBNull(object o)
        {
            return o == DBNull.Value;
        }

        /// <summary>
        /// The ^ anchor allows at most one match: the run of digits at the start of the trimmed
        /// text. "  42abc" gives 42, while "abc" or "-5" gives 0. A run too big for int makes
        /// TryParse fail and leaves 0. value must not be null.
        /// </summary>
        public static int Val(string value)
        {
            var numberString = string.Empty;
            var number = 0;

            foreach (Match match in Regex.Matches(value.Trim(), "^\\d+"))
            {
                numberString += match.ToString();
            }

            int.TryParse(numberString, out number);

            return number;
        }

        /// <summary>
        /// Null counts as empty. A negative length throws, and a text shorter than length comes
        /// back whole, so ("hi", 5) gives "hi" and ("hello", 3) gives "hel".
        /// </summary>
        public static string Left(string text, int length)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (length == 0 || text.Length == 0)
            {
                return String.Empty;
            }
            else if (text.Length <= length)
            {
                return text;
            }
            else return text.Substring(0, length);
            
        }

        /// <summary>
        /// Takes the last length characters: ("hello", 3) gives Substring(2, 3), which is "llo". A
        /// shorter param is returned whole.
        /// </summary>
        public static string Right(string param, int length)
        {
            if (param.Length < length)
            {
                return param;
            }
            else
            {
                return param.Substring(param.Length - length, length);
            }
        }

        /// <summary>
        /// startIndex counts from zero. A length that runs past the end is cut down: ("hello", 3,
        /// 10) sets length to 2 and gives "lo". A start at or past the end gives "".
        /// </summary>
        public static string Mid(string param, int startIndex, int length)
        {
            var result = String.Empty;

            if (param.Length > 0 && startIndex < param.Length)
            {
                if ((startIndex + length) > param.Length)
                {
                    length = param.Length - startIndex;
                }

                result = param.Substring(startIndex, length);
            }

            return result;
        }

        public static string Mid(string param, int startIndex)
        {
            // This overload does no bounds check, so Substring throws when startIndex is past the
            // end.
            var result = param.Substring(startIndex);
            return result;
        }

        public static int Len(string text)
        {
            return text.Length;
        }

        public static string UCase(string param)
        {
            return param != null ? param.ToUpperInvariant() : String.Empty;
        }

        public static string LCase(string param)
        {
            return param != null ? param.ToLowerInvariant() : String.Empty;
        }

        public static string Trim(string param)
        {
            return param != null ? param.Trim() : String.Empty;
        }

        /// <summary>
        /// Returns a zero-based position, or -1 if searchfor is not found.
        /// </summary>
        public static int InStr(string str, string searchfor)
        {
            return str.IndexOf(searchfor, 0);
        }

        public static char Chr(int i)
        {
            return (char)i;
        }

        public static string Replace(string str, string search, string replaceby)
        {
            return str.Replace(search, replaceby);
        }

        public static short Asc(string String)
        {
            // The first byte of the string in Encoding.Default, widened to short.
            return Encoding.Default.GetBytes(String)[0];
        }

        public static string VbLf()
        {
            return "\n";
        }

        public static string VbCr()
        {
            return "\r";
        }

        public static string VbCrLf()
        {
            return "\r\n";
        }

        public static string VbTab()
        {
            return "\t";
        }

        /// <summary>
        /// Needs a gzip stream whose last four bytes hold the uncompressed length (the gzip ISIZE
        /// field). That length must be between 1 and 100 MiB or an exception is thrown. The data is
        /// then decompressed into a buffer of exactly that size and decoded as UTF-16LE. Disposing
        /// the GZipStream also closes Instream.
        /// </summary>
        public static string DecodeCompressedStream(MemoryStream Instream)
        {
            string sResult = String.Empty;

            var bFilesize = new byte[5];

            if (Instream != null && Instream.Length > 0)
            {
                var bNewXml = new byte[(int)Instream.Length + 1];
                Instream.Read(bNewXml, 0, (int)Instream.Length);

                // Moves to the four-byte length trailer at the end of the stream.
                var size = (int)(Instream.Length - 4);
                Instream.Position = size;
                Instream.Read(bFilesize, 0, 4);

                int iFilesize = BitConverter.ToInt32(bFilesize, 0);

                if (iFilesize <= 0 || iFilesize >= 104857600) //Max filesize
                {
                    throw new Exception("UNZIP: Unexpected filesize: " + iFilesize);
                }

                var bFile = new byte[iFilesize];
                // The reads above left the position at the end, so it must go back to the start
                // before the gzip header can be decompressed.
                Instream.Position = 0;
                using (var gzStream = new GZipStream(Instream, CompressionMode.Decompress))
                {

                    MyStrings.ReadAllBytesFromStream(gzStream, bFile, 100);

                    
                    gzStream.Close();

                }

                sResult = Encoding.Unicode.GetString(bFile);
            }

            return sResult;
        }

        /// <summary>
        /// Reads at most bufferSize bytes at a time into to, from offset zero. With to.Length 250
        /// and bufferSize 100, it asks for 100, 100, 50 and then 0 bytes. A request for 0 bytes
        /// returns 0, which ends the loop even if the source has more data.
        /// </summary>
        public static int ReadAllBytesFromStream(Stream from,
                                                byte[] to, int bufferSize)
        {
            int offset = 0;
            int totalBytesRead = 0;

            while (true)
            {
                int bytesRead = from.Read(to, offset, Math.Min(bufferSize, to.Length - offset));
                if (bytesRead == 0) break;
                offset += bytesRead;
                totalBytesRead += bytesRead;
            }

            return totalBytesRead;
        }

        //gets string in format yyyy-MM-dd HH:mm:ss
        public static string DateTimeToIso(DateTime dateTime)
        {
            // Uses the 24-hour clock with no fractions or offset, so 2:05 PM becomes 14:05:00.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss");

        }

        // returns DateTime.MinValue if isoDateTime is null or empty
        // expects format of "yyyy-MM-dd HH:mm:ss"
        public static DateTime IsoToDateTime(string isoDateTime)
        {
            DateTime result = DateTime.MinValue;

            if (!string.IsNullOrEmpty(isoDateTime))
            {
                // Text that does not match the pattern exactly throws FormatException.
                result = DateTime.ParseExact(isoDateTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return result;
        }



        /// <summary>
        /// Version leaves components that were not given at -1, so u counts the parts supplied.
        /// TryParse needs at least two parts, so u is always 2 or more. The loop tries the longest
        /// form first. For "Tool 2.1.0" with version "2.1.0", "2.1.0" matches and "Tool " is
        /// trimmed to "Tool". The length check stops a name that is only the version from becoming
        /// empty. If either argument is blank or the version can't be parsed, the name comes back
        /// unchanged and untrimmed.
        /// </summary>
        public static String CleanSoftwareName(String softwareName, string softwareVersion)
        {
            Version version;
            if (String.IsNullOrWhiteSpace(softwareName) || String.IsNullOrWhiteSpace(softwareVersion) || !Version.TryParse(softwareVersion, out version))
                return softwareName;

            var result = softwareName.Trim();
            int u = (version.Major > -1 ? 1 : 0) + (version.Minor > -1 ? 1 : 0) + (version.Build > -1 ? 1 : 0) + (version.Revision > -1 ? 1 : 0);

            for (; u > 1; u--)
            {
                var cleanBit = version.ToString(u);
                if (result.EndsWith(cleanBit) && result.Length > cleanBit.Length)
                {
                    result = result.Substring(0, result.Length - cleanBit.Length);
                    break;
                }
            }
            result = result.Trim(' ', '-');
            result = (result.EndsWith("64-", StringComparison.InvariantCultureIgnoreCase)) ? result.Substring(0, result.Length - 2) : result;
            return result;
        }




        #endregion
    }
}
