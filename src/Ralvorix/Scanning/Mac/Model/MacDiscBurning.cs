/*
 * Records eleven text values for one disc-burning device under names such as BurnSupport, CDWrite
 * and WriteStrategies, each a get/set property over a private field hidden from the debugger.
 * Nothing is parsed: capability values, cache size and media all stay strings, so any number
 * inside them remains text. A new instance has every property null, and properties can be set
 * independently and in any order.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDiscBurning
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string burnSupport;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string burnUnderrunProt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string cache;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string cdWrite;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string dvdWrite;

        /// <summary>
        /// Media is a single string, and this class holds no collection, so any list of media must
        /// be packed into one string by the caller.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string media;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string readDvd;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string writeStrategies;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string firmware;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string interconnect;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string BurnSupport
        {
            get { return this.burnSupport; }
            set { this.burnSupport = value; }
        }
        public string BurnUnderrunProt
        {
            get { return this.burnUnderrunProt; }
            set { this.burnUnderrunProt = value; }
        }
        public string Cache
        {
            get { return this.cache; }
            set { this.cache = value; }
        }
        /// <summary>
        /// The properties CDWrite, DVDWrite and ReadDVD differ in capitals from their fields
        /// cdWrite, dvdWrite and readDvd. Serializers or reflection-based mappers that match by
        /// name see the property spelling, not the field spelling.
        /// </summary>
        public string CDWrite
        {
            get { return this.cdWrite; }
            set { this.cdWrite = value; }
        }
        public string DVDWrite
        {
            get { return this.dvdWrite; }
            set { this.dvdWrite = value; }
        }
        public string Media
        {
            get { return this.media; }
            set { this.media = value; }
        }
        public string ReadDVD
        {
            get { return this.readDvd; }
            set { this.readDvd = value; }
        }
        public string WriteStrategies
        {
            get { return this.writeStrategies; }
            set { this.writeStrategies = value; }
        }
        public string Firmware
        {
            get { return this.firmware; }
            set { this.firmware = value; }
        }
        public string Interconnect
        {
            get { return this.interconnect; }
            set { this.interconnect = value; }
        }
    }
}
