// Stand-in for System.Data.SqlServerCe: rewrites the T-SQL that the code sends into SQLite, and
// registers the T-SQL functions that SQLite lacks (GETDATE, DATEADD, CONVERT, LEN, CHARINDEX) and
// T-SQL's LIKE (bracket sets such as [%] and [_]);
// Compact's INFORMATION_SCHEMA.TABLES and COLUMNS are read from SQLite's sqlite_master; a time of
// day put as text into a datetime column is kept on 1900-01-01, as Compact keeps it.
// Only what the code's queries use.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class TSql
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private const RegexOptions I = RegexOptions.IgnoreCase;
        private static readonly Regex Literal = new Regex(@"N?'(?:[^']|'')*'");
        private static readonly Regex Top = new Regex(@"\bTOP\s*\(?\s*(\d+)\s*\)?\s", I);
        private static readonly Regex CharType = new Regex(@"^\s*n?(var)?char\b", I);
        private static readonly Regex TimeOfDay = new Regex(@"^\s*\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?\s*([AP]M)?\s*$", I);
        private static bool _registered;

        public static void RegisterFunctions()
        {
            if (_registered)
                return;
            foreach (var type in new[] { typeof(GetDate), typeof(DateAdd), typeof(ConvertTo), typeof(Len), typeof(CharIndex), typeof(Like) })
                SqliteFunction.RegisterFunction(type);
            _registered = true;
        }

        public static string Translate(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            // String literals are set aside so that nothing below rewrites their text.
            var literals = new List<string>();
            string text = Literal.Replace(sql, m =>
            {
                literals.Add(m.Value.StartsWith("N", StringComparison.OrdinalIgnoreCase) ? m.Value.Substring(1) : m.Value);
                return "\u0001" + (literals.Count - 1) + "\u0002";
            });

            text = Concatenation(text);
            text = Regex.Replace(text, @"\bGETDATE\s*\(\s*\)\s*-\s*(\d+)", "DATEADD('day', -$1, GETDATE())", I);
            text = Regex.Replace(text, @"\b(CONVERT|DATEADD)\s*\(\s*(\w+(\s*\(\s*\w+\s*\))?)\s*,", "$1('$2',", I);
            text = Regex.Replace(text, @"\bINSERT\s+(?!INTO\b)", "INSERT INTO ", I);
            text = Regex.Replace(text, @"\bDELETE\s+(?!FROM\b)(?=[\[\w])", "DELETE FROM ", I);
            text = Regex.Replace(text, @"@@IDENTITY\b", "last_insert_rowid()", I);
            text = Regex.Replace(text, @"(\bUPDATE\s+(\w+)\s+SET\s+)(.*)", m => m.Groups[1].Value
                + Regex.Replace(m.Groups[3].Value, @"\b" + m.Groups[2].Value + @"\.(\w+)(?=\s*=)", "$1", I), I | RegexOptions.Singleline);
            text = Regex.Replace(text, @"\bOFFSET\s+(\S+)\s+ROWS\s+FETCH\s+(?:NEXT|FIRST)\s+(\S+)\s+ROWS\s+ONLY", "LIMIT $2 OFFSET $1", I);
            text = Limit(text);
            text = NestedJoins(text);
            // This table gives only TABLE_NAME and TABLE_TYPE, and COLUMNS below gives only
            // TABLE_NAME, COLUMN_NAME and ORDINAL_POSITION, so a query cannot select columns such
            // as DATA_TYPE or IS_NULLABLE that SQL Server Compact's views hold.
            text = Regex.Replace(text, @"\bINFORMATION_SCHEMA\.TABLES\b", "(SELECT name AS TABLE_NAME, CASE type WHEN 'table' THEN 'TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%')", I);
            text = Regex.Replace(text, @"\bINFORMATION_SCHEMA\.COLUMNS\b", "(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%')", I);

            return Regex.Replace(text, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>SELECT TOP n … becomes SELECT … LIMIT n, at the end of that SELECT.</summary>
        private static string Limit(string text)
        {
            Match m;
            while ((m = Top.Match(text)).Success)
            {
                text = text.Remove(m.Index, m.Length).Insert(m.Index, " ");
                int depth = 0, end = m.Index;
                for (; end < text.Length; end++)
                {
                    char c = text[end];
                    if (c == '(') depth++;
                    else if (c == ')' && depth-- == 0) break;
                    else if (c == ';' && depth == 0) break;
                }
                text = text.Insert(end, " LIMIT " + m.Groups[1].Value + " ");
            }
            return text;
        }

        private static readonly Regex JoinToken = new Regex(@"\(|\)|\bJOIN\b|\bON\b|\b(?:WHERE|GROUP|ORDER|HAVING|UNION)\b", I);

        /// <summary>
        /// T-SQL nests a join by naming its ON after the inner join's ON (A JOIN B JOIN C ON c1 ON c2);
        /// SQLite needs the inner join in parentheses: A JOIN (B JOIN C ON c1) ON c2.
        /// </summary>
        private static string NestedJoins(string text)
        {
            var inserts = new List<KeyValuePair<int, string>>();
            var levels = new Stack<Stack<int[]>>();
            levels.Push(new Stack<int[]>());
            foreach (Match m in JoinToken.Matches(text))
            {
                string token = m.Value.ToUpperInvariant();
                Stack<int[]> joins = levels.Peek();
                if (token == "(")
                    levels.Push(new Stack<int[]>());
                else if (token == ")")
                {
                    if (levels.Count > 1) levels.Pop();
                }
                else if (token == "JOIN" && !Regex.IsMatch(text.Substring(0, m.Index), @"\bCROSS\s+$", I))
                {
                    // A join whose ON has not come yet when the next JOIN comes holds that join.
                    if (joins.Count > 0 && joins.Peek()[1] == 0)
                    {
                        joins.Peek()[1] = 1;
                        inserts.Add(new KeyValuePair<int, string>(joins.Peek()[0], "("));
                    }
                    joins.Push(new[] { m.Index + m.Length, 0 });
                }
                else if (token == "ON")
                {
                    if (joins.Count > 0)
                    {
                        if (joins.Peek()[1] == 1)
                            inserts.Add(new KeyValuePair<int, string>(m.Index, ") "));
                        joins.Pop();
                    }
                }
                else
                    joins.Clear();
            }
            inserts.Sort((a, b) => b.Key.CompareTo(a.Key));
            var result = new StringBuilder(text);
            foreach (var insert in inserts)
                result.Insert(insert.Key, insert.Value);
            return result.ToString();
        }

        /// <summary>
        /// T-SQL joins strings with +, SQLite with ||: a + beside a string literal or a CONVERT to a
        /// character type becomes ||.
        /// </summary>
        private static string Concatenation(string text)
        {
            var result = new StringBuilder(text);
            for (int i = text.Length - 1; i >= 0; i--)
            {
                // A + becomes || only next to a literal or a CONVERT to a character type; between
                // two text columns or parameters it stays +, which SQLite evaluates as numeric
                // addition where SQL Server Compact joins the strings.
                if (text[i] == '+' && (IsTextBefore(text, i) || IsTextAfter(text, i + 1)))
                    result.Remove(i, 1).Insert(i, "||");
            }
            return result.ToString();
        }

        private static bool IsTextBefore(string text, int i)
        {
            int j = i - 1;
            while (j >= 0 && char.IsWhiteSpace(text[j])) j--;
            if (j < 0) return false;
            if (text[j] == '\u0002') return true;
            if (text[j] != ')') return false;
            int depth = 0;
            for (; j >= 0; j--)
            {
                if (text[j] == ')') depth++;
                else if (text[j] == '(' && --depth == 0) break;
            }
            return j > 0 && Regex.IsMatch(text.Substring(0, j), @"\bCONVERT\s*$", I) && CharType.IsMatch(text.Substring(j + 1));
        }

        private static bool IsTextAfter(string text, int i)
        {
            string rest = text.Substring(i).TrimStart();
            if (rest.StartsWith("\u0001")) return true;
            Match m = Regex.Match(rest, @"^CONVERT\s*\(", I);
            return m.Success && CharType.IsMatch(rest.Substring(m.Length));
        }

        internal static string Format(DateTime value) => value.ToString(DateFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// A text that holds only a time of day ("8:30"), put into a datetime column, is kept as SQL Server
        /// Compact keeps it: that time on 1900-01-01. The column is the one the parameter is set to or
        /// compared with, or the one at its place in an INSERT's column list.
        /// </summary>
        internal static void TimesOfDay(SqliteCommand command)
        {
            string sql = command.CommandText;
            string table = Regex.Match(sql, @"^\s*(?:INSERT\s+INTO|UPDATE)\s+\[?(\w+)", I).Groups[1].Value;
            Match insert = Regex.Match(sql, @"^\s*INSERT\s+INTO\s+\[?\w+\]?\s*\(([^)]*)\)\s*VALUES\s*\(([^)]*)\)", I);
            // Only parameter values are checked, so a time written as a literal in the SQL is
            // stored as given and not on 1900-01-01.
            foreach (SqliteParameter p in command.Parameters)
            {
                DateTime time;
                if (table == "" || !(p.Value is string) || !TimeOfDay.IsMatch((string)p.Value)
                    || !DateTime.TryParse((string)p.Value, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out time))
                    continue;
                string column = Regex.Match(sql, @"\[?(\w+)\]?\s*=\s*" + Regex.Escape(p.ParameterName) + @"\b", I).Groups[1].Value;
                if (insert.Success)
                {
                    string[] columns = insert.Groups[1].Value.Split(','), values = insert.Groups[2].Value.Split(',');
                    int at = Array.FindIndex(values, v => string.Equals(v.Trim(), p.ParameterName, StringComparison.OrdinalIgnoreCase));
                    column = columns.Length == values.Length && at >= 0 ? columns[at].Trim().Trim('[', ']') : column;
                }
                using (var type = new SqliteCommand("SELECT type FROM pragma_table_info(@table) WHERE name = @column COLLATE NOCASE", command.Connection, command.Transaction))
                {
                    type.Parameters.Add(new SqliteParameter("@table", table));
                    type.Parameters.Add(new SqliteParameter("@column", column));
                    if (string.Equals(type.ExecuteScalar() as string, "DATETIME", StringComparison.OrdinalIgnoreCase))
                        p.Value = Format(new DateTime(1900, 1, 1) + time.TimeOfDay);
                }
            }
        }

        internal static DateTime? ToDate(object value)
        {
            if (value is DateTime)
                return (DateTime)value;
            DateTime result;
            if (value is string && DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return null;
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetDate : SqliteFunction
        {
            /// <summary>
            /// GETDATE gives text, not a datetime, so inside the SQL it compares and sorts as text;
            /// it becomes a DateTime only when SqlCeDataReader reads it from an untyped column.
            /// </summary>
            public override object Invoke(object[] args) => Format(DateTime.Now);
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? date = ToDate(args[2]);
                if (date == null || args[1] is DBNull)
                    return DBNull.Value;
                // n keeps its fraction for weeks, hours, minutes, seconds and days (1.5 hours adds
                // 90 minutes), where SQL Server Compact truncates the number to an integer; years
                // and months are truncated here too.
                double n = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                switch (args[0].ToString().ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return Format(date.Value.AddYears((int)n));
                    case "month": case "mm": case "m": return Format(date.Value.AddMonths((int)n));
                    case "week": case "wk": case "ww": return Format(date.Value.AddDays(7 * n));
                    case "hour": case "hh": return Format(date.Value.AddHours(n));
                    case "minute": case "mi": case "n": return Format(date.Value.AddMinutes(n));
                    case "second": case "ss": case "s": return Format(date.Value.AddSeconds(n));
                    // Any other datepart, such as quarter or millisecond, adds days here, where
                    // SQL Server Compact adds quarters or milliseconds.
                    default: return Format(date.Value.AddDays(n));
                }
            }
        }

        /// <summary>CONVERT(type, value[, style]) with the date styles the code uses: 101, 103, 108, 120.</summary>
        [SqliteFunction(Name = "CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class ConvertTo : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                object value = args[1];
                if (value == null || value is DBNull)
                    return DBNull.Value;
                string type = args[0].ToString().ToLowerInvariant();
                // Convert.ToInt64 rounds a double to the nearest even integer (2.5 gives 2 and 3.7
                // gives 4) and keeps a bit value other than 0 or 1 (5 stays 5), where SQL Server
                // truncates 3.7 to 3 and turns any nonzero bit into 1.
                if (type.StartsWith("int") || type == "bigint" || type == "smallint" || type == "bit")
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                if (type.StartsWith("float") || type.StartsWith("decimal") || type.StartsWith("numeric") || type == "real")
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                DateTime? date = ToDate(value);
                if (type.StartsWith("datetime") || type == "date")
                    return date == null ? (object)DBNull.Value : Format(date.Value);
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (date != null && args.Length > 2 && !(value is long) && !(value is double))
                {
                    // Any other style, such as 112, leaves the value's stored text (yyyy-MM-dd
                    // HH:mm:ss.fff for GETDATE), where SQL Server formats it by that style.
                    switch (Convert.ToInt32(args[2], CultureInfo.InvariantCulture))
                    {
                        case 101: text = date.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture); break;
                        case 103: text = date.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture); break;
                        case 108: text = date.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture); break;
                        case 120: text = date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); break;
                    }
                }
                // A length is applied only when one is written, so CONVERT(nvarchar, x) keeps the
                // whole text, where SQL Server cuts a character type written without a length to
                // 30 characters.
                Match length = Regex.Match(type, @"\((\d+)\)");
                if (length.Success && text.Length > int.Parse(length.Groups[1].Value))
                    text = text.Substring(0, int.Parse(length.Groups[1].Value));
                return text;
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Len : SqliteFunction
        {
            public override object Invoke(object[] args) =>
                args[0] == null || args[0] is DBNull ? (object)DBNull.Value : (long)Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
        }

        /// <summary>CHARINDEX(find, text[, start]): 1-based, 0 when absent, case-insensitive as SQL Server's default collation.</summary>
        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull || args[1] is DBNull)
                    return DBNull.Value;
                string text = Convert.ToString(args[1], CultureInfo.InvariantCulture);
                int start = args.Length > 2 ? Math.Max(0, Convert.ToInt32(args[2]) - 1) : 0;
                return start >= text.Length ? 0L : (long)text.IndexOf(Convert.ToString(args[0], CultureInfo.InvariantCulture), start, StringComparison.OrdinalIgnoreCase) + 1;
            }
        }

        /// <summary>
        /// x LIKE pattern as SQL Server reads the pattern: % and _, and [set], [a-z] and [^set] matching one
        /// character (so [%] and [_] match those characters); case-insensitive as SQL Server's default collation.
        /// </summary>
        [SqliteFunction(Name = "LIKE", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Like : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull)
                    return DBNull.Value;
                string pattern = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                var regex = new StringBuilder("^");
                for (int i = 0; i < pattern.Length; i++)
                {
                    char c = pattern[i];
                    int end = c == '[' && i + 2 <= pattern.Length ? pattern.IndexOf(']', i + 2) : -1;
                    if (c == '%')
                        regex.Append(".*");
                    else if (c == '_')
                        regex.Append('.');
                    else if (end > 0)
                    {
                        string set = pattern.Substring(i + 1, end - i - 1);
                        regex.Append(set.StartsWith("^") ? "[^" : "[");
                        foreach (char s in set.StartsWith("^") ? set.Substring(1) : set)
                            regex.Append(s == '-' ? "-" : Regex.Escape(s.ToString()));
                        regex.Append(']');
                        i = end;
                    }
                    else
                        regex.Append(Regex.Escape(c.ToString()));
                }
                regex.Append('$');
                return Regex.IsMatch(Convert.ToString(args[1], CultureInfo.InvariantCulture), regex.ToString(),
                    RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant) ? 1L : 0L;
            }
        }
    }
}
