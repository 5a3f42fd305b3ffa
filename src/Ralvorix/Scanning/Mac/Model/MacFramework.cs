/*
 * Describes one framework with the same shape as the values it shares with MacExtension: text
 * Name, Version, Info, Location, RuntimeEnvironment and Has64BitIntelCode. It also has a DateTime
 * LastModified that reads as DateTime.MinValue until set. Each value is a get/set property over a
 * private field hidden from the debugger, and nothing is validated or parsed.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacFramework
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime lastModified;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string info;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string location;

        /// <summary>
        /// The field is named privateFlag because private is a C# keyword and cannot be an
        /// identifier without an @ prefix; the value is exposed as the property Private.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string privateFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string runtimeEnvironment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string has64BitIntelCode;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }
        public DateTime LastModified
        {
            get { return this.lastModified; }
            set { this.lastModified = value; }
        }
        public string Info
        {
            get { return this.info; }
            set { this.info = value; }
        }
        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }
        /// <summary>
        /// Private is a string, not a bool, so callers test its text, and an unset value reads as
        /// null.
        /// </summary>
        public string Private
        {
            get { return this.privateFlag; }
            set { this.privateFlag = value; }
        }
        public string RuntimeEnvironment
        {
            get { return this.runtimeEnvironment; }
            set { this.runtimeEnvironment = value; }
        }
        public string Has64BitIntelCode
        {
            get { return this.has64BitIntelCode; }
            set { this.has64BitIntelCode = value; }
        }
    }
}
