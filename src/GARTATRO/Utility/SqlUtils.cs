using System;
using System.Globalization;

namespace GARTATRO.Utility
{
    /// <summary>Filters that the report and list pages put on their date columns.</summary>
    public static class SqlUtils
    {
        /// <summary>
        /// A DataTable filter (DataView.RowFilter syntax) for a date typed into a column's filter box:
        /// a year ("2021") gives that year, a month ("2021-03", "03/2021") that month, any other date
        /// that day; text that is no date matches the column's text, as the other columns do.
        /// </summary>
        public static string GetSqlDateCondition(string filter, string columnName)
        {
            DateTime start, end;
            string text = filter.Trim();
            if (DateTime.TryParseExact(text, "yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
            {
                end = start.AddYears(1);
            }
            else if (DateTime.TryParseExact(text, new[] { "yyyy-MM", "MM/yyyy", "M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
            {
                end = start.AddMonths(1);
            }
            else if (DateTime.TryParse(text, out start))
            {
                start = start.Date;
                end = start.AddDays(1);
            }
            else
            {
                return "Convert([" + columnName + "], System.String) LIKE '%" + text.Replace("'", "''") + "%'";
            }
            return "[" + columnName + "] >= #" + start.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "# AND [" + columnName + "] < #" + end.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "#";
        }
    }
}
