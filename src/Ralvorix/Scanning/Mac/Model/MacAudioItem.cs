/*
 * Holds one audio item as two text properties, Connector and Name, each reading and writing a
 * private field hidden from the debugger. The empty constructor leaves both null until they are
 * assigned.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAudioItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string connector;

        public string Connector
        {
            get
            {
                return this.connector;
            }
            set
            {
                this.connector = value;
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

        public MacAudioItem() : base()
        {
        }
    }
}
