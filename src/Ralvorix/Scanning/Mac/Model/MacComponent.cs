/*
 * Holds seven independent text values for one component record, each exposed through a get/set
 * property over a private field. No property validates, trims or parses its input, so a null stays
 * null and an empty string stays empty. A new instance starts with every value null. Nothing ties
 * the values together, so callers may fill them in any order.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacComponent
    {
        /// <summary>
        /// Each backing field is hidden from the debugger, so the variables window lists each value
        /// once, under its property, rather than twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string flags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string info;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string resourcePath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subtype;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string type;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }
        public string Info
        {
            get { return this.info; }
            set { this.info = value; }
        }
        public string Manufacturer
        {
            get { return this.manufacturer; }
            set { this.manufacturer = value; }
        }
        public string ResourcePath
        {
            get { return this.resourcePath; }
            set { this.resourcePath = value; }
        }
        public string Subtype
        {
            get { return this.subtype; }
            set { this.subtype = value; }
        }
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
    }
}
