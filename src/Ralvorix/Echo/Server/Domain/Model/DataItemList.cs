/*
 * Extends List<DataItem> with an Add overload that takes a key and a value as two strings.
 */
using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class DataItemList : List<DataItem>
    {
        public DataItemList()
        {

        }

        /// <summary>
        /// Wraps the pair in a new DataItem and appends it, so duplicate keys are kept as separate
        /// entries.
        /// </summary>
        public void Add(string key, string value)
        {
            var dataitem = new DataItem
            {
                Key = key,
                Value = value
            };
            Add(dataitem);
        }
    }
}
