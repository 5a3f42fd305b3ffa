/*
 * Lists operation scopes by content (schema, data, blobs) and by target (Azure, SQLite, SQL
 * Server).
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum Scope
    {
        Schema,
        SchemaData,
        SchemaDataBlobs,
        SchemaDataAzure,
        DataOnly,
        DataOnlyForSqlServer,
        SchemaDataSQLite,
        SchemaSQLite,
        DataOnlyForSqlServerIgnoreIdentity
    }

}
