/*
 * Records one application on an asset, with its version, an optional install date and the
 * SoftwareUni entry it refers to through SoftId.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class MacApplication : IEntity
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int SoftId { get; set; }

        public string Version { get; set; }

        public DateTime? InstallDate { get; set; }

        public DateTime LastChanged { get; set; }
        public SoftwareUni SoftwareUni { get; set; }
    }
}
