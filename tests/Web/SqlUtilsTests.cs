using System;
using System.Data;
using GARTATRO.Utility;
using Xunit;

namespace Tests.Web
{
    /// <summary>The date filter of the report and list pages: a year, a month or a day typed into a date column's box.</summary>
    public class SqlUtilsTests
    {
        [Theory]
        [InlineData("2021", 3)]
        [InlineData("2021-03", 2)]
        [InlineData("03/2021", 2)]
        [InlineData("2021-03-15", 1)]
        [InlineData("2020", 1)]
        public void DateFilterSelectsThePeriod(string filter, int expected)
        {
            var table = new DataTable();
            table.Columns.Add("LastSeen", typeof(DateTime));
            foreach (var d in new[] { "2020-12-31 23:59", "2021-03-15 18:00", "2021-03-31 23:00", "2021-04-01 00:00" })
            {
                table.Rows.Add(DateTime.Parse(d));
            }
            Assert.Equal(expected, table.Select(SqlUtils.GetSqlDateCondition(filter, "LastSeen")).Length);
        }
    }
}
