/*
 * Holds one printer's name, page counters, status and serial number as text, plus a list of Toner
 * entries with numeric maximum and remaining levels. Only the name and the toner list start
 * non-null.
 */
using System.Web.Script.Serialization;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class Printer
    {
        public string PrinterName = string.Empty;

        public string PrintedPages;

        public string PrintedColorPages;

        public string PrintedMonoPages;

        public string PrinterStatus;

        public List<Toner> Toners = new List<Toner>();

        public string Serialnumber;

        public class Toner
        {
            public string Color;

            public int ColorNr;

            public int MaximumTonerLevel;

            public string Name;

            public int Number;

            public int RemainingTonerLevel;
        }
    }
}
