/*
 * Pairs a path with a version string for one printer software detail, both stored as given with no
 * checks.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacPrinterSwDetail
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string infoPath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string infoVersion;

        public string InfoPath
        {
            get
            {
                return infoPath;
            }
            set
            {
                infoPath = value;
            }
        }

        /// <summary>
        /// InfoVersion is text, so ordering versions needs parsing by the caller; a plain string
        /// compare puts "10" before "9".
        /// </summary>
        public string InfoVersion
        {
            get
            {
                return infoVersion;
            }
            set
            {
                infoVersion = value;
            }
        }
    }
}
