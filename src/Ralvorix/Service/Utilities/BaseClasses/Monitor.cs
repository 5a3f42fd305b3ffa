/*
 * Describes one monitor. The constructor seeds the identifying text fields with the placeholder
 * "System Error.", leaves ManufactureDate at DateTime.MinValue, and sets the PNP id and key
 * manufacturer to empty, so a field that is never filled keeps a recognizable default.
 */
using System;
using Ralvorix.Service.Utilities.BaseClasses;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class Monitor
    {
        public Monitor()
        {
            Model = "System Error.";
            SerialNumber = "System Error.";
            VesaManufacturer = "System Error.";
            ManufactureDate = default(DateTime);
            DeviceId = "System Error.";
            PNPDEviceID = String.Empty;
            KeyManufacturer = String.Empty;
        }
        
        public string Model { get; set; }
  
        public string PNPDEviceID { get; set; }
  
        public string SerialNumber { get; set; }

        public string VesaManufacturer { get; set; }

        public string KeyManufacturer { get; set; }

        public DateTime ManufactureDate { get; set; }

        public string DeviceId { get; set; }
    }
}
