using System;

namespace GARTATRO.Models
{
    /// <summary>A DalteLor agent's asset (tblDalteLorAsset).</summary>
    public class DalteLorAsset
    {
        public Guid DalteLorAssetID { get; set; }
    }
}
