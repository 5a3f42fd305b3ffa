/*
 * Names one asset type, with three icon strings named for 10, 16 and 48 and a change time.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AssetType
    {
        public int Id { get; set; }

        public string AssetTypename { get; set; }

        public string AssetTypeIcon10 { get; set; }

        public string AssetTypeIcon16 { get; set; }

        public string AssetTypeIcon48 { get; set; }

        public DateTime LastChanged { get; set; }
    }
}
