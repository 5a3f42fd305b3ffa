// Stand-in for System.Data.SqlServerCe: fills tables through SqlCeCommand, and reports each row
// that an update writes through RowUpdated.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public SqlCeRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter() { }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        /// <summary>
        /// Only RowUpdated is offered; the RowUpdating event that SQL Server Compact's adapter also
        /// raises is absent here.
        /// </summary>
        public event EventHandler<SqlCeRowUpdatedEventArgs> RowUpdated;

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new SqlCeRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            RowUpdated?.Invoke(this, (SqlCeRowUpdatedEventArgs)value);
        }
    }
}
