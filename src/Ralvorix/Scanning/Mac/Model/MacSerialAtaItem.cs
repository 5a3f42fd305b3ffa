/*
 * Describes one item attached to a serial ATA controller, the element type of MacSerialAta.Items:
 * model, revision, serial, capacity, queue, power, partition, SMART and medium details, all as
 * strings, plus a list of volumes. Every property is a plain get and set over a private field with
 * no parsing, defaults or checks, so each value is null until assigned and keeps its exact text.
 * Volumes is created empty and filled directly by callers, letting a reader walk from controller
 * to item to volume.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacSerialAtaItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        /// <summary>
        /// Detachable drive and removable media are two separate flags here, and setting one does
        /// not set the other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string detachableDrive;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceModel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceRevision;

        /// <summary>
        /// The serial number is stored as given, and two items with the same serial are not
        /// detected here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string deviceSerial;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string asyncNotification;

        /// <summary>
        /// NCQ and NCQDepth are independent strings, so a depth may be present while NCQ is empty
        /// or null, and no numeric range is enforced on the depth.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ncq;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string ncqDepth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string powerOff;

        /// <summary>
        /// Capacity keeps its text form, so any sums or comparisons of sizes need the caller to
        /// parse it first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string capacity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string partitionMapType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string removableMedia;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bsdName;

        /// <summary>
        /// SMART status is text, and the class attaches no meaning to particular values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string smartStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mediumType;

        /// <summary>
        /// Rotational rate is a string too, so a value that is not a number is stored without
        /// error.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string rotationalRate;

        /// <summary>
        /// Volumes starts as an empty list, not null, but as a public field any caller can replace
        /// it, including with null.
        /// </summary>
        public List<MacVolume> Volumes = new List<MacVolume>();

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

        public string DetachableDrive
        {
            get
            {
                return detachableDrive;
            }
            set
            {
                detachableDrive = value;
            }
        }

        public string DeviceModel
        {
            get
            {
                return deviceModel;
            }
            set
            {
                deviceModel = value;
            }
        }

        public string DeviceRevision
        {
            get
            {
                return deviceRevision;
            }
            set
            {
                deviceRevision = value;
            }
        }

        public string DeviceSerial
        {
            get
            {
                return deviceSerial;
            }
            set
            {
                deviceSerial = value;
            }
        }

        public string AsyncNotification
        {
            get
            {
                return asyncNotification;
            }
            set
            {
                asyncNotification = value;
            }
        }

        public string NCQ
        {
            get
            {
                return ncq;
            }
            set
            {
                ncq = value;
            }
        }

        public string NCQDepth
        {
            get
            {
                return ncqDepth;
            }
            set
            {
                ncqDepth = value;
            }
        }

        public string PowerOff
        {
            get
            {
                return powerOff;
            }
            set
            {
                powerOff = value;
            }
        }

        public string Capacity
        {
            get
            {
                return capacity;
            }
            set
            {
                capacity = value;
            }
        }

        public string PartitionMapType
        {
            get
            {
                return partitionMapType;
            }
            set
            {
                partitionMapType = value;
            }
        }

        public string RemovableMedia
        {
            get
            {
                return removableMedia;
            }
            set
            {
                removableMedia = value;
            }
        }

        /// <summary>
        /// BSDName is stored separately from Name, and neither is derived from the other.
        /// </summary>
        public string BSDName
        {
            get
            {
                return bsdName;
            }
            set
            {
                bsdName = value;
            }
        }

        public string SmartStatus
        {
            get
            {
                return smartStatus;
            }
            set
            {
                smartStatus = value;
            }
        }

        public string MediumType
        {
            get
            {
                return mediumType;
            }
            set
            {
                mediumType = value;
            }
        }

        public string RotationalRate
        {
            get
            {
                return rotationalRate;
            }
            set
            {
                rotationalRate = value;
            }
        }
    }
}
