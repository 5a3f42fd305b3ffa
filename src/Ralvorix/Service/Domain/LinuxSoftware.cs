/*
 * Records one package installed on an asset, with its version, release, architecture, package
 * states and install date, linked to its shared SoftwareUni entry.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class LinuxSoftware : IEntity
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int SoftwareUniId { get; set; }

        public string Version { get; set; }

        public string Release { get; set; }

        public string Architecture { get; set; }

        public string Desired { get; set; }

        public string Status { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// This is kept as a string, unlike the DateTime? install date on MacApplication, so no
        /// date parsing happens here.
        /// </summary>
        public string InstallDate { get; set; }

        public DateTime LastChanged { get; set; }
        public SoftwareUni SoftwareUni { get; set; }
    }
}
