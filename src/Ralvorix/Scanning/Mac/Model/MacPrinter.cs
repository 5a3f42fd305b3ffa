/*
 * Describes one printer found by a scan as nine string properties over private fields. There is no
 * parsing or validation, so values keep the exact text they were given and stay null until set.
 * Fields are hidden from the debugger, so each value appears only under its property.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacPrinter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        /// <summary>
        /// Backs the Default property; the field and property names differ, so a search for one
        /// name will not find the other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string isDefault;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string driverVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ppd;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ppdFileVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string printServer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string postScriptVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string uri;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string status;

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

        /// <summary>
        /// Default is a string rather than a bool, so any yes or no test must be done by the caller
        /// on the text.
        /// </summary>
        public string Default
        {
            get
            {
                return isDefault;
            }
            set
            {
                isDefault = value;
            }
        }

        public string DriverVersion
        {
            get
            {
                return driverVersion;
            }
            set
            {
                driverVersion = value;
            }
        }

        /// <summary>
        /// PPD and PPDFileVersion are independent, and setting one leaves the other untouched.
        /// </summary>
        public string PPD
        {
            get
            {
                return ppd;
            }
            set
            {
                ppd = value;
            }
        }

        public string PPDFileVersion
        {
            get
            {
                return ppdFileVersion;
            }
            set
            {
                ppdFileVersion = value;
            }
        }

        public string PrintServer
        {
            get
            {
                return printServer;
            }
            set
            {
                printServer = value;
            }
        }

        public string PostScriptVersion
        {
            get
            {
                return postScriptVersion;
            }
            set
            {
                postScriptVersion = value;
            }
        }

        /// <summary>
        /// URI is held as plain text and never turned into a System.Uri, so a malformed value is
        /// stored without error.
        /// </summary>
        public string URI
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        /// <summary>
        /// Status is kept as text, and no set of allowed values is enforced.
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
    }
}
