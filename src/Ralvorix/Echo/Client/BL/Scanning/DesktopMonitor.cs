/*
 * Plain holder for one monitor's PNPDEviceID, manufacturer and model, with no behavior.
 */
namespace Ralvorix.Echo.Client.BL.Scanning
{
    public class DesktopMonitor
    {
        public DesktopMonitor()
        {}

        public string PNPDEviceID { get; set; }
        public string MonitorManufacturer { get; set; }
        public string Model { get; set; }
    }
}
