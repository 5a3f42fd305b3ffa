/*
 * Holds an address and a media subtype as text, plus MediaOptions, an ArrayList created empty with
 * each instance. Being untyped, MediaOptions accepts any objects, so readers must cast its
 * elements.
 */
using System.Collections;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacEthernet
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string macAddress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mediaSubType;

        public ArrayList MediaOptions = new ArrayList();

        public string MacAddress
        {
            get { return this.macAddress; }
            set { this.macAddress = value; }
        }
        public string MediaSubType
        {
            get { return this.mediaSubType; }
            set { this.mediaSubType = value; }
        }
    }
}
