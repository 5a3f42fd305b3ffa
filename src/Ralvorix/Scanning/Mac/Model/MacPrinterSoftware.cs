/*
 * Groups one named printer software entry with Details, a list of detail records that starts empty
 * and is a public field callers fill directly.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacPrinterSoftware
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        public List<MacPrinterSwDetail> Details = new List<MacPrinterSwDetail>();

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
