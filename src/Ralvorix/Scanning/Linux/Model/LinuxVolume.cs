/*
 * Plain holder for one storage volume's attributes, each kept as a string as assigned, with no
 * parsing or checking.
 */
namespace Ralvorix.Scanning.Linux.Model
{
    public class LinuxVolume
    {
        public string Type { get; set; }
        public string Size { get; set; }
        public string Mounted { get; set; }
        public string Path { get; set; }
        public string MountPoint { get; set; }
        public string label { get; set; }
    }
}
