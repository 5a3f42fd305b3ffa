using System.Collections.Generic;

namespace GARTATRO.Models.Citrix
{
    /// <summary>A storage repository of a pool (tblCitrixStorage), with the host's block devices on it and its disk images when loaded.</summary>
    public class CitrixStorage
    {
        public int StorageId { get; set; }
        public int PoolId { get; set; }
        public List<CitrixPhysicalBlockDevice> CitrixPhysicalBlockDevices { get; set; } = new List<CitrixPhysicalBlockDevice>();
        public List<CitrixVirtualDiskImage> CitrixVirtualDiskImages { get; set; } = new List<CitrixVirtualDiskImage>();
    }
}
