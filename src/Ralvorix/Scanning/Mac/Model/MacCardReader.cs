/*
 * Holds five identifying text values for one card reader, each a public property that reads and
 * writes a private field hidden from the debugger.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacCardReader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string productId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string revisionId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string serialNumber;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vendorId;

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

        /// <summary>
        /// ProductId, RevisionId and VendorId are strings, so formatting such as a prefix or
        /// leading zeros is kept exactly as set, and equality means text equality.
        /// </summary>
        public string ProductId
        {
            get
            {
                return this.productId;
            }
            set
            {
                this.productId = value;
            }
        }

        public string RevisionId
        {
            get
            {
                return this.revisionId;
            }
            set
            {
                this.revisionId = value;
            }
        }

        /// <summary>
        /// SerialNumber may be null or empty, because nothing requires a value.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        public string VendorId
        {
            get
            {
                return this.vendorId;
            }
            set
            {
                this.vendorId = value;
            }
        }

        /// <summary>
        /// The constructor does no work, so all five properties stay null until a caller assigns
        /// them, and no value is checked when it is assigned.
        /// </summary>
        public MacCardReader() : base()
        {
        }
    }
}
