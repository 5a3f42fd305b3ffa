/*
 * Describes one audio device with a Name property over a hidden field and a public list of
 * input/output records. The constructor starts that list empty, so adding to it on a new instance
 * needs no null check.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAudioDevice
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        public List<MacAudioDeviceIOs> InputsAndOutputs;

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

        public MacAudioDevice() : base()
        {
            List<MacAudioDeviceIOs> macAudioDeviceIOs = new List<MacAudioDeviceIOs>();
            this.InputsAndOutputs = macAudioDeviceIOs;
        }
    }
}
