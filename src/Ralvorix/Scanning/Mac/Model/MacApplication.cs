/*
 * Holds one application entry as six string properties and one DateTime property, each a direct
 * wrapper over a hidden private field. Strings are stored exactly as given, without trimming or
 * validation.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacApplication
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        /// <summary>
        /// installdate is a value type, so an entry whose date was never assigned holds
        /// default(DateTime), which is DateTime.MinValue, rather than null. Callers cannot tell an
        /// unset date from that value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime installdate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string info;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string location;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string runtimeEnvironment;

        /// <summary>
        /// has64BitIntelCode is kept as text rather than a bool, so whatever string was supplied is
        /// returned unchanged and must be interpreted by the reader.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string has64BitIntelCode;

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
        /// Setting Installdate copies the DateTime value in, keeping its Kind as supplied.
        /// </summary>
        public DateTime Installdate
        {
            get
            {
                return this.installdate;
            }
            set
            {
                this.installdate = value;
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        public string Info
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
            }
        }

        public string Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public string RuntimeEnvironment
        {
            get
            {
                return this.runtimeEnvironment;
            }
            set
            {
                this.runtimeEnvironment = value;
            }
        }

        public string Has64BitIntelCode
        {
            get
            {
                return this.has64BitIntelCode;
            }
            set
            {
                this.has64BitIntelCode = value;
            }
        }

        /// <summary>
        /// The empty constructor leaves the six strings null and the date at its default.
        /// </summary>
        public MacApplication() : base()
        {
        }
    }
}
