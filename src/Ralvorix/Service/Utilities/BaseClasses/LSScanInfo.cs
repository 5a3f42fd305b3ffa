/*
 * Wraps one scan payload, DecompressedData, together with an asset key, a scan time and an asset
 * id, and runs text checks on that payload. IsJson trims the payload in place and tests its outer
 * brackets. GetComputerUniqueFromXML returns the quoted value after the first "unique" that
 * follows a "<computer " tag. When that parse throws, it falls back to a fixed position on the
 * fourth line.
 */
using System;
using System.Net.NetworkInformation;
using System.Web.Script.Serialization;
using Ralvorix.Service.Utilities.Logging;
using Ralvorix.Service.Utilities.Strings;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class LSScanInfo
    {
        public string AssetUnique;

        public string DecompressedData;

        /// <summary>
        /// Set to local time when the object is constructed.
        /// </summary>
        public DateTime ScanDate = DateTime.Now;

        public bool FromDalteLor { get; set; } = false;

        public Guid AssetId { get; set; } = new Guid();

        public bool IsJson()
        {
            // The trimmed text is written back to the field, so later callers see it too. A null
            // payload throws here.
            DecompressedData = DecompressedData.Trim();
            return (DecompressedData.StartsWith("{") && DecompressedData.EndsWith("}"))
                || (DecompressedData.StartsWith("[") && DecompressedData.EndsWith("]"));
        }


        public string GetComputerUniqueFromXML()
        {
            var str = DecompressedData;
            try
            {
                var spos = str.IndexOf("<computer ");
                // If "<computer " is absent, spos is -1, and this IndexOf with a negative start
                // throws, which sends control to the line-based fallback.
                spos = str.IndexOf("unique", spos, StringComparison.OrdinalIgnoreCase);
                spos = str.IndexOf("\"", spos, StringComparison.Ordinal) + 1;
                var endpos = str.IndexOf("\"", spos, StringComparison.Ordinal);
                return str.Substring(spos, endpos - spos);
            }
            catch (Exception ex)
            {
                Logging.Logging.DBG(ex, "Error parsing xml text");
            }

            var lines = str.Split('\n');
            var computerUnique = String.Empty;

            try
            {
                // The fallback needs more than five lines. It reads from offset 23 of lines[3] and
                // then cuts from that text's first quote. Any exception leaves the result empty.
                if (lines.Length > 5)
                {
                    computerUnique = MyStrings.Mid(lines[3], 23);
                    computerUnique = MyStrings.Mid(computerUnique, computerUnique.IndexOf("\""));
                }
            }
            catch (Exception ex)
            {
                Logging.Logging.DBG(ex, "Error parsing db expression text");
            }

            return computerUnique;
        }
    }
}
