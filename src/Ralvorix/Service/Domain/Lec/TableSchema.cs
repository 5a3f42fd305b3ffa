namespace Ralvorix.Service.Domain.Lec
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class TableSchema.
    /// </summary>
    [ComVisible(false)]
    public class TableSchema
    {
        /// <summary>
        /// Gets the list of columns associated with a table schema.
        /// </summary>
        /// <value>The list of columns associated with a table schema.</value>
        public List<ColumnSchema> Columns { get; private set; } = new List<ColumnSchema>();

        /// <summary>
        /// Gets a list of column names that are primary key columns.
        /// </summary>
        /// <value>The list of column names that are primary key columns..</value>
        public List<string> PrimaryKey { get; private set; } = new List<string>(1);

        /// <summary>
        /// Gets the list of foreign keys.
        /// </summary>
        /// <value>The list of foreign keys.</value>
        public List<ForeignKeySchema> ForeignKeys { get; private set; } = new List<ForeignKeySchema>();

        /// <summary>
        /// Gets the list of indexes.
        /// </summary>
        /// <value>The list of indexes.</value>
        public List<IndexSchema> Indexes { get; private set; } = new List<IndexSchema>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableSchema" /> class.
        /// </summary>
        /// <param name="name">The name of the table.</param>
        /// <param name="schema">The schema.</param>
        public TableSchema(string name, string schema)
        {
            TableName = name;
            TableSchemaName = schema;
        }

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        public string TableName { get; private set; }

        /// <summary>
        /// Gets the name of the table schema.
        /// </summary>
        /// <value>The name of the table schema.</value>
        public string TableSchemaName { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // With a null, empty or whitespace schema only the table name is returned. Otherwise
            // the result is "schema.table", for example "dbo.Users".
            return string.IsNullOrWhiteSpace(TableSchemaName) ? TableName : $"{TableSchemaName}.{TableName}";
        }

        /// <summary>
        /// To the SQL string.
        /// </summary>
        /// <returns></returns>
        public string ToSqlString()
        {
            // Each part is wrapped in brackets separately, for example "[dbo].[Users]". Brackets
            // inside the names are not escaped.
            return string.IsNullOrWhiteSpace(TableSchemaName) ? $"[{TableName}]" : $"[{TableSchemaName}].[{TableName}]";
        }
    }
}
