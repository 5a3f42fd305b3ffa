/*
 * Carries the facts gathered about one preference pane as seven string properties, each a plain
 * get and set over a private field. Nothing is parsed, checked or trimmed, so whatever text the
 * filler assigns, including null or empty, is what readers get back. The backing fields are hidden
 * from the debugger, so only the properties show when an instance is inspected.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacPrefPane
    {
        /// <summary>
        /// Every backing field here carries DebuggerBrowsable Never, so the debugger lists each
        /// value once, under its property, rather than twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string supportedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string visible;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string identifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string location;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string has64BitIntelCode;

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

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        public string SupportedBy
        {
            get
            {
                return supportedBy;
            }
            set
            {
                supportedBy = value;
            }
        }

        /// <summary>
        /// Visible is text, not a bool, so callers must test its string form themselves.
        /// </summary>
        public string Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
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

        /// <summary>
        /// Like Visible, Has64BitIntelCode is stored as text and never converted to a bool here.
        /// </summary>
        public string Has64BitIntelCode
        {
            get
            {
                return has64BitIntelCode;
            }
            set
            {
                has64BitIntelCode = value;
            }
        }
    }
}
