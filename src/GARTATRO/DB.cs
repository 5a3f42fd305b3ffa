using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Text.RegularExpressions;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;

namespace GARTATRO
{
    /// <summary>
    /// The web console's data access. IsSqlServer and the connection string are what
    /// Global.SetDatabaseInfo stores in the cache; they pick SqlClient or SQL Server Compact for
    /// every connection, command and parameter. Errors reach the caller as exceptions.
    /// </summary>
    public static class DB
    {
        private const int DEFAULT_SQL_TIME_OUT = 6000;

        private static bool IsSqlServer => CacheController.GetFromCache(CacheItem.IsSqlServer) as bool? ?? false;
        private static string ConnectionString => (string)CacheController.GetFromCache(CacheItem.ConnectionString);

        public static IDbConnection NewDbConnection()
        {
            return NewDbConnection(ConnectionString);
        }

        public static IDbConnection NewDbConnection(string connectionString)
        {
            if (IsSqlServer)
                return new SqlConnection(connectionString);
            return new SqlCeConnection(connectionString);
        }

        /// <summary>Opens the connection when it is closed, so the command can run at once.</summary>
        public static DbCommand NewDbCommand(string commandText, IDbConnection connection, params IDbDataParameter[] parameters)
        {
            if (connection.State == ConnectionState.Closed)
                connection.Open();
            DbCommand command;
            if (IsSqlServer)
                command = new SqlCommand(commandText, (SqlConnection)connection) { CommandTimeout = DEFAULT_SQL_TIME_OUT };
            else
                command = new SqlCeCommand(commandText, (SqlCeConnection)connection);
            foreach (IDbDataParameter param in parameters ?? new IDbDataParameter[0])
                command.Parameters.Add(NewDBParameter(param.ParameterName, param.Value));
            return command;
        }

        public static DbParameter NewDBParameter(string name, object value)
        {
            if (IsSqlServer)
                return new SqlParameter(name, value ?? DBNull.Value);
            return new SqlCeParameter(name, value ?? DBNull.Value);
        }

        private static DbDataAdapter NewDbDataAdapter(DbCommand selectCommand)
        {
            if (IsSqlServer)
                return new SqlDataAdapter((SqlCommand)selectCommand);
            return new SqlCeDataAdapter((SqlCeCommand)selectCommand);
        }

        /// <summary>Reports read without waiting for writers' locks on SQL Server.</summary>
        private static string ReadUncommitted(string commandText, bool readUncommitted)
        {
            return readUncommitted && IsSqlServer ? "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED; " + commandText : commandText;
        }

        #region ExecuteDataset

        public static DataTable ExecuteDataset(string commandText, params IDbDataParameter[] parameterValues)
        {
            return Fill(commandText, 0, 0, parameterValues);
        }

        public static DataTable ExecuteDataset(string commandText, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            return Fill(ReadUncommitted(commandText, readUncommitted), 0, 0, parameterValues);
        }

        /// <summary>One page of the result: maxRecords rows from row startRecord (0-based).</summary>
        public static DataTable ExecuteDataset(string commandText, int startRecord, int maxRecords, params IDbDataParameter[] parameterValues)
        {
            return Fill(commandText, startRecord, maxRecords, parameterValues);
        }

        public static DataTable ExecuteDataset(string commandText, int startRecord, int maxRecords, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            return Fill(ReadUncommitted(commandText, readUncommitted), startRecord, maxRecords, parameterValues);
        }

