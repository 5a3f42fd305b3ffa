using System;
using System.Globalization;

namespace GARTATRO
{
    public static partial class General
    {
        /// <summary>
        /// A size as the asset pages show it, in the largest unit that keeps it at 1 or more
        /// ("8589934592" gives "8 GB", "1536" gives "1.5 KB"); the value is in bytes, or in KB when
        /// kilobytes. Text that is no number is given back as it is.
        /// </summary>
        public static string FormatMemory(string value, bool kilobytes)
        {
            double size;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
                return value;
            }

            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            int unit = kilobytes ? 1 : 0;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return Math.Round(size, 2).ToString(CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}
