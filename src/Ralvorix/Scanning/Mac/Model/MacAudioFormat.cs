/*
 * Describes one audio format with five text properties over hidden fields and a SampleRates list
 * that the constructor creates empty. Numeric-looking values such as BitDepth, BitWidth and
 * Channels are stored as strings, so no arithmetic or range check applies until a caller parses
 * them.
 */
using System.Collections;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAudioFormat
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bitDepth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bitWidth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string channels;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mixable;

        public string BitDepth
        {
            get
            {
                return this.bitDepth;
            }
            set
            {
                this.bitDepth = value;
            }
        }

        public string BitWidth
        {
            get
            {
                return this.bitWidth;
            }
            set
            {
                this.bitWidth = value;
            }
        }

        public string Channels
        {
            get
            {
                return this.channels;
            }
            set
            {
                this.channels = value;
            }
        }

        /// <summary>
        /// Mixable is a string, not a bool, and any text, null included, is kept as set.
        /// </summary>
        public string Mixable
        {
            get
            {
                return this.mixable;
            }
            set
            {
                this.mixable = value;
            }
        }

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
        /// SampleRates is an ArrayList declared after the properties and filled by callers. Its
        /// items are untyped objects, so each must be cast when read, and the field itself can be
        /// replaced.
        /// </summary>
        public ArrayList SampleRates;

        public MacAudioFormat() : base()
        {
            ArrayList arrayLists = new ArrayList();
            this.SampleRates = arrayLists;
        }
    }
}
