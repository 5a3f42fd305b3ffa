/*
 * Turns database reader rows into RowData objects and splits a sequence of RowData into batches
 * whose estimated JSON size stays under a request limit. ParseRowData streams one RowData per row,
 * each with the given parent and keyed by column name. GetChunkedRowData serializes each row to
 * measure it and groups rows greedily in input order. Both are lazy iterators, so the reader must
 * stay open until enumeration ends.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Ralvorix.Service.Utilities.ELinq;
using Newtonsoft.Json;

namespace Ralvorix.Service.Utilities.Data
{
    public partial class RowData
    {
        /// <summary>
        /// Each column becomes a dictionary entry. A blank name becomes NoNameColumn plus the
        /// column's one-based position, so an unnamed third column is NoNameColumn3; two columns
        /// with the same name make Dictionary.Add throw.
        /// </summary>
        private static IEnumerable<RowData> ParseRowData(DbDataReader dataReader, RowData parent)
        {
            while (dataReader.Read())
            {
                var fieldCount = dataReader.FieldCount;
                var binaryTypes = new List<string>(32) { "binary", "varbinary", "image", "rowversion", "timestamp" };
                var dict = new Dictionary<string, object>(fieldCount);

                for (var i = 0; i < fieldCount; i++)
                {
                    var columnName = dataReader.GetName(i);
                    var value = dataReader.GetValue(i);
                    if (dataReader.GetFieldType(i) != null && binaryTypes.Contains(dataReader.GetFieldType(i).ToString().ToLowerInvariant()))
                    {
                        // When the field type's lower-cased name is in the binary list, the value
                        // is replaced by its string form with trailing NUL, CR and LF characters
                        // removed.
                        value = dataReader.GetValue(i).ToString().TrimEnd('\0', '\r', '\n');
                    }
                    dict.Add(string.IsNullOrWhiteSpace(columnName) ? $"NoNameColumn{i + 1}" : columnName, value);
                }

                yield return new RowData(parent, dict);
            }
        }

        public static IEnumerable<List<RowData>> GetChunkedRowData(IEnumerable<RowData> rowData, double maxAwsSizePerReq)
        {
            // Sizes are UTF-8 byte counts of JSON fragments; numbers are written as long.MaxValue
            // so each estimate counts the longest 64-bit value.
            var footerBytesCount = Encoding.UTF8.GetBytes("}]}}}").Length;//Bytes
            var headerBytesCount = Encoding.UTF8.GetBytes(
            "{\"PutRequest\":{\"Item\":{\"LastChanged\":{\"N\":\"" + long.MaxValue +
            "\"}}},\"DeleteRequest\":{\"Key\":{\"LastChanged\":{\"N\":\"" + long.MaxValue +
            "\"}}}},{\"PutRequest\":{\"Item\":{}}},{\"DeleteRequest\":{\"Key\":{\"LastChanged\":{\"N\":\"" + long.MaxValue +
            "\"}}}}").Length;//Bytes
            var rowDataSizeHeader = Encoding.UTF8.GetBytes("{\"PutRequest\":{\"Item\":{\"LastChanged\":{\"N\":\"" + long.MaxValue +
            "\"}}}},").Length;//Bytes
            var dynamicFooterCount = 0;
            var masterRowData = new List<RowData>();
            dynamicFooterCount += headerBytesCount;

            // Bytes for one extra put request are reserved on every check, serialized with the
            // same settings as the rows.
            var rowDataInsert = new Dictionary<string, string>
            {
                {"Id", long.MaxValue.ToString()},
                {"StatusId", long.MaxValue.ToString()},
                {"LastChanged", long.MaxValue.ToString()},
                {"LastChangedUtc", "2018-03-15T15:53:00"}
            };
            var rowDataInsertDic = new Dictionary<string, Dictionary<string, string>>
            {
                {"PutRequest", rowDataInsert}
            };

            var rowDataInsertJson = JsonConvert.SerializeObject(rowDataInsertDic, Formatting.None, JSON.SerializerSettings.Aws);
            var rowDataInsertBytesCount = Encoding.UTF8.GetBytes(rowDataInsertJson).Length;

            foreach (var contextData in rowData)
            {
                var json = JsonConvert.SerializeObject(contextData.ToDictionary(), Formatting.None, JSON.SerializerSettings.Aws);
                var jsonBytesCount = Encoding.UTF8.GetBytes(json).Length;

                // A row joins the current batch only if the running total plus its JSON, its
                // per-row header, a footer and the reserved insert stays below the limit. An
                // accepted row adds its JSON, header and footer bytes to the total.
                if (dynamicFooterCount + jsonBytesCount + rowDataSizeHeader + footerBytesCount + rowDataInsertBytesCount < maxAwsSizePerReq)
                {
                    masterRowData.Add(contextData);
                    dynamicFooterCount += jsonBytesCount + rowDataSizeHeader + footerBytesCount;
                }
                else
                {
                    // Otherwise the current batch is emitted and a new one starts with this row,
                    // whose count restarts from the header plus the row's JSON and per-row header.
                    yield return masterRowData;
                    masterRowData = new List<RowData>
                        {
                        contextData
                    };
                    dynamicFooterCount = headerBytesCount + jsonBytesCount + rowDataSizeHeader;
                }
            }
            // The final batch is emitted only when it holds rows.
            if (!masterRowData.IsNullOrEmpty())
            {
                yield return masterRowData;
            }
        }
    }
}
