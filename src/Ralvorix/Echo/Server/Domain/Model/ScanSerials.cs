/*
 * Holds product, registry key, serial id and value strings plus a Variations flag, all plain
 * settable properties.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class ScanSerials
    {
        public ScanSerials()
        { }

        public string Product { get; set; }

        public string Regkey { get; set; }

        public string SerialID { get; set; }

        public string Value { get; set; }

        public bool Variations { get; set; }
    }
}
