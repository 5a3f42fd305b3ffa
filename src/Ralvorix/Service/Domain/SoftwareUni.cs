/*
 * Describes one distinct software title by name, publisher, approval value and OS type code, and
 * lists the Software, LinuxSoftware and MacApplication rows that refer to it.
 */
namespace Ralvorix.Service.Domain
{
    using System;
    using System.Collections.Generic;

    public class SoftwareUni
    {
        public int SoftID { get; set; }

        public string SoftwareName { get; set; }

        public string SoftwarePublisher { get; set; }

        public int Approved { get; set; }

        public int OSType { get; set; }

        public DateTime Added { get; set; }

        public List<Software> Softwares { get; set; } = new List<Software>();

        public List<LinuxSoftware> LinuxSoftwares { get; set; } = new List<LinuxSoftware>();

        public List<MacApplication> MacApplications { get; set; } = new List<MacApplication>();

        /// <summary>
        /// Returns SoftwareName, so string conversions show the title, or null when it is unset.
        /// </summary>
        public override string ToString()
        {
            return SoftwareName;
        }
    }
}
