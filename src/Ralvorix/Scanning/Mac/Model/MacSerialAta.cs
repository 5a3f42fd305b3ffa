/*
 * Describes one serial ATA controller: identity and link speed strings plus Items, a list of
 * MacSerialAtaItem entries for what hangs off it. Items starts empty and is filled by callers
 * through the public field, and nothing here limits its size or checks for duplicates. All string
 * values are kept exactly as assigned.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacSerialAta
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vendor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string product;

        /// <summary>
        /// The negotiated link speed and the link speed are stored separately and never compared,
        /// so any gap between them is left for readers to spot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string negotiatedLinkSpeed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string linkSpeed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string description;

        /// <summary>
        /// Because Items is a public field, a caller may replace the whole list, so readers should
        /// not assume it is the same instance they saw earlier.
        /// </summary>
        public List<MacSerialAtaItem> Items = new List<MacSerialAtaItem>();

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

        public string Vendor
        {
            get
            {
                return vendor;
            }
            set
            {
                vendor = value;
            }
        }

        public string Product
        {
            get
            {
                return product;
            }
            set
            {
                product = value;
            }
        }

        public string NegotiatedLinkSpeed
        {
            get
            {
                return negotiatedLinkSpeed;
            }
            set
            {
                negotiatedLinkSpeed = value;
            }
        }

        public string LinkSpeed
        {
            get
            {
                return linkSpeed;
            }
            set
            {
                linkSpeed = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
    }
}
