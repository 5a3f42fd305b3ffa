/*
 * Holds the Lasttime and decimal Scantime of an asset's last scan for one CFGcode value.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class LastScan
    {
        public int AssetID { get; set; }

        public int CFGcode { get; set; }

        public DateTime Lasttime { get; set; }

        public decimal Scantime { get; set; }
    }
}
