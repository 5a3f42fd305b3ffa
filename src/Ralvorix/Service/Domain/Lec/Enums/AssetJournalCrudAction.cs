/*
 * Codes for journal actions on assets; each bulk code is the single code times ten, e.g. Insert 1
 * and BulkInsert 10.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec.Enums
{
    [ComVisible(false)]
    public enum AssetJournalCrudAction
    {
        Insert = 1,
        Update = 2,
        Delete = 3,

        BulkInsert = 10,
        BulkUpdate = 20,
        BulkDelete = 30
    }
}
