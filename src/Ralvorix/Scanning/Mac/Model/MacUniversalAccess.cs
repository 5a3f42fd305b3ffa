/*
 * Records the state of nine accessibility settings read in a scan, among them CursorMag,
 * FlashScreen, MouseKeys, SlowKeys, StickyKeys, Voiceover and Zoom. Each is a string property over
 * a private field, kept as assigned, so on or off values are never turned into bools here and null
 * means only that nothing was set. The fields are hidden from the debugger so that no value shows
 * twice.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacUniversalAccess
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string cursorMag;

        /// <summary>
        /// Display holds a single string, and nothing here breaks it into parts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string display;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string flashScreen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mouseKeys;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string slowKeys;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string stickyKeys;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string voiceover;

        /// <summary>
        /// Zoom and ZoomMode are separate strings, so a mode can be stored while Zoom is unset or
        /// null, and neither is checked against the other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string zoom;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string zoomMode;

        public string CursorMag
        {
            get
            {
                return cursorMag;
            }
            set
            {
                cursorMag = value;
            }
        }

        public string Display
        {
            get
            {
                return display;
            }
            set
            {
                display = value;
            }
        }

        public string FlashScreen
        {
            get
            {
                return flashScreen;
            }
            set
            {
                flashScreen = value;
            }
        }

        public string MouseKeys
        {
            get
            {
                return mouseKeys;
            }
            set
            {
                mouseKeys = value;
            }
        }

        public string SlowKeys
        {
            get
            {
                return slowKeys;
            }
            set
            {
                slowKeys = value;
            }
        }

        public string StickyKeys
        {
            get
            {
                return stickyKeys;
            }
            set
            {
                stickyKeys = value;
            }
        }

        /// <summary>
        /// The property keeps the spelling Voiceover, matching its field, and renaming it changes
        /// the public surface that callers bind to.
        /// </summary>
        public string Voiceover
        {
            get
            {
                return voiceover;
            }
            set
            {
                voiceover = value;
            }
        }

        public string Zoom
        {
            get
            {
                return zoom;
            }
            set
            {
                zoom = value;
            }
        }

        public string ZoomMode
        {
            get
            {
                return zoomMode;
            }
            set
            {
                zoomMode = value;
            }
        }
    }
}
