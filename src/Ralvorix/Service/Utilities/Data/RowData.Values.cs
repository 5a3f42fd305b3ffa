using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.Data
{
    /// <summary>
    /// One row read from a data reader: its column values by name, and the row it was read under.
    /// </summary>
    public partial class RowData
    {
        private readonly Dictionary<string, object> _values;

        public RowData(RowData parent, Dictionary<string, object> values)
        {
            Parent = parent;
            _values = values;
        }

        public RowData Parent { get; }

        public Dictionary<string, object> ToDictionary()
        {
            return new Dictionary<string, object>(_values);
        }
    }
}
