using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain.Extentions
{
    /// <summary>
    /// One [section] of an ini file: its key=value lines.
    /// </summary>
    public class ININode
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ININode(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Add(string key, string value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Null for a key the section does not hold.
        /// </summary>
        public string Get(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }
    }
}
