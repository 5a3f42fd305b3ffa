/*
 * Describes one Bluetooth service as eight text properties over private fields hidden from the
 * debugger. Each getter returns its field and each setter overwrites it, with no validation, so
 * folder paths, flags and state are kept exactly as supplied.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacBluetoothService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        /// <summary>
        /// authenticationRequired is stored as text, not a bool. It is null if never set, and any
        /// other string is passed through untouched.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string authenticationRequired;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ftpRootFolder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string obexFolder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string obexHandleOther;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string obexHandlePIM;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string obexOnReceive;

        public string AuthenticationRequired
        {
            get
            {
                return this.authenticationRequired;
            }
            set
            {
                this.authenticationRequired = value;
            }
        }

        /// <summary>
        /// FTPRootFolder and OBEXFolder hold paths as plain strings, and nothing checks that the
        /// folder exists or normalises separators.
        /// </summary>
        public string FTPRootFolder
        {
            get
            {
                return this.ftpRootFolder;
            }
            set
            {
                this.ftpRootFolder = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string OBEXFolder
        {
            get
            {
                return this.obexFolder;
            }
            set
            {
                this.obexFolder = value;
            }
        }

        /// <summary>
        /// The three OBEX handling properties are independent strings, so setting one does not
        /// change the others.
        /// </summary>
        public string OBEXHandleOther
        {
            get
            {
                return this.obexHandleOther;
            }
            set
            {
                this.obexHandleOther = value;
            }
        }

        public string OBEXHandlePIM
        {
            get
            {
                return this.obexHandlePIM;
            }
            set
            {
                this.obexHandlePIM = value;
            }
        }

        public string OBEXOnReceive
        {
            get
            {
                return this.obexOnReceive;
            }
            set
            {
                this.obexOnReceive = value;
            }
        }

        /// <summary>
        /// State is declared last among the properties but maps to the state field, and property
        /// order has no effect on behaviour.
        /// </summary>
        public string State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        /// <summary>
        /// Nothing is initialised, so all eight properties start null.
        /// </summary>
        public MacBluetoothService() : base()
        {
        }
    }
}
