/*
 * Records one installed program on one asset: its version, an optional install date and two
 * nullable flags, linked to SoftwareUni through SoftID.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class Software
    {
        public int SoftwareID { get; set; }

        public int AssetID { get; set; }

        public int SoftID { get; set; }

        public SoftwareUni SoftwareUni { get; set; }

        public string SoftwareVersion { get; set; }

        public DateTime? Installdate { get; set; }

        public DateTime Lastchanged { get; set; }

        public bool? CurrentUser { get; set; }

        public bool? MSI { get; set; }
    }
}
