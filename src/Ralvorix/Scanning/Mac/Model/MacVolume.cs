/*
 * Plain data holder for one macOS volume, with every property kept as text, including sizes and
 * the writable flag, so nothing is parsed or validated here.
 */
namespace Ralvorix.Scanning.Mac.Model
{
    public class MacVolume
    {
        public string Name { get; set; }

        public string BSDName { get; set; }

        public string FileSystem { get; set; }

        public string FreeSpace { get; set; }

        public string MountPoint { get; set; }

        public string Capacity { get; set; }

        public string Writable { get; set; }

        public string Content { get; set; }
    }
}
