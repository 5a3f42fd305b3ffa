using System.Linq;

namespace GARTATRO
{
    /// <summary>
    /// The Metro colour palette that the help desk offers (custom field values, teams). Global
    /// makes images/dynamic/&lt;colour&gt;.png of each at start; pages link them by colour code.
    /// </summary>
    public static class LSColors
    {
        private static readonly string[] Colors =
        {
            "ffffff", "a4c400", "60a917", "008a00", "00aba9", "1ba1e2", "0050ef", "6a00ff", "aa00ff", "f472d0",
            "d80073", "a20025", "e51400", "fa6800", "f0a30a", "e3c800", "825a2c", "6d8764", "647687", "76608a", "87794e"
        };

        /// <summary>The colour codes (without '#'); each is also its image's file name.</summary>
        public static string[] MetroColors1()
        {
            return (string[])Colors.Clone();
        }

        /// <summary>Each colour's border: the same colour at three quarters of its brightness, in the same order.</summary>
        public static string[] MetroColors2()
        {
            return Colors.Select(c => string.Concat(Enumerable.Range(0, 3).Select(i => (System.Convert.ToInt32(c.Substring(i * 2, 2), 16) * 3 / 4).ToString("x2")))).ToArray();
        }
    }
}
