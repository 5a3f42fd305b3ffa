/*
 * Rewrites a monitor serial number using the manufacturer code to choose a correction and the
 * model name to decide whether it applies. FixSerial is the only public entry point; each helper
 * returns the serial unchanged when its inputs are blank or its model test fails, so unknown
 * manufacturers and models pass through untouched. The corrections splice serialHex into the
 * serial behind a prefix, decode serialHex into text, fall back to serialHex, or trim or split the
 * serial.
 */
namespace Ralvorix.Service.Utilities.SerialNumbers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class MonitorSerialNumberFixes
    {

        /// <summary>
        /// Model fragments matched by substring against the uppercased model; a match gives the ACR
        /// prefix.
        /// </summary>
        static readonly string[] goodMonitors = new string[]
            {
                "VX2252",
                "VX2340",
                "VX2370",
                "VX2450",
                "VX2452",
                "VX2472",
                "VX2478",
                "VX2452",
                "VX2570",
                "VX2752",
                "VX2778",
                "VX2740",
                "VX2780",
                "VX2472",
                "X2552",
                "X2472",
                "X2252",
                "X2370",
                "X2452",
                "X2478",
                "X2570",
                "X2752",
                "X2778",
                "X2466",
                "X2568",
                "X2478"
            };

        /// <summary>
        /// Checked only when no entry in goodMonitors matches; a match gives the CMN prefix.
        /// </summary>
        static readonly string[] badMonitors = new string[] { "VX724",
            "VX724PS",
            "VX724V",
            "VX724AS",
            "VX724Q",
            "VX924",
            "VX1024",
            "VX924",
            "VX924T",
            "VX925",
            "VX1024",
            "VX1025",
            "VX2010",
            "VX2020",
            "VX2022",
            "VX2025",
            "VX2035",
            "VX2058",
            "VX2068",
            "VX2075",
            "VX2210",
            "VX2220",
            "VX2225",
            "VX2235",
            "VX2255",
            "VX2258",
            "VX2268",
            "VX2433H",
            "VX2440",
            "VX2433",
            "VX2436",
            "VX2455",
            "VX2458",
            "VX2468"};


        /// <summary>
        /// The switch is an exact, case-sensitive match on manufacturerCode.
        /// </summary>
        public static string FixSerial(string serial, string serialHex, string manufacturerCode, string model)
        {
            switch (manufacturerCode)
            {
                case "AMW": serial = FixAMW(model, serial, serialHex); break;
                // PHL goes to the two-argument FixAMW, which ignores the model and only fills a
                // blank serial from serialHex.
                case "PHL": serial = FixAMW(serial, serialHex); break;
                case "ACR": serial = FixACR(model, serial, serialHex); break;
                case "MAX": serial = FixMAX(model, serial); break;
                case "NEC": serial = FixNEC(model, serial); break;
                default:
                    // Codes not listed above get the model-independent FixACR only when they equal
                    // the value returned by ek.bqw(-1798140646).
                    if (manufacturerCode == ek.bqw(-1798140646))
                        serial = FixACR(serial, serialHex);
                    break;
            }

            return serial;
        }


        /// <summary>
        /// Handles reading the serial number of certain Acer monitors
        /// </summary>
        private static string FixACR(string model, string serial, string serialHex)
        {
            if (string.IsNullOrWhiteSpace(model))
                return serial;
            // At least 12 characters are needed because the first 8 and the next 4 are cut out;
            // anything past the twelfth character is dropped.
            if (string.IsNullOrWhiteSpace(serial) || serial.Length < 12)
                return serial;
            if (string.IsNullOrWhiteSpace(serialHex) || serialHex == "0000")
                return serial;

            if (model.ToUpperInvariant().StartsWith("VE246")
                || goodMonitors.Any(o => model.ToUpperInvariant().Contains(o)))
            {
                // For example, serial ABCDEFGH1234 with serialHex 0A1B gives ACRABCDEFGH0A1B1234.
                serial = "ACR" + serial.Substring(0, 8) + serialHex + serial.Substring(8, 4);
            }
            else if (badMonitors.Any(preFix => model.ToUpperInvariant().Contains(preFix)))
            {
                serial = "CMN" + serial.Substring(0, 8) + serialHex + serial.Substring(8, 4);
            }


            // Models in neither list keep the raw serial.
            return serial;
        }


        /// <summary>
        /// Handles reading the serial number of monitors regardless of their model
        /// </summary>
        private static string FixACR(string serial, string serialHex)
        {
            if (string.IsNullOrWhiteSpace(serial) || serial.Length < 12)
                return serial;
            if (string.IsNullOrWhiteSpace(serialHex) || serialHex == "0000")
                return serial;

            // Same splice as the model-checked overload, but every model gets the ACR prefix.
            serial = "ACR" + serial.Substring(0, 8) + serialHex + serial.Substring(8, 4);

            return serial;
        }


        /// <summary>
        /// Handles converting serial number from technical monitor standard for AMW monitors for clevo computers
        /// </summary>
        private static string FixAMW(string model, string serial, string serialHex)
        {
            if (string.IsNullOrWhiteSpace(model))
                return serial;

            if (string.IsNullOrWhiteSpace(serial))
                return serial;

            if (string.IsNullOrWhiteSpace(serialHex) || serialHex == "0000")
                return serial;

            // Only models made of N, four letters or digits and an optional Q are rewritten.
            if (Regex.IsMatch(model.ToUpperInvariant(), @"^N[A-Z0-9]{4}Q?$"))
            {
                string ascii = string.Empty;

                // Each pair of hex digits becomes one character; an odd trailing digit is ignored,
                // and zero or unparseable pairs are skipped because TryParse leaves 0, so 41004200
                // decodes to AB.
                for (int i = 0; i + 1 < serialHex.Length; i += 2)
                {
                    string hex = serialHex.Substring(i, 2);

                    int value;
                    int.TryParse(hex, NumberStyles.HexNumber, null, out value);
                    if (value > 0)
                        ascii += ((char)value).ToString();
                }

                // The decoded text is prefixed to the original serial rather than replacing it.
                serial = ascii + serial;
            }

            return serial;
        }

        /// <summary>
        /// Handles converting serial number from technical monitor standard for AMW monitors for different brand computers
        /// </summary>
        private static string FixAMW(string serial, string serialHex)
        {
            // The hex form is used only when the text serial is blank.
            if (string.IsNullOrWhiteSpace(serial) && !string.IsNullOrWhiteSpace(serialHex) && serialHex != "0000")
                serial = serialHex;

            return serial;
        }


        /// <summary>
        /// For certain models, the serialnumber contains an extra leading character
        /// </summary>
        private static string FixMAX(string model, string serial)
        {
            // A one-character serial becomes empty.
            if (!string.IsNullOrWhiteSpace(serial) && !string.IsNullOrWhiteSpace(model) && model.ToUpperInvariant().Contains("MAXDATA-PW204"))
                serial = serial.Substring(1);

            return serial;
        }


        /// <summary>
        /// In certain NEC manufactured Lenovo monitors, the null separator is missing for the first three characters in 
        /// the serial number.  This handles that one specific circumstance.
        /// </summary>
        private static string FixNEC(string model, string serial)
        {
            // A length above 3 ensures both substrings exist; for example, ABC123 becomes ABC, a
            // NUL character, then 123.
            if (!string.IsNullOrWhiteSpace(serial)
                && serial.Length > 3
                && !string.IsNullOrWhiteSpace(model)
                &&  model.ToUpperInvariant().Contains("LE1600P"))
            {
                var preFix = serial.Substring(0, 3);
                var postFix = serial.Substring(3);
                serial = preFix + "\x00" + postFix;
            }
            return serial;
        }
    }
}
