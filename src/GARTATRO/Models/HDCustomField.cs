using System.Collections.Generic;
using System.Linq;

namespace GARTATRO.Models
{
    /// <summary>A help desk custom field (htblcustomfields) with its values keyed by fieldvalueid.</summary>
    public class HDCustomField
    {
        public int FieldID { get; set; }
        public string Name { get; set; }
        public Dictionary<int, CustomFieldValue> Values { get; set; } = new Dictionary<int, CustomFieldValue>();

        public HDCustomField Clone()
        {
            var clone = (HDCustomField)MemberwiseClone();
            clone.Values = Values.ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
            return clone;
        }
    }
}
