/*
 * Groups audio data under a name. The constructor creates three empty public lists for device,
 * format and item records, and the class also has a Name property over a hidden field.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAudio
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        /// <summary>
        /// The lists are public fields, so callers add to them directly and may also replace them,
        /// including with null.
        /// </summary>
        public List<MacAudioDevice> Devices;

        public List<MacAudioFormat> Formats;

        public List<MacAudioItem> Items;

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

        public MacAudio() : base()
        {
            List<MacAudioDevice> macAudioDevices = new List<MacAudioDevice>();
            List<MacAudioFormat> macAudioFormats = new List<MacAudioFormat>();
            List<MacAudioItem> macAudioItems = new List<MacAudioItem>();
            this.Devices = macAudioDevices;
            this.Formats = macAudioFormats;
            this.Items = macAudioItems;
        }
    }
}
