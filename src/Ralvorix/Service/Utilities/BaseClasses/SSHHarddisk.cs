/*
 * Holds one filesystem row's size, usage, free space and mount point, all as unparsed strings.
 */
using System.Web.Script.Serialization;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class SSHHarddisk
    {
        public string Available;

        public string Filesystem;

        public string MountedOn;

        public string Size;

        public string UsePct;

        public string Used;

    }
}
