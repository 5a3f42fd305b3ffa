/*
 * Describes one input or output entry with Name and PluginID text properties and an untyped
 * Controls list.
 */
using System.Collections;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAudioDeviceIOs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pluginID;

        /// <summary>
        /// Controls is a non-generic ArrayList, so it accepts objects of any type and every read
        /// returns object, which the caller must cast.
        /// </summary>
        public ArrayList Controls;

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

        public string PluginID
        {
            get
            {
                return this.pluginID;
            }
            set
            {
                this.pluginID = value;
            }
        }

        public MacAudioDeviceIOs() : base()
        {
            ArrayList arrayLists = new ArrayList();
            this.Controls = arrayLists;
        }
    }
}
