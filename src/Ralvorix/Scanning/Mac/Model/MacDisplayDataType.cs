/*
 * Holds the text details of one device record plus the list of MacDisplay objects attached to it.
 * The scalar values are get/set properties over private fields hidden from the debugger. By
 * contrast, displays is a public field that callers add to directly.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDisplayDataType
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string revisionId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string romRevision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vendor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vram;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string model;

        /// <summary>
        /// Created with the instance, so it starts empty, not null, and callers can Add without a
        /// null check. Being a public field, it can still be replaced or set to null, and it shows
        /// in the debugger while the other fields are hidden. Nothing stops the same MacDisplay
        /// from being added twice.
        /// </summary>
        public List<MacDisplay> displays = new List<MacDisplay>();

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string DeviceID
        {
            get { return this.deviceId; }
            set { this.deviceId = value; }
        }
        /// <summary>
        /// The property is spelled Revisionid while its field is revisionId, so name-based lookups
        /// must use the property spelling.
        /// </summary>
        public string Revisionid
        {
            get { return this.revisionId; }
            set { this.revisionId = value; }
        }
        public string RomRevision
        {
            get { return this.romRevision; }
            set { this.romRevision = value; }
        }
        public string Vendor
        {
            get { return this.vendor; }
            set { this.vendor = value; }
        }
        public string Vram
        {
            get { return this.vram; }
            set { this.vram = value; }
        }
        public string Bus
        {
            get { return this.bus; }
            set { this.bus = value; }
        }
        public string DeviceType
        {
            get { return this.deviceType; }
            set { this.deviceType = value; }
        }
        public string Model
        {
            get { return this.model; }
            set { this.model = value; }
        }
    }
}
