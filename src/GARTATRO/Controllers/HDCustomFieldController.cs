using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached help desk custom fields (CacheItem.HDCustomField) with their values, keyed by fieldid.</summary>
    public static class HDCustomFieldController
    {
        private static Dictionary<int, HDCustomField> GetCachedCustomFields()
        {
            return (Dictionary<int, HDCustomField>)CacheController.GetFromCache(CacheItem.HDCustomField) ?? new Dictionary<int, HDCustomField>();
        }

        /// <summary>Copies of the cached fields and their values, which the caller may change freely.</summary>
        public static Dictionary<int, HDCustomField> GetClonedCachedCustomFields()
        {
            return GetCachedCustomFields().ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
        }

        internal static Dictionary<int, HDCustomField> LoadCustomFields(int? fieldId = null)
        {
            var fields = new Dictionary<int, HDCustomField>();
            var idParameter = new List<IDbDataParameter>();
            string where = "";
            if (fieldId != null)
            {
                where = " WHERE fieldid = @p1";
                idParameter.Add(DB.NewDBParameter("@p1", fieldId.Value));
            }
            using (DataTable rows = DB.ExecuteDataset("SELECT fieldid, name FROM htblcustomfields" + where, idParameter.ToArray()))
            {
                foreach (DataRow row in rows.Rows)
                {
                    int id = Utils.FixDbNull<int>(row["fieldid"]);
                    fields[id] = new HDCustomField { FieldID = id, Name = Utils.FixDbNull<string>(row["name"]) };
                }
            }
            using (DataTable rows = DB.ExecuteDataset("SELECT fieldvalueid, fieldid, [value] FROM htblcustomfieldvalues" + where, idParameter.ToArray()))
            {
                foreach (DataRow row in rows.Rows)
                {
                    HDCustomField field;
                    if (fields.TryGetValue(Utils.FixDbNull<int>(row["fieldid"]), out field))
                    {
                        int valueId = Utils.FixDbNull<int>(row["fieldvalueid"]);
                        field.Values[valueId] = new CustomFieldValue { CustomFieldValueID = valueId, Name = Utils.FixDbNull<string>(row["value"]) };
                    }
                }
            }
            return fields;
        }

        /// <summary>Reads the field and its values again into the cache; a field whose row is gone leaves the cache.</summary>
        public static void UpdateCustomField(int fieldId)
        {
            var fields = new Dictionary<int, HDCustomField>(GetCachedCustomFields());
            fields.Remove(fieldId);
            foreach (var loaded in LoadCustomFields(fieldId))
            {
                fields[loaded.Key] = loaded.Value;
            }
            CacheController.SetCacheItem(CacheItem.HDCustomField, fields);
        }

        public static void DeleteCustomField(int fieldId)
        {
            var fields = new Dictionary<int, HDCustomField>(GetCachedCustomFields());
            fields.Remove(fieldId);
            CacheController.SetCacheItem(CacheItem.HDCustomField, fields);
        }

        /// <summary>Drops the per-ticket custom field values (CacheItem.TicketCustomField), so they are read again.</summary>
        public static void ResetCustomFieldsCache()
        {
            var ticketCustomFields = CacheController.GetFromCache(CacheItem.TicketCustomField) as System.Runtime.Caching.MemoryCache;
            if (ticketCustomFields == null)
                return;
            foreach (var entry in ticketCustomFields.ToList())
            {
                ticketCustomFields.Remove(entry.Key);
            }
        }

        /// <summary>Every custom field with the number of ticket types it is linked to (linkcount), by name.</summary>
        public static DataTable LoadCustomFieldsWithLinkCount()
        {
            return DB.ExecuteDataset("SELECT htblcustomfields.*, (SELECT COUNT(*) FROM htbltickettypecustomfield WHERE htbltickettypecustomfield.fieldid = htblcustomfields.fieldid) AS linkcount FROM htblcustomfields ORDER BY htblcustomfields.name");
        }

        /// <summary>The field types a custom field may have (tsysCustomFieldTypes), by name.</summary>
        public static DataTable LoadCustomFieldTypes()
        {
            return DB.ExecuteDataset("SELECT * FROM tsysCustomFieldTypes ORDER BY typename ASC");
        }
    }
}
