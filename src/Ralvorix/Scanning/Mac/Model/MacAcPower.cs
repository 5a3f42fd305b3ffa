/*
 * Holds ten text settings as a plain mutable record: each private field backs one public property
 * whose getter returns the field and whose setter overwrites it, with no parsing, validation or
 * change notification. Every value stays a string, so a caller reading a timer or a yes/no style
 * setting must convert it itself, and any field never set reads as null. A new instance comes from
 * the empty constructor and is filled by assigning properties in any order.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacAcPower
    {
        /// <summary>
        /// DebuggerBrowsable(Never) hides each backing field from debugger variable windows, so an
        /// instance shows only its properties there and the same value is not listed twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string systemSleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displaySleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displaySleepUsesDim;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string diskSleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string autoRestartOnPowerLoss;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sleepOnPowerButton;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnACChange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnLan;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnModemRing;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnClamshellOpen;

        /// <summary>
        /// Timer properties accept any string, including null or an empty string; nothing checks
        /// that the text is a number.
        /// </summary>
        public string SystemSleepTimer
        {
            get
            {
                return this.systemSleepTimer;
            }
            set
            {
                this.systemSleepTimer = value;
            }
        }

        public string DisplaySleepTimer
        {
            get
            {
                return this.displaySleepTimer;
            }
            set
            {
                this.displaySleepTimer = value;
            }
        }

        public string DisplaySleepUsesDim
        {
            get
            {
                return this.displaySleepUsesDim;
            }
            set
            {
                this.displaySleepUsesDim = value;
            }
        }

        public string DiskSleepTimer
        {
            get
            {
                return this.diskSleepTimer;
            }
            set
            {
                this.diskSleepTimer = value;
            }
        }

        public string AutoRestartOnPowerLoss
        {
            get
            {
                return this.autoRestartOnPowerLoss;
            }
            set
            {
                this.autoRestartOnPowerLoss = value;
            }
        }

        public string SleepOnPowerButton
        {
            get
            {
                return this.sleepOnPowerButton;
            }
            set
            {
                this.sleepOnPowerButton = value;
            }
        }

        /// <summary>
        /// WakeOnACChange and WakeOnClamshellOpen share names with properties of MacBatteryPower,
        /// but the two classes have no common base type, so copying between them must be done
        /// property by property.
        /// </summary>
        public string WakeOnACChange
        {
            get
            {
                return this.wakeOnACChange;
            }
            set
            {
                this.wakeOnACChange = value;
            }
        }

        public string WakeOnLan
        {
            get
            {
                return this.wakeOnLan;
            }
            set
            {
                this.wakeOnLan = value;
            }
        }

        public string WakeOnModemRing
        {
            get
            {
                return this.wakeOnModemRing;
            }
            set
            {
                this.wakeOnModemRing = value;
            }
        }

        public string WakeOnClamshellOpen
        {
            get
            {
                return this.wakeOnClamshellOpen;
            }
            set
            {
                this.wakeOnClamshellOpen = value;
            }
        }

        /// <summary>
        /// The constructor sets nothing, so all ten properties start as null until they are
        /// assigned.
        /// </summary>
        public MacAcPower() : base()
        {
        }
    }
}
