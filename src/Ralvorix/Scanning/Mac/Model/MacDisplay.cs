/*
 * Describes one display as eleven text values, each a get/set property over a private field that
 * the debugger is told not to show. Instances are gathered in the displays list of
 * MacDisplayDataType, which ties a display to the device record it belongs to. BuiltIn, Main,
 * Mirror and Online are typed as strings, not bools. Code testing them therefore compares text,
 * and an unset one reads as null rather than false.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDisplay
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string builtIn;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string depth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string main;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mirror;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string online;

        /// <summary>
        /// Resolution and Depth stay as raw strings, so any numbers in them must be parsed by the
        /// reader.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string resolution;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string coreImage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displayType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string quartzExtreme;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceType;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string BuiltIn
        {
            get { return this.builtIn; }
            set { this.builtIn = value; }
        }
        public string Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }
        public string Main
        {
            get { return this.main; }
            set { this.main = value; }
        }
        public string Mirror
        {
            get { return this.mirror; }
            set { this.mirror = value; }
        }
        public string Online
        {
            get { return this.online; }
            set { this.online = value; }
        }
        public string Resolution
        {
            get { return this.resolution; }
            set { this.resolution = value; }
        }
        public string CoreImage
        {
            get { return this.coreImage; }
            set { this.coreImage = value; }
        }
        public string DisplayType
        {
            get { return this.displayType; }
            set { this.displayType = value; }
        }
        public string QuartzExtreme
        {
            get { return this.quartzExtreme; }
            set { this.quartzExtreme = value; }
        }
        /// <summary>
        /// DeviceType here is separate from MacDisplayDataType.DeviceType, so setting one does not
        /// change the other.
        /// </summary>
        public string DeviceType
        {
            get { return this.deviceType; }
            set { this.deviceType = value; }
        }
    }
}
