/*
 * Holds a registry root key, key name and value name as plain strings.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class ScanRegistry
    {
        public ScanRegistry()
        { }

        public string Rootkey { get; set; }

        public string KeyName { get; set; }

        public string ValueName { get; set; }
    }
}
