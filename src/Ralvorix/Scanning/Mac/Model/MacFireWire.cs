/*
 * Holds a name and a maximum speed for one FireWire entry, both as text; MaxSpeed is not parsed,
 * so any rate or unit stays inside the string.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacFireWire
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string maxSpeed;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string MaxSpeed
        {
            get { return this.maxSpeed; }
            set { this.maxSpeed = value; }
        }
    }
}
