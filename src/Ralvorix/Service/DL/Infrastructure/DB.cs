/*
 * Wraps ADO.NET access behind one shared instance that creates every connection, command,
 * parameter and adapter for either SQL Server or SQL Server Compact, as chosen by IsSqlServer. New
 * connections are registered with a connection counter together with the caller's member, file and
 * line. Data changes made through the non-query, insert, unique-key and batched-delete helpers,
 * and through adapter row updates, are reported to an asset journal. Methods that take a
 * connection mostly open it only when it was closed and close it only in that case, while the
 * string-based overloads create, open and close their own. Many methods log and swallow errors,
 * returning null, -1, an empty table or an out error code instead.
 */
namespace Ralvorix.Service.DL.Infrastructure
{
    using GARTATRO.AssetJournal;
    using Ralvorix.Service.IDL.Infrastructure;
    using Ralvorix.Service.Utilities;
    using Ralvorix.Service.Utilities.Data;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Data.SqlServerCe;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public sealed class DB : IDB
    {
        /// <summary>
        /// The single shared instance, as the constructor is private; IsSqlServer and
        /// ConnectionString set on it apply to every caller.
        /// </summary>
        public static readonly IDB Instance = new DB();

        /// <summary>
        /// Static initializers run in textual order, so Instance already exists when the tracker is
        /// built here and receives a non-null IDB; placing this line above Instance would hand it
        /// null.
        /// </summary>
        private static readonly IAssetJournalTracker _journal = new AssetJournalTracker(Instance, null, null);
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// CommandTimeout is in seconds, so SQL Server commands may run for up to 6000 seconds;
        /// Compact commands get 0 throughout this class.
        /// </summary>
        private const int DEFAULT_SQL_TIME_OUT = 6000;

        /// <summary>
        /// Read on every factory call, so changing it switches the provider for all later objects;
        /// objects created earlier keep their type, and mixing the two providers fails at the casts
        /// in NewDbCommand.
        /// </summary>
        public bool IsSqlServer { get; set; }
        public string ConnectionString { get; set; }

        #region Construtor

        private DB()
        {

        }

        #endregion

        #region Connection

        /// <summary>
        /// Opens only when the state is not Open, so calling it on an open connection does nothing.
        /// Failures are logged and swallowed: the caller continues with an unopened connection and
        /// the error shows up at the next command instead.
        /// </summary>
        public void OpenConn(IDbConnection privopensqlcon)
        {
            try
            {
                if (privopensqlcon.State != ConnectionState.Open)
                    privopensqlcon.Open();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Closes unconditionally and logs rather than throws, so callers can run it after an error
        /// without losing the result they already hold.
        /// </summary>
        public void CloseConn(IDbConnection provclosesqlcon)
        {
            try
            {
                provclosesqlcon.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }

        /// <summary>
        /// The compiler fills the caller-info parameters with the call site's line, member and
        /// file, so callers leave them out. On SQL Server the rewritten string is stored back into
        /// ConnectionString, so the application name added here is kept for later calls.
        /// </summary>
        public IDbConnection NewDbConnection([CallerLineNumber] int sourceLineNumber = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
        {
            if (IsSqlServer)
            {
                ConnectionString = AddApplicationToConnectionString(ConnectionString);
                return Registered(new SqlConnection(ConnectionString), sourceLineNumber, memberName, sourceFilePath);
            }
            else
            {
                return Registered(new SqlCeConnection(ConnectionString), sourceLineNumber, memberName, sourceFilePath);
            }
        }

        /// <summary>
        /// Like the overload above, but the application name is added only to the local string and
        /// ConnectionString is left as it is; the string-based helpers below call this overload
        /// with ConnectionString.
        /// </summary>
        public IDbConnection NewDbConnection(string strConnection, [CallerLineNumber] int sourceLineNumber = 0, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
        {
            if (IsSqlServer)
            {
                strConnection = AddApplicationToConnectionString(strConnection);
                return Registered(new SqlConnection(strConnection), sourceLineNumber, memberName, sourceFilePath);
            }
            else
            {
                return Registered(new SqlCeConnection(strConnection), sourceLineNumber, memberName, sourceFilePath);
            }
        }

        /// <summary>
        /// Hands the new connection and its caller to the connection counter.
        /// </summary>
        private static DbConnection Registered(DbConnection connection, int sourceLineNumber, string memberName, string sourceFilePath)
        {
            ConnectionCounter.RegisterConnection(connection, false, sourceLineNumber, memberName, sourceFilePath);
            return connection;
        }

        #endregion

        /// <summary>
        /// Compares against the ApplicationName of an empty builder, which is the library default.
        /// Only when the given string leaves that default in place is it set to Ralvorix.Service;
        /// an Application Name written in the string is kept. The builder re-serializes the string,
        /// so keyword order and spelling may differ from the input.
        /// </summary>
        private string AddApplicationToConnectionString(string connectionString)
        {
            string existingApplicationName = new SqlConnectionStringBuilder().ApplicationName;

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            if (connectionStringBuilder.ApplicationName == existingApplicationName)
            {
                connectionStringBuilder.ApplicationName = "Ralvorix.Service";
            }

            return connectionStringBuilder.ConnectionString;
        }

        #region Command

        public DbCommand NewDbCommand()
        {
            if (IsSqlServer)
                return new SqlCommand();
            return new SqlCeCommand();
        }

        public DbCommand NewDbCommand(string strCommandText)
        {
            if (IsSqlServer)
                return new SqlCommand(strCommandText);
            return new SqlCeCommand(strCommandText);
        }

        /// <summary>
        /// The connection is cast to the current provider's concrete type, so a connection of the
        /// other provider throws InvalidCastException, while null passes through. parameters is
        /// null when a caller passes null explicitly, as the ExecuteScalar overloads do, and
        /// nothing is added then.
        /// </summary>
        public DbCommand NewDbCommand(string strCommandText, IDbConnection theConnection, params DbParameter[] parameters)
        {
            DbCommand theCommand;
            if (IsSqlServer)
                theCommand = new SqlCommand(strCommandText, (SqlConnection)theConnection);
            else
                theCommand = new SqlCeCommand(strCommandText, (SqlCeConnection)theConnection);
            if (parameters != null)
                theCommand.Parameters.AddRange(parameters);
            return theCommand;
        }
        #endregion

        #region DBParameter


        /// <summary>
        /// Each overload returns the current provider's parameter type; the typed overloads differ
        /// only in the value they accept.
        /// </summary>
        public IDbDataParameter NewDBParameter()
        {
            if (IsSqlServer)
                return new SqlParameter();
            return new SqlCeParameter();
        }
        public DbParameter NewDBParameter(string name, string value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        public DbParameter NewDBParameter(string name, int value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        public DbParameter NewDBParameter(string name, System.DateTime value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        public DbParameter NewDBParameter(string name, double value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        public DbParameter NewDBParameter(string name, bool value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        public DbParameter NewDBParameter(string name, object value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value);
            return new SqlCeParameter(name, value);
        }
        /// <summary>
        /// parameterValue is typed object, so the object overload of NewDBParameter is the one
        /// called. The helpers below use this to rebuild caller parameters for the current
        /// provider, carrying over only name and value, so one parameter object can feed several
        /// commands, as GetUniqueKey does.
        /// </summary>
        public void AddParameterWithValue(DbCommand command, string parameterName, object parameterValue)
        {
            command.Parameters.Add(NewDBParameter(parameterName, parameterValue));
        }

        #endregion

        #region DBAdapter

        /// <summary>
        /// Each adapter forwards its RowUpdated events to the journal, so rows written back through
        /// Update on an adapter from here are journaled without extra code. Both branches wire the
        /// event because RowUpdated is declared separately on each provider's adapter type.
        /// </summary>
        public DbDataAdapter NewDbDataAdapter()
        {
            if (IsSqlServer)
            {
                var dataAdapter = new SqlDataAdapter();
                dataAdapter.RowUpdated += (sender, args) => _journal.RowUpdated(sender, args);

                return dataAdapter;
            }
            var dataAdapterCe = new SqlCeDataAdapter();
            dataAdapterCe.RowUpdated += (sender, args) => _journal.RowUpdated(sender, args);

            return dataAdapterCe;
        }
        #endregion

        #region ExecuteDataSet
        /// <summary>
        /// No open call: Fill opens a closed connection and closes it again, and leaves an open one
        /// open. Only provider exceptions are caught, and others propagate. The out code is the
        /// exception's ErrorCode for both providers, whereas the ExecuteScalar overload with
        /// errorcode reports SqlException.Number.
        /// </summary>
        public DataTable ExecuteDataset(IDbConnection sqlConn, string commandText, out int errorcode)
        {
            using (DbDataAdapter da = NewDbDataAdapter())
            {
                da.SelectCommand = this.NewDbCommand(commandText, sqlConn);
                errorcode = 0;
                // This timeout choice recurs throughout the class: a long limit on SQL Server and
                // 0 on Compact.
                da.SelectCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                var ds = new DataTable();
                try
                {
                    da.Fill(ds);
                }
                catch (SqlException ex)
                {
                    errorcode = ex.ErrorCode;
                }
                catch (SqlCeException ey)
                {
                    errorcode = ey.ErrorCode;
                }
                // On failure the table comes back empty or partly filled and errorcode holds the
                // code; 0 means success.
                return ds;
            }
        }

        /// <summary>
        /// Uses a connection of its own. The foreach casts each element of parameterValues to
        /// DbParameter, so a plain value such as an int throws InvalidCastException before the
        /// query runs. Only name and value are copied into new parameters. Errors are logged and
        /// the table is returned as filled so far.
        /// </summary>
        public DataTable ExecuteDataset(string commandText, params object[] parameterValues)
        {
            using (IDbConnection sqlConn = NewDbConnection(ConnectionString))
            {
                using (DbDataAdapter da = this.NewDbDataAdapter())
                {
                    da.SelectCommand = this.NewDbCommand(commandText, sqlConn);
                    da.SelectCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                    foreach (DbParameter param in parameterValues)
                        this.AddParameterWithValue(da.SelectCommand, param.ParameterName, param.Value);
                    // Opened before Fill, so Fill leaves the connection open; CloseConn below
                    // closes it and disposal at the end of the using closes it as well.
                    OpenConn(sqlConn);
                    DataTable ds = new DataTable();
                    try
                    {
                        da.Fill(ds);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(commandText, ex);
                    }
                    CloseConn(sqlConn);
                    return ds;
                }
            }
        }

        public DataTable ExecuteDataset(IDbConnection sqlConn, string commandText, params IDbDataParameter[] parameterValues)
        {
            return this.ExecuteDataset(sqlConn, (DbTransaction)null, commandText, parameterValues);
        }

        /// <summary>
        /// The work of the overload above, with the command enlisted in the caller's transaction
        /// (none when it is null).
        /// </summary>
        public DataTable ExecuteDataset(IDbConnection sqlConn, DbTransaction transaction, string commandText, params IDbDataParameter[] parameterValues)
        {
            using (DbDataAdapter da = NewDbDataAdapter())
            {
                da.SelectCommand = this.NewDbCommand(commandText, sqlConn);
                // Null leaves the command outside any transaction. On SQL Server, a connection
                // with a pending local transaction rejects commands that are not enlisted in it,
                // so the three-argument overload suits only connections without one.
                da.SelectCommand.Transaction = transaction;
                da.SelectCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                // Values are copied unchanged here; the ExecuteScalar overloads and the
                // errornumber overload of ExecuteNonQuery turn null into DBNull.Value first.
                foreach (IDbDataParameter param in parameterValues)
                    this.AddParameterWithValue(da.SelectCommand, param.ParameterName, param.Value);
                DataTable ds = new DataTable();
                try
                {
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    Logger.Error(commandText, ex);
                }
                return ds;
            }
        }
        #endregion

        #region ExecuteScalar

        /// <summary>
        /// On SQL Server the name is treated as a table or view and nothing is looked up: "X" gives
        /// "select * from X". On Compact the stored query text for the name is read from
        /// tsysDBObjects, and the result stays empty when no row matches. The connection is opened
        /// in both cases and closed by disposal.
        /// </summary>
        public string GetReportSQL(string reportquery)
        {
            string result = "";

            using (IDbConnection lscon = NewDbConnection(ConnectionString))
            {
                OpenConn(lscon);
                if (IsSqlServer == true)
                {
                    result = "select * from " + reportquery;
                }
                else
                {
                    using (System.Data.DataTable dtresult = ExecuteDataset(lscon, "select [query] from tsysDBObjects where DBobjName=@DBobjName", NewDBParameter("@DBobjName", reportquery)))
                    {
                        if (dtresult.Rows.Count != 0)
                        {
                            result = dtresult.Rows[0]["query"].ToString();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the stored text from tsysDBObjects for either provider, returning the first row's
        /// query column, or an empty string when the name has no row.
        /// </summary>
        public string GetNoReportSQL(string reportquery)
        {
            string result = "";
            using (IDbConnection lscon = NewDbConnection(ConnectionString))
            {
                OpenConn(lscon);
                using (System.Data.DataTable dtresult = ExecuteDataset(lscon, "select [query] from tsysDBObjects where DBobjName=@DBobjName", NewDBParameter("@DBobjName", reportquery)))
                {
                    if (dtresult.Rows.Count != 0)
                    {
                        result = dtresult.Rows[0]["query"].ToString();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ExecuteScalar returns null after a logged error, and unboxing null into DateTime throws
        /// NullReferenceException, so a database failure still reaches the caller here. GETDATE is
        /// evaluated by the database, so the value is the database server's clock.
        /// </summary>
        public System.DateTime GetDBDate()
        {
            return (System.DateTime)ExecuteScalar("SELECT GetDate()");
        }

        public System.DateTime GetDBDate(IDbConnection connection)
        {
            return (System.DateTime)ExecuteScalar(connection, "SELECT GetDate()");
        }

        /// <summary>
        /// errorcode is 0 on success, SqlException.Number on SQL Server and ErrorCode on Compact;
        /// other exceptions propagate. Null parameter values become DBNull.Value. retval stays null
        /// after an error, and on success follows ExecuteScalar: null for no rows, DBNull for a
        /// null first column.
        /// </summary>
        public object ExecuteScalar(IDbConnection sqlConn, string commandText, out int errorcode, params IDbDataParameter[] parameterValues)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn, null))
            {
                object retval = null;
                errorcode = 0;
                dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;

                // Captured before opening, so the close step below runs only when this call opened
                // the connection; a caller's open connection, for instance one inside a
                // transaction, stays open.
                bool connectionIsClosed = (sqlConn.State == ConnectionState.Closed);
                foreach (IDbDataParameter param in parameterValues)
                    this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value == null ? System.DBNull.Value : param.Value);
                try
                {
                    if (connectionIsClosed)
                        OpenConn(sqlConn);
                    retval = dbCommand.ExecuteScalar();
                }
                catch (SqlException sx)
                {
                    errorcode = sx.Number;
                }
                catch (SqlCeException sqe)
                {
                    errorcode = sqe.ErrorCode;
                }
                try
                {
                    if (connectionIsClosed)
                        CloseConn(sqlConn);
                }
                catch
                {
                }
                return retval;
            }
        }

        /// <summary>
        /// Same open and close rules as the overload above, but any exception is logged with the
        /// command text and shows only as a null result, which looks the same as a query that
        /// returned no rows.
        /// </summary>
        public object ExecuteScalar(IDbConnection sqlConn, string commandText, params IDbDataParameter[] parameterValues)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn, null))
            {
                object retval = null;
                dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;

                bool connectionIsClosed = (sqlConn.State == ConnectionState.Closed);

                foreach (IDbDataParameter param in parameterValues)
                    this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value == null ? System.DBNull.Value : param.Value);
                try
                {
                    if (connectionIsClosed)
                        OpenConn(sqlConn);
                    retval = dbCommand.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    Logger.Error(commandText, ex);
                }
                try
                {
                    if (connectionIsClosed)
                        CloseConn(sqlConn);
                }
                catch
                {
                }
                return retval;
            }
        }

        /// <summary>
        /// As ExecuteScalar on the caller's connection, but every exception reaches the caller.
        /// </summary>
        public object ExecuteScalarNoErrorHandling(IDbConnection sqlConn, string commandText, params IDbDataParameter[] parameterValues)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn, null))
            {
                dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                bool connectionIsClosed = (sqlConn.State == ConnectionState.Closed);
                foreach (IDbDataParameter param in parameterValues)
                    this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value == null ? System.DBNull.Value : param.Value);
                // Opened outside the try, so the finally closes only a connection this call
                // opened; an exception from ExecuteScalar propagates after that close.
                if (connectionIsClosed)
                    OpenConn(sqlConn);
                try
                {
                    return dbCommand.ExecuteScalar();
                }
                finally
                {
                    if (connectionIsClosed)
                        CloseConn(sqlConn);
                }
            }
        }

        /// <summary>
        /// Own connection, opened and closed around the query. Parameters must be DbParameter
        /// elements, as in ExecuteDataset(string, ...), and null values become DBNull.Value. Errors
        /// are logged and null is returned.
        /// </summary>
        public object ExecuteScalar(string commandText, params object[] parameterValues)
        {
            using (IDbConnection sqlConn = NewDbConnection(ConnectionString))
            {
                using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn))
                {
                    object retval = null;
                    dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                    foreach (DbParameter param in parameterValues)
                        this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value == null ? System.DBNull.Value : param.Value);
                    OpenConn(sqlConn);
                    try
                    {
                        retval = dbCommand.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(commandText, ex);
                    }
                    CloseConn(sqlConn);
                    return retval;
                }
            }
        }
        #endregion

        public object GetCompactAutogeneratedKey(IDbConnection sqlConn)
        {
            using (IDbCommand dbCommand = this.NewDbCommand("SELECT @@IDENTITY", sqlConn))
            {
                return dbCommand.ExecuteScalar();
            }
        }

        /// <summary>
        /// The last key generated for the table on SQL Server, whatever the connection.
        /// </summary>
        public object GetAutogeneratedKeyForTable(IDbConnection sqlcon, string tableName)
        {
            // The table name is passed as a parameter rather than placed into the text. There is
            // no open call or error handling, so the connection must already be open and
            // exceptions propagate.
            using (IDbCommand dbCommand = this.NewDbCommand("SELECT IDENT_CURRENT(@TableName)", sqlcon, NewDBParameter("@TableName", tableName)))
            {
                return dbCommand.ExecuteScalar();
            }
        }

        #region ExecuteNonQuery
        /// <summary>
        /// Returns the affected row count, or -1 after a logged failure. The journal gets the
        /// command only when exactly one row changed: an UPDATE touching 3 rows returns 3 without a
        /// journal entry, and 0 rows writes nothing. A closed connection is opened and closed here,
        /// and an open one is left open.
        /// </summary>
        public int ExecuteNonQuery(IDbConnection sqlConn, string commandText, params IDbDataParameter[] parameterValues)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn))
            {
                dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                foreach (IDbDataParameter param in parameterValues)
                    this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value == null ? System.DBNull.Value : param.Value);
                int affectedrows;
                if (sqlConn.State == ConnectionState.Closed)
                {
                    try
                    {
                        OpenConn(sqlConn);
                        affectedrows = dbCommand.ExecuteNonQuery();

                        // An exception from the journal call lands in the same handler, so the
                        // result becomes -1 although the statement has already run.
                        if (affectedrows == 1)
                        {
                            _journal.AddToJournal(dbCommand);
                        }
                    }
                    catch (Exception ex)
                    {
                        affectedrows = -1;
                        Logger.Error(ex.Message + " " + commandText + " " + ex.StackTrace);
                    }
                    try
                    {
                        CloseConn(sqlConn);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        affectedrows = dbCommand.ExecuteNonQuery();
                        if (affectedrows == 1)
                        {
                            _journal.AddToJournal(dbCommand);
                        }
                    }
                    catch (Exception ex)
                    {
                        affectedrows = -1;
                        Logger.Error(commandText, ex);
                    }
                }
                return affectedrows;
            }
        }

