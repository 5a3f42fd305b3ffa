/*
 * Configuration entry pairing a ConfigItemType with a DataItemList of settings.
 */
using Ralvorix.Echo.Server.Domain.Enum;
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class DalteLorConfigItem
    {
        /// <summary>
        /// Leaves Settings null; only the typed constructor creates the list.
        /// </summary>
        public DalteLorConfigItem()
        {
        }

        public DalteLorConfigItem(ConfigItemType type)
        {
            Type = type;
            Settings = new DataItemList();
        }

        public ConfigItemType Type { get; set; }

        public DataItemList Settings { get; set; }
    }
}
