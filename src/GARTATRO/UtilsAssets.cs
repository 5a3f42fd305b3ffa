using System.Collections.Generic;
using System.Data;

namespace GARTATRO
{
    public static partial class Utils
    {
        /// <summary>
        /// The table with one row for each value of the key column (a relation joined to several
        /// rows comes once): the first of them when keepFirst, else the last. The copy is named tableName.
        /// </summary>
        public static DataTable RemoveDuplicateRows(DataTable table, string tableName, string keyColumn, bool keepFirst)
        {
            var rows = new Dictionary<object, DataRow>();
            var order = new List<object>();
            foreach (DataRow row in table.Rows)
            {
                object key = row[keyColumn];
                if (!rows.ContainsKey(key))
                {
                    order.Add(key);
                    rows[key] = row;
                }
                else if (!keepFirst)
                {
                    rows[key] = row;
                }
            }

            DataTable result = table.Clone();
            result.TableName = tableName;
            foreach (object key in order)
            {
                result.ImportRow(rows[key]);
            }

            return result;
        }
    }
}
