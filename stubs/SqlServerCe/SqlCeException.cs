// Stand-in for System.Data.SqlServerCe: the errors SQLite raises, as SQL Server Compact reports
// them. NativeError carries Compact's number where the code tests it (25016: a duplicate value in
// a unique index), else SQLite's result code.
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        private const int DuplicateValue = 25016;

        public SqlCeException(string message, int nativeError, Exception inner) : base(message, inner)
        {
            NativeError = nativeError;
            Errors = new SqlCeErrorCollection(new SqlCeError(message, nativeError));
        }

        public int NativeError { get; }
        public SqlCeErrorCollection Errors { get; }

        internal static SqlCeException From(SqliteException ex)
        {
            if (ex.ErrorCode == SQLiteErrorCode.Busy || ex.ErrorCode == SQLiteErrorCode.Locked)
                return new SqlCeLockTimeoutException(ex.Message, (int)ex.ErrorCode, ex);
            bool duplicate = ex.ErrorCode == SQLiteErrorCode.Constraint && ex.Message.IndexOf("UNIQUE", StringComparison.OrdinalIgnoreCase) >= 0;
            return new SqlCeException(ex.Message, duplicate ? DuplicateValue : (int)ex.ErrorCode, ex);
        }
    }

    public class SqlCeLockTimeoutException : SqlCeException
    {
        public SqlCeLockTimeoutException(string message, int nativeError, Exception inner) : base(message, nativeError, inner) { }
    }

    /// <summary>
    /// Only Message and NativeError are carried; SQL Server Compact's error also gives HResult,
    /// Source and its error parameters, which are absent here.
    /// </summary>
    public sealed class SqlCeError
    {
        internal SqlCeError(string message, int nativeError)
        {
            Message = message;
            NativeError = nativeError;
        }

        public string Message { get; }
        public int NativeError { get; }
    }

    public sealed class SqlCeErrorCollection : List<SqlCeError>
    {
        internal SqlCeErrorCollection(params SqlCeError[] errors) : base(errors) { }
    }
}
