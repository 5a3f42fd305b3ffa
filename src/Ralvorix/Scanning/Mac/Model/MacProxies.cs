/*
 * Records one set of proxy settings: a configuration method, several per-protocol enable flags,
 * passive FTP and auto discovery flags, a simple hostname exclusion flag and a list of exceptions.
 * All flags are strings rather than bools and are stored exactly as assigned, so null means only
 * that nothing was set. The exceptions list is created empty with the object and filled directly
 * by callers.
 */
using System.Collections;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacProxies
    {
        /// <summary>
        /// Each backing field is hidden from the debugger, so values show only under their
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string configurationMethod;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string excludeSimpleHostnames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ftpPassive;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string autoDiscoveryEnabled;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ftpEnable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string gopherEnable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string httpEnable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string httpsEnable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string rtspEnable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string socksEnable;

        /// <summary>
        /// ExceptionsList is a non-generic ArrayList, so it accepts items of any type, readers must
        /// cast each element, and a cast to the wrong type throws InvalidCastException. It is a
        /// public field, so any caller can replace it or set it to null.
        /// </summary>
        public ArrayList ExceptionsList = new ArrayList();

        public string ConfigurationMethod
        {
            get
            {
                return configurationMethod;
            }
            set
            {
                configurationMethod = value;
            }
        }

        public string ExcludeSimpleHostnames
        {
            get
            {
                return excludeSimpleHostnames;
            }
            set
            {
                excludeSimpleHostnames = value;
            }
        }

        /// <summary>
        /// FTPPassive is separate from FTPEnable; neither reads the other, so one may be set
        /// without the other.
        /// </summary>
        public string FTPPassive
        {
            get
            {
                return ftpPassive;
            }
            set
            {
                ftpPassive = value;
            }
        }

        public string AutoDiscoveryEnabled
        {
            get
            {
                return autoDiscoveryEnabled;
            }
            set
            {
                autoDiscoveryEnabled = value;
            }
        }

        /// <summary>
        /// The six protocol enable flags from here down to SOCKSEnable follow the same pattern:
        /// plain text with no link to one another.
        /// </summary>
        public string FTPEnable
        {
            get
            {
                return ftpEnable;
            }
            set
            {
                ftpEnable = value;
            }
        }

        public string GopherEnable
        {
            get
            {
                return gopherEnable;
            }
            set
            {
                gopherEnable = value;
            }
        }

        public string HTTPEnable
        {
            get
            {
                return httpEnable;
            }
            set
            {
                httpEnable = value;
            }
        }

        public string HTTPSEnable
        {
            get
            {
                return httpsEnable;
            }
            set
            {
                httpsEnable = value;
            }
        }

        public string RTSPEnable
        {
            get
            {
                return rtspEnable;
            }
            set
            {
                rtspEnable = value;
            }
        }

        public string SOCKSEnable
        {
            get
            {
                return socksEnable;
            }
            set
            {
                socksEnable = value;
            }
        }
    }
}