        /// <summary>The query's result, kept in the site's cache under key for that many minutes.</summary>
        public static DataTable GetDataFromCache(bool readUncommitted, int minutes, string key, string commandText)
        {
            var table = System.Web.HttpRuntime.Cache[key] as DataTable;
            if (table == null)
            {
                table = ExecuteDataset(commandText, readUncommitted);
                System.Web.HttpRuntime.Cache.Insert(key, table, null, DateTime.Now.AddMinutes(minutes), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return table;
        }

        private static DataTable Fill(string commandText, int startRecord, int maxRecords, IDbDataParameter[] parameterValues)
        {
            using (IDbConnection connection = NewDbConnection())
            using (DbCommand command = NewDbCommand(commandText, connection, parameterValues))
            using (DbDataAdapter adapter = NewDbDataAdapter(command))
            {
                var table = new DataTable();
                if (maxRecords > 0)
                    adapter.Fill(startRecord, maxRecords, table);
                else
                    adapter.Fill(table);
                return table;
            }
        }

        #endregion

        public static object ExecuteScalar(string commandText, params IDbDataParameter[] parameterValues)
        {
            using (IDbConnection connection = NewDbConnection())
            using (DbCommand command = NewDbCommand(commandText, connection, parameterValues))
            {
                return command.ExecuteScalar();
            }
        }

        public static object ExecuteScalar(string commandText, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            return ExecuteScalar(ReadUncommitted(commandText, readUncommitted), parameterValues);
        }

        public static int ExecuteNonQuery(string commandText, params IDbDataParameter[] parameterValues)
        {
            using (IDbConnection connection = NewDbConnection())
            using (DbCommand command = NewDbCommand(commandText, connection, parameterValues))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the insert and reads @@IDENTITY on the same open connection, so id is the
        /// identity of this insert.
        /// </summary>
        public static void ExecuteInsert(string commandText, out int id, params IDbDataParameter[] parameterValues)
        {
            using (IDbConnection connection = NewDbConnection())
            using (DbCommand command = NewDbCommand(commandText, connection, parameterValues))
            using (DbCommand identity = NewDbCommand("SELECT @@IDENTITY", connection))
            {
                command.ExecuteNonQuery();
                id = Convert.ToInt32(identity.ExecuteScalar());
            }
        }

        public static DateTime GetDBDate()
        {
            return Convert.ToDateTime(ExecuteScalar("SELECT GETDATE()"));
        }

        #region Reports and database objects

        /// <summary>
        /// On SQL Server a report is a view, selected by name; on Compact its query text is the
        /// tsysDBObjects row of that name.
        /// </summary>
        public static string GetReportQuery(string reportquery)
        {
            if (IsSqlServer)
                return "SELECT * FROM " + reportquery;
            return GetObjectQuery(reportquery);
        }

        /// <summary>The query text of a database object: on SQL Server its definition, on Compact its tsysDBObjects row.</summary>
        public static string GetObjectQuery(string objectName)
        {
            if (IsSqlServer)
                return Convert.ToString(ExecuteScalar("SELECT OBJECT_DEFINITION(OBJECT_ID(@name))", NewDBParameter("@name", objectName)));
            return Convert.ToString(ExecuteScalar("SELECT [query] FROM tsysDBObjects WHERE DBobjName = @name", NewDBParameter("@name", objectName)));
        }

        /// <summary>
        /// A saved report's query, as the report editor shows it, and its title (tsysreports). On
        /// SQL Server the report is a view: the CREATE VIEW ... AS that its definition begins with is left off.
        /// </summary>
        public static string GetReportSQL(string reportquery, out string title)
        {
            title = Convert.ToString(ExecuteScalar("SELECT Reporttitle FROM tsysreports WHERE Reportquery = @reportquery", NewDBParameter("@reportquery", reportquery)));
            string query = GetObjectQuery(reportquery);
            return IsSqlServer ? Regex.Replace(query, @"^\s*CREATE\s+VIEW\s+\S+\s+AS\s+", "", RegexOptions.IgnoreCase) : query;
        }

        public static DataTable ExecuteReport(string reportquery, out string error, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            error = "";
            return ExecuteDataset(GetReportQuery(reportquery), readUncommitted, parameterValues);
        }

        /// <summary>On SQL Server the object is a stored procedure; on Compact its query text from tsysDBObjects runs.</summary>
        public static DataTable ExecuteObject(string objectName, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            if (!IsSqlServer)
                return ExecuteDataset(GetObjectQuery(objectName), parameterValues);
            using (IDbConnection connection = NewDbConnection())
            using (DbCommand command = NewDbCommand(objectName, connection, parameterValues))
            using (DbDataAdapter adapter = NewDbDataAdapter(command))
            {
                command.CommandType = CommandType.StoredProcedure;
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        public static DataTable ExecuteObject(string objectName, out string error, bool readUncommitted, params IDbDataParameter[] parameterValues)
        {
            error = "";
            return ExecuteObject(objectName, readUncommitted, parameterValues);
        }

        /// <summary>Report queries may only read: a statement that changes data or schema is refused.</summary>
        public static void CheckIfReportIsAllowed(string query)
        {
            string code = Regex.Replace(query ?? "", @"'(?:[^']|'')*'|\[[^\]]*\]", "''");
            if (Regex.IsMatch(code, @"\b(INSERT|UPDATE|DELETE|DROP|ALTER|CREATE|TRUNCATE|EXEC|EXECUTE|MERGE|GRANT|REVOKE)\b", RegexOptions.IgnoreCase))
                throw new CustomException("This report contains a statement that changes the database. Reports may only select data.");
        }

        public static void UpdateReportTotal(string reportquery, int total)
        {
            ExecuteNonQuery("UPDATE tsysreports SET Total = @total WHERE Reportquery = @reportquery", NewDBParameter("@total", total), NewDBParameter("@reportquery", reportquery));
        }

        #endregion

        /// <summary>Opens a connection; on failure gives the provider's message and error number.</summary>
        public static bool Connectionsuccess(out string message, out int errorcode)
        {
            message = "";
            errorcode = 0;
            try
            {
                using (IDbConnection connection = NewDbConnection())
                    connection.Open();
                return true;
            }
            catch (SqlException ex)
            {
                message = ex.Message;
                errorcode = ex.Number;
            }
            catch (SqlCeException ex)
            {
                message = ex.Message;
                errorcode = ex.NativeError;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                errorcode = -1;
            }
            return false;
        }

        /// <summary>The database holds the 5.0 schema when tsysconfig carries a schema version.</summary>
        public static bool IsVersion50()
        {
            try
            {
                object version = ExecuteScalar("SELECT schemaversion FROM tsysconfig");
                return version != null && version != DBNull.Value;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
