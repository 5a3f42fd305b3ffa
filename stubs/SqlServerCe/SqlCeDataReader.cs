// Stand-in for System.Data.SqlServerCe: reads the SQLite result as SQL Server Compact gives it:
// columns that SQLite leaves untyped (expressions such as GETDATE() or COUNT(*)) come back as
// datetime when they hold a date in SQLite's text form, and SQLite's 64-bit integers as int.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private static readonly Regex SeenTwice = new Regex(@":\d+$");
        private static readonly Regex DateText = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d+)?$");
        private readonly SqliteDataReader _inner;
        private readonly SqliteCommand _command;

        internal SqlCeDataReader(SqliteDataReader inner, SqliteCommand command)
        {
            _inner = inner;
            _command = command;
        }

        private bool Untyped(int i) => string.IsNullOrEmpty(_inner.GetDataTypeName(i));

        public override Type GetFieldType(int ordinal)
        {
            Type type = _inner.GetFieldType(ordinal);
            if (type == typeof(long) && !string.Equals(_inner.GetDataTypeName(ordinal), "BIGINT", StringComparison.OrdinalIgnoreCase))
                return typeof(int);
            if (type == typeof(string) && Untyped(ordinal))
                return typeof(object);
            return type;
        }

        public override object GetValue(int ordinal)
        {
            object value = _inner.GetValue(ordinal);
            if (value is long && GetFieldType(ordinal) == typeof(int))
                return checked((int)(long)value);
            if (value is string && Untyped(ordinal) && DateText.IsMatch((string)value))
                return DateTime.ParseExact((string)value, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return value;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool Read()
        {
            try
            {
                return _inner.Read();
            }
            catch (SqliteException ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        public override bool NextResult() => _inner.NextResult();
        public override void Close()
        {
            _inner.Close();
            _command.Dispose();
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => _inner.Depth;
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        /// <summary>The column's name as written: SQLite marks a name it sees twice with ":n" (as in a join nested by its ON), SQL Server does not.</summary>
        public override string GetName(int ordinal) => SeenTwice.Replace(_inner.GetName(ordinal), "");
        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++)
                if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            return _inner.GetOrdinal(name);
        }
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override DataTable GetSchemaTable() => _inner.GetSchemaTable();
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        /// <summary>
        /// The typed getters run any value through Convert, so GetInt32 on the text "12" gives 12
        /// and GetString on a number gives its digits, where SQL Server Compact's reader throws
        /// InvalidCastException for a column of another type.
        /// </summary>
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override Guid GetGuid(int ordinal) => _inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }
}
