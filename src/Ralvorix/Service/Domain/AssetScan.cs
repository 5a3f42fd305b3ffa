/*
 * Holds one scan's raw byte content with its asset and data Guids and its scan date.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AssetScan
    {
        public Guid AssetId { get; set; }
        public Guid AssetDataId { get; set; }
        public byte[] Content { get; set; }
        public DateTime ScanDate { get; set; }
    }
}
