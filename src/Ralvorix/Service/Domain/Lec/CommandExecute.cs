/*
 * Lists ways to run a command: undefined, table result, or non-query with or without schema
 * change.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum CommandExecute
    {
        Undefined,
        DataTable,
        NonQuery,
        NonQuerySchemaChanged
    }
}