        /// <summary>
        /// Runs a caller-built command, which must already have its Connection set, and writes
        /// nothing to the journal; ExecuteDeleteOnce relies on this so one bulk entry replaces
        /// per-row entries. The command's timeout is overwritten. The open, close and -1 rules
        /// match ExecuteNonQuery.
        /// </summary>
        public int ExecuteNonQueryWithoutJournaling(IDbCommand command)
        {
            command.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;

            int affectedrows;
            if (command.Connection.State == ConnectionState.Closed)
            {
                try
                {
                    OpenConn(command.Connection);
                    affectedrows = command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    affectedrows = -1;
                    Logger.Error(ex.Message + " " + command.CommandText + " " + ex.StackTrace);
                }
                try
                {
                    CloseConn(command.Connection);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    affectedrows = command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    affectedrows = -1;
                    Logger.Error(command.CommandText, ex);
                }
            }
            return affectedrows;
        }

        /// <summary>
        /// Null values are replaced with DBNull.Value on the caller's own parameter objects, so the
        /// change stays visible afterwards. errornumber receives ErrorCode of a SqlException or
        /// SqlCeException; any other exception is logged, leaves errornumber at 0 and still returns
        /// -1.
        /// </summary>
        public int ExecuteNonQuery(IDbConnection sqlConn, string commandText, out int errornumber, params IDbDataParameter[] parameterValues)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn))
            {
                errornumber = 0;
                dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                foreach (IDbDataParameter param in parameterValues)
                {
                    if (param.Value == null)
                    {
                        param.Value = System.DBNull.Value;
                    }
                    this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value);
                }
                bool isClosed = sqlConn.State == ConnectionState.Closed;
                int affectedrows;
                try
                {
                    if (isClosed)
                        OpenConn(sqlConn);
                    affectedrows = dbCommand.ExecuteNonQuery();
                    if (affectedrows == 1)
                    {
                        _journal.AddToJournal(dbCommand);
                    }
                }
                catch (SqlException ex)
                {
                    affectedrows = -1;
                    errornumber = ex.ErrorCode;
                }
                catch (SqlCeException exv)
                {
                    affectedrows = -1;
                    errornumber = exv.ErrorCode;
                }
                catch (Exception ex)
                {
                    affectedrows = -1;
                    Logger.Error(commandText, ex);
                }
                try
                {
                    if (isClosed)
                        CloseConn(sqlConn);
                }
                catch
                {
                }
                return affectedrows;
            }
        }

        /// <summary>
        /// Own connection, with values copied without null mapping; a newly created connection
        /// starts closed, so it is opened and closed around the statement here.
        /// </summary>
        public int ExecuteNonQuery(string commandText, params IDbDataParameter[] parameterValues)
        {
            using (IDbConnection sqlConn = NewDbConnection(ConnectionString))
            {
                using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn))
                {
                    dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                    foreach (IDbDataParameter param in parameterValues)
                        this.AddParameterWithValue(dbCommand, param.ParameterName, param.Value);
                    int affectedrows;
                    if (sqlConn.State == ConnectionState.Closed)
                    {
                        try
                        {
                            OpenConn(sqlConn);
                            affectedrows = dbCommand.ExecuteNonQuery();
                            if (affectedrows == 1)
                            {
                                _journal.AddToJournal(dbCommand);
                            }
                        }
                        catch (Exception ex)
                        {
                            affectedrows = -1;
                            Logger.Error(ex.Message + " " + commandText + " " + ex.StackTrace);
                        }
                        try
                        {
                            CloseConn(sqlConn);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            affectedrows = dbCommand.ExecuteNonQuery();
                            if (affectedrows == 1)
                            {
                                _journal.AddToJournal(dbCommand);
                            }
                        }
                        catch (Exception ex)
                        {
                            affectedrows = -1;
                            Logger.Error(commandText, ex);
                        }
                    }

                    return affectedrows;
                }
            }
        }
        #endregion

        #region ExecuteInsert


        public void ExecuteInsert(string commandText, out int id, params IDbDataParameter[] parameterValues)
        {
            id = 0;
            using (IDbConnection sqlConn = NewDbConnection(ConnectionString))
            {
                using (IDbCommand dbCommand = NewDbCommand(commandText, sqlConn))
                {
                    using (IDbCommand identityCommand = NewDbCommand("SELECT @@IDENTITY", sqlConn))
                    {
                        dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                        // The foreach casts to DbParameter, so an IDbDataParameter that is not a
                        // DbParameter throws here.
                        foreach (DbParameter param in parameterValues)
                            this.AddParameterWithValue((System.Data.Common.DbCommand)dbCommand, param.ParameterName, param.Value);
                        if (sqlConn.State == ConnectionState.Closed)
                        {
                            try
                            {
                                OpenConn(sqlConn);
                                dbCommand.ExecuteNonQuery();
                                id = int.Parse(identityCommand.ExecuteScalar().ToString());
                                _journal.AddToJournal(dbCommand);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex.Message + " " + commandText + " " + ex.StackTrace);
                            }
                            try
                            {
                                CloseConn(sqlConn);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                dbCommand.ExecuteNonQuery();
                                id = int.Parse(identityCommand.ExecuteScalar().ToString());
                                _journal.AddToJournal(dbCommand);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(commandText, ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// As the overload above, on the caller's connection, which is left as it was found.
        /// </summary>
        public void ExecuteInsert(IDbConnection sqlConn, string commandText, out int id, params IDbDataParameter[] parameterValues)
        {
            id = 0;
            using (IDbCommand dbCommand = NewDbCommand(commandText, sqlConn))
            {
                using (IDbCommand identityCommand = NewDbCommand("SELECT @@IDENTITY", sqlConn))
                {
                    dbCommand.CommandTimeout = IsSqlServer ? DEFAULT_SQL_TIME_OUT : 0;
                    foreach (IDbDataParameter param in parameterValues)
                        this.AddParameterWithValue((System.Data.Common.DbCommand)dbCommand, param.ParameterName, param.Value);
                    bool connectionIsClosed = (sqlConn.State == ConnectionState.Closed);
                    try
                    {
                        if (connectionIsClosed)
                            OpenConn(sqlConn);
                        dbCommand.ExecuteNonQuery();
                        id = int.Parse(identityCommand.ExecuteScalar().ToString());
                        _journal.AddToJournal(dbCommand);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(commandText, ex);
                    }
                    if (connectionIsClosed)
                        CloseConn(sqlConn);
                }
            }
        }
        #endregion

        /// <summary>
        /// The connection is neither opened nor closed here, so the caller must open it first. A
        /// timeout of 0 lets the statement run without limit on SQL Server. Nothing is journaled.
        /// errormessage is empty on success and holds the exception message otherwise.
        /// </summary>
        public void ExecuteUpgradeQuery(IDbConnection sqlConn, string commandText, out string errormessage)
        {
            using (DbCommand dbCommand = NewDbCommand(commandText, sqlConn))
            {


                errormessage = string.Empty;
                dbCommand.CommandTimeout = 0;
                try
                {
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    errormessage = ex.Message;
                }
            }
        }

        /// <summary>
        /// Get-or-create for a key. selectSQL must return the key as a boxed int, because (int)obj
        /// fails for long or decimal; null means missing. insertSQL runs through ExecuteScalar, so
        /// it must itself return the new key. Example: select yields null, insert returns 17,
        /// result 17. After SQL Server error 2627 the key is selected again, and any other failure
        /// gives -1. One set of parameter objects feeds all three commands, since each call copies
        /// them.
        /// </summary>
        public int GetUniqueKey(IDbConnection sqlConn, string selectSQL, string insertSQL, params IDbDataParameter[] parameterValues)
        {
            object obj = this.ExecuteScalar(sqlConn, selectSQL, parameterValues);
            int retval;
            if (obj != null)
            {
                retval = (int)obj;
            }
            else
            {
                int errornumber;
                obj = this.ExecuteScalar(sqlConn, insertSQL, out errornumber, parameterValues);

                // The journaled command gets its own copies of the parameters, and the journal
                // entry is written only when the insert succeeded.
                if (errornumber == 0 && obj != null)
                    _journal.AddToJournal(NewDbCommand(insertSQL, sqlConn, parameterValues.Select(p => NewDBParameter(p.ParameterName, p.Value ?? System.DBNull.Value)).ToArray()));
                if (errornumber == 2627)
                    retval = (int)this.ExecuteScalar(sqlConn, selectSQL, parameterValues);
                else if (obj != null)
                    retval = System.Convert.ToInt32(obj.ToString());
                else
                    retval = -1;
            }
            return retval;
        }

        /// <summary>
        /// Compact variant: the insert runs through ExecuteNonQuery, which journals it when one row
        /// changes and whose error number is not inspected, and the key is then read back with
        /// selectSQL. A null re-select makes obj.ToString() throw, and the catch turns that into -1
        /// with both statements logged.
        /// </summary>
        public int GetUniqueKeyCe(IDbConnection sqlConn, string selectSQL, string insertSQL, params IDbDataParameter[] parameterValues)
        {
            object obj = this.ExecuteScalar(sqlConn, selectSQL, parameterValues);
            int retval;
            if (obj != null)
            {
                retval = (int)obj;
            }
            else
            {
                int errornumber;
                this.ExecuteNonQuery(sqlConn, insertSQL, out errornumber, parameterValues);

                obj = this.ExecuteScalar(sqlConn, selectSQL, parameterValues);
                try
                {
                    retval = System.Convert.ToInt32(obj.ToString());
                }
                catch (Exception ex)
                {
                    retval = -1;
                    Logger.Error(selectSQL + " ; " + insertSQL, ex);

                }
            }
            return retval;
        }

        /// <summary>
        /// Deletes in batches of up to 1000 keys until a batch comes back smaller. Example: 2500
        /// matching rows delete 1000, 1000, then 500 and stop; exactly 2000 delete 1000, 1000, then
        /// get -1 from an empty select. A failed delete returns -1 and also ends the loop.
        /// </summary>
        public void ExecuteDelete(string table, string primaryKey, string condition, IDbConnection sqlcon, params JoinTable[] joinTables)
        {
            int amount = 1000;
            int result;
            do
            {
                result = ExecuteDeleteOnce(table, primaryKey, condition, sqlcon, amount, joinTables);
            } while (result >= amount);
        }

        private int ExecuteDeleteOnce(string table, string primaryKey, string condition, IDbConnection sqlcon, int amount,
            params JoinTable[] joinTables)
        {
            // Builds one JOIN per entry, each relating table.ReferencedKey to the joined table's
            // ForeignKey: table A with entry B, Id, AId gives " JOIN B ON A.Id = B.AId". With no
            // join tables the string stays empty. condition goes into the WHERE clause verbatim
            // and may refer to the joined tables.
            string joins = joinTables.Aggregate("", (current, joinTable) =>
                $"{current} JOIN {joinTable.TableName} ON {table}.{joinTable.ReferencedKey} = {joinTable.TableName}.{joinTable.ForeignKey}");

            // DISTINCT stops a key that matches several joined rows from appearing twice, so the
            // batch size counts keys rather than join rows.
            string selectQuery =
                $@"SELECT DISTINCT TOP {amount} {table}.{primaryKey} FROM {table} 
                                  {joins} WHERE {condition}";
            using (DataTable set = ExecuteDataset(sqlcon, selectQuery))
            {
                if (set.Rows.Count == 0)
                    return -1;

                // Keys go into the IN list as their text, unquoted: keys 5, 9 and 12 give IN
                // (5,9,12). The same strings are handed to the bulk journal entry.
                IEnumerable<string> ids = set.AsEnumerable().Select(x => x[0].ToString()).ToArray();
                string joinedIds = string.Join(",", ids);
                string deletequery = "DELETE FROM " + table + " WHERE " + table + "." + primaryKey + " IN (" + joinedIds + ")";
                using (IDbCommand command = NewDbCommand(deletequery, sqlcon))
                {
                    // Run without per-row journaling; a single bulk entry for the whole batch is
                    // recorded instead, and only when at least one row was deleted.
                    int amountdeleted = this.ExecuteNonQueryWithoutJournaling(command);
                    if (amountdeleted > 0)
                        _journal.AddBulkDeleteToJournal(table, ids, command);
                    return amountdeleted;
                }
            }
        }
    }
}
