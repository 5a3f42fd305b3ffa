/*
 * Fetches every asset relation type row, ordered by name, into the caller's table.
 */
using System.Data;
using System.Web;

namespace GARTATRO.CF
{
    public static class RelationalMapping
    {
        /// <summary>
        /// Because the table is passed by ref, the caller's variable is reassigned rather than
        /// filled.
        /// </summary>
        public static void Load(ref DataTable relationTypes)
        {
            relationTypes = DB.ExecuteDataset("SELECT * FROM tsysAssetRelationTypes ORDER BY Name");
        }
    }
}
