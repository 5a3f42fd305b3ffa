/*
 * Wraps a string dictionary in an indexer that falls back instead of throwing: blank keys give an
 * empty string, unknown keys give back the key itself, and stored values that are blank or match
 * the ek.bqw value give an empty string.
 */
namespace Ralvorix.Service.Utilities
{
    using System;
    using System.Collections.Generic;

    public class ResourceBundle
    {
        private readonly Dictionary<string, string> _table;

        public ResourceBundle(Dictionary<string, string> table)
        {
            // A null table is replaced by an empty one, so the indexer never reads a null
            // dictionary.
            if (table == null)
            {
                this._table = new Dictionary<string, string>();
                return;
            }
            this._table = table;
        }

        public string this[string key]
        {
            get
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    return string.Empty;
                }
                if (!this._table.ContainsKey(key))
                {
                    return key;
                }
                if (string.IsNullOrWhiteSpace(this._table[key]) || this._table[key].ToLowerInvariant() == ek.bqw(-1798139243))
                {
                    return string.Empty;
                }
                return this._table[key];
            }
            set
            {
                this._table[key] = value;
            }
        }
    }
}
