// Stand-in for System.Data.SqlServerCe (SQL Server Compact is Windows-only): a connection to the
// SQLite file that the connection string's Data Source names, through Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;
        internal SqliteConnection Inner { get; private set; }

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public override string Database => "";
        public override string DataSource => FilePath();
        public override string ServerVersion => "SQLite " + SqliteConnection.SQLiteVersion;
        public override ConnectionState State => Inner == null ? ConnectionState.Closed : Inner.State;

        /// <summary>The Data Source of the connection string, with |DataDirectory| resolved as ADO.NET does.</summary>
        private string FilePath()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString ?? "" };
            object source;
            if (!builder.TryGetValue("Data Source", out source))
                builder.TryGetValue("DataSource", out source);
            string path = (source ?? "").ToString();
            if (path.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
            {
                string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                path = IO.Path.Combine(dir, path.Substring("|DataDirectory|".Length).TrimStart('\\', '/'));
            }
            path = path.Replace('\\', IO.Path.DirectorySeparatorChar);
            // A relative file is taken from the application's folder (the site root under ASP.NET).
            return path.Length == 0 || IO.Path.IsPathRooted(path) ? path : IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        public override void Open()
        {
            if (State == ConnectionState.Open)
                return;
            TSql.RegisterFunctions();
            // A Guid parameter binds as its text, as the ids are stored, so that it compares as a uniqueidentifier does.
            Inner = new SqliteConnection("Data Source=" + FilePath() + ";Version=3;BinaryGUID=False");
            try
            {
                Inner.Open();
            }
            catch (SqliteException ex)
            {
                Inner = null;
                throw SqlCeException.From(ex);
            }
        }

        public override void Close()
        {
            if (Inner != null)
            {
                Inner.Dispose();
                Inner = null;
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Inner == null)
                throw new InvalidOperationException("The connection is not open.");
            return Inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
