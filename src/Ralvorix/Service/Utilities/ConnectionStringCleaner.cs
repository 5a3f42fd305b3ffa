using System;
using System.Text.RegularExpressions;
using Ralvorix.Service.Utilities.Filters;

namespace Ralvorix.Service.Utilities
{
    /// <summary>
    /// Rewrites connection strings for SQL Server Compact use.
    /// </summary>
    public static class ConnectionStringCleaner
    {
        /// <summary>
        ///     To prevent pooling in SqlCe you must set "Max Buffer Size" parameter to lower then 4092
        ///     <a href="http://sqlcecompact.codeplex.com/wikipage?title=SQL%20Server%20CE%204.0%20ConnectionStrings&amp;referringTitle=Documentation">Check wiki for details...</a>
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string SqlCeCleanUp(string connectionString)
        {
            string cleanedConnStr = connectionString;
            // Turns any pool-size setting into a buffer-size setting, which the next step then
            // forces to 4000.
            cleanedConnStr = cleanedConnStr.Replace("Max Pool Size", "Max Buffer Size");
            // Case-insensitive; only numeric values are rewritten.
            cleanedConnStr = Regex.Replace(cleanedConnStr, @"Max Buffer Size=[0-9]+", @"Max Buffer Size=4000",
                                           RegexOptions.IgnoreCase);
            cleanedConnStr = Regex.Replace(cleanedConnStr, @"Persist Security Info=[a-z]+", @"Persist Security Info=True",
                                           RegexOptions.IgnoreCase);


            return cleanedConnStr;
        }
    }
}
