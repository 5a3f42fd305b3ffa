/*
 * Plain data holder with no logic: whoever loads it sets each value, and nothing here checks or
 * links its ids.
 */
using System;
using GARTATRO.Enums;

namespace GARTATRO.Models
{
    /// <summary>A DalteLor agent's asset (tblDalteLorAsset), with what the agent list shows of its group and asset.</summary>
    public class DalteLorAsset
    {
        public Guid DalteLorAssetID { get; set; }
        /// <summary>
        /// Null when the agent's asset has no asset row linked.
        /// </summary>
        public int? AssetID { get; set; }
        /// <summary>
        /// Null when no group is set.
        /// </summary>
        public Guid? DalteLorGroupID { get; set; }
        public DalteLorAssetState Status { get; set; }
        public string Computer { get; set; }
        public string DalteLorGroupName { get; set; }
        public string ComputerUnique { get; set; }
        public string Domain { get; set; }
        public string UserName { get; set; }
        public string LastknownIP { get; set; }
        public string OScode { get; set; }
        public int? SP { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Null when no time is recorded.
        /// </summary>
        public DateTime? LastDalteLor { get; set; }
    }
}
