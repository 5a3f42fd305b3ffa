/*
 * Holds a single file name as a plain settable property.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class ScanFile
    {
        public ScanFile()
        { }

        public string FileName { get; set; }
    }
}
