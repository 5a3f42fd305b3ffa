namespace Ralvorix.Service.Utilities.Sql
{
    /// <summary>
    /// Names database server releases from their version numbers.
    /// </summary>
    public static class SqlUtils
    {
        /// <summary>
        /// The release name of a version such as "15.0.2000.5"; null when it is not known.
        /// </summary>
        public static string GetSqlServerVersion(string version)
        {
            var parts = (version ?? string.Empty).Split('.');
            switch (parts[0])
            {
                case "8": return "SQL Server 2000";
                case "9": return "SQL Server 2005";
                case "10": return parts.Length > 1 && parts[1] == "50" ? "SQL Server 2008 R2" : "SQL Server 2008";
                case "11": return "SQL Server 2012";
                case "12": return "SQL Server 2014";
                case "13": return "SQL Server 2016";
                case "14": return "SQL Server 2017";
                case "15": return "SQL Server 2019";
                case "16": return "SQL Server 2022";
                default: return null;
            }
        }

        /// <summary>
        /// The service pack of a 2016 release from its build number (13.0.4xxx is SP1, 5xxx SP2,
        /// 6xxx SP3); null for other versions and for the release without a service pack.
        /// </summary>
        public static string GenerateSpLevelForSqlServer2016(string version)
        {
            var parts = (version ?? string.Empty).Split('.');
            if (parts[0] != "13" || parts.Length < 3 || parts[2].Length == 0 || parts[2][0] < '4')
                return null;
            return (parts[2][0] - '3').ToString();
        }
    }
}
