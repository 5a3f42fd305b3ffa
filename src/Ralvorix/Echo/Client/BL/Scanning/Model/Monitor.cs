/*
 * Describes one monitor found during a scan and writes it as XML monitor elements through
 * IScanResult.ToXml. The constructor fills every text field with a default, either Unknown.Value
 * or an empty string. A scanner only has to set what it actually read. ToXml can write back to
 * SerialNumber, so calling it changes the object as well as reading it.
 */
using System;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
    public class Monitor : IScanResult
    {
        /// <summary>
        /// Model, serials, VESA manufacturer and DeviceId default to Unknown.Value. PNPDEviceID and
        /// KeyManufacturer default to empty, so an unread monitor still serializes with all
        /// elements present.
        /// </summary>
        public Monitor()
        {
            Model = Unknown.Value;
            this.SerialNumber = Unknown.Value;
            this.SerialHex = Unknown.Value;
            this.VesaManufacturer = Unknown.Value;
            // A new DateTime is 0001-01-01, so an unset date is written as "0001-01-01Z".
            this.ManufactureDate = new DateTime();
            this.DeviceId = Unknown.Value;
            PNPDEviceID = string.Empty;
            this.KeyManufacturer = string.Empty;
        }

        private string _model;

        private string _pnpDeviceID;

        private string _serialNumber;


        private string _serialHex;

        private string _vesaManufacturer;

        private string _keyManufacturer;

        private DateTime _manufactureDate;

        private string _deviceId;

        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string PNPDEviceID
        {
            get { return _pnpDeviceID; }
            set { _pnpDeviceID = value; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        public string SerialHex
        {
            get { return _serialHex; }
            set { _serialHex = value; }
        }

        public string VesaManufacturer
        {
            get { return _vesaManufacturer; }
            set { _vesaManufacturer = value; }
        }

        public string KeyManufacturer
        {
            get { return _keyManufacturer; }
            set { _keyManufacturer = value; }
        }

        public DateTime ManufactureDate
        {
            get { return _manufactureDate; }
            set { _manufactureDate = value; }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        public string ToXml()
        {
            // A serial that is blank after trimming is replaced with "zNoSerial". The replacement
            // is stored in the property, so later reads and later ToXml calls see it.
            if (MyStrings.Trim(SerialNumber) == string.Empty)
            {
                SerialNumber = "zNoSerial";
            }


            // The elements are written in a fixed order. DeviceId is kept on the object but is not
            // included in the output.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<monitor_model>" + MyStrings.XMLEncode(MyStrings.Trim(this.Model)) + "</monitor_model>");
            sb.AppendLine("<monitor_serialnumber>" + MyStrings.XMLEncode(MyStrings.Trim(SerialNumber)) + "</monitor_serialnumber>");
            sb.AppendLine("<monitor_vesamanufacturer>" + MyStrings.XMLEncode(MyStrings.Trim(VesaManufacturer)) + "</monitor_vesamanufacturer>");
            // The date is formatted as year-month-day and a literal "Z" is appended; no time part
            // is written. For example, March 5, 2019 becomes "2019-03-05Z".
            sb.AppendLine("<monitor_manufacturedate>" + MyStrings.XMLEncode(ManufactureDate.ToString("yyyy-MM-dd") + "Z") + "</monitor_manufacturedate>");
            sb.AppendLine("<monitor_pnpdevid>" + MyStrings.XMLEncode(MyStrings.Trim(PNPDEviceID)) + "</monitor_pnpdevid>");
            sb.AppendLine("<monitor_keymanufacturer>" + MyStrings.XMLEncode(MyStrings.Trim(KeyManufacturer)) + "</monitor_keymanufacturer>");
            sb.AppendLine("<monitor_serialhex>" + MyStrings.XMLEncode(MyStrings.Trim(SerialHex)) + "</monitor_serialhex>");
            return sb.ToString();
        }


    }


}
