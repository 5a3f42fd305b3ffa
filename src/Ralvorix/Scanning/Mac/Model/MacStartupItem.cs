/*
 * Holds one startup item as six strings: name, description, location, what it provides, what it
 * requires and an order preference. Each is a plain property over a private field hidden from the
 * debugger, stored exactly as assigned with no checks.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacStartupItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string description;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string location;

        /// <summary>
        /// Provides and requires are single strings, not lists, so any split into separate names is
        /// left to the caller.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string provides;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string requires;

        /// <summary>
        /// OrderPref is text, and no comparison is defined here, so sorting items by it needs
        /// parsing or a rule chosen by the caller.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string orderPref;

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

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public string Provides
        {
            get
            {
                return provides;
            }
            set
            {
                provides = value;
            }
        }

        public string Requires
        {
            get
            {
                return requires;
            }
            set
            {
                requires = value;
            }
        }

        public string OrderPref
        {
            get
            {
                return orderPref;
            }
            set
            {
                orderPref = value;
            }
        }
    }
}
