/*
 * Links one MAC address string to an asset, with a long key and a change time.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AssetMacAddress
    {
        public long MacID { get; set; }

        public int AssetID { get; set; }

        public string Mac { get; set; }

        public DateTime LastChanged { get; set; }
    }
}
