/*
 * Describes one extension as a name, a last-modified time and eleven further text values, each a
 * get/set property over a private field kept out of the debugger view. LastModified is the only
 * non-string value: it is a DateTime and reads as DateTime.MinValue until assigned, so an unset
 * date looks the same as that value. Valid, Authentic and Has64BitIntelCode are strings, not
 * bools, and Dependencies is one string rather than a list, so callers compare or split the text
 * themselves.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacExtension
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

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string kextVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string loadAddress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string valid;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string authentic;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string dependencies;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string integrity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string runtimeEnvironment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string has64BitIntelCode;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// Version and KextVersion are two independent strings, so setting one leaves the other as
        /// it was.
        /// </summary>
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
        public string KextVersion
        {
            get { return this.kextVersion; }
            set { this.kextVersion = value; }
        }
        /// <summary>
        /// LoadAddress is text, so any address it holds must be parsed before numeric use, and
        /// nothing here checks its format.
        /// </summary>
        public string LoadAddress
        {
            get { return this.loadAddress; }
            set { this.loadAddress = value; }
        }
        public string Valid
        {
            get { return this.valid; }
            set { this.valid = value; }
        }
        public string Authentic
        {
            get { return this.authentic; }
            set { this.authentic = value; }
        }
        public string Dependencies
        {
            get { return this.dependencies; }
            set { this.dependencies = value; }
        }
        public string Integrity
        {
            get { return this.integrity; }
            set { this.integrity = value; }
        }
        /// <summary>
        /// RuntimeEnvironment and Has64BitIntelCode also appear on MacFramework with the same
        /// string types, so code filling both classes can treat these two values alike.
        /// </summary>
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
