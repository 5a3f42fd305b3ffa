/*
 * Holds eight power-related text settings, including CurrentPowerSource, as a mutable record whose
 * properties read and write hidden private fields directly. The properties are declared in a
 * different order from the fields, which has no effect on behaviour because every property names
 * its own field. Several properties repeat names found on MacAcPower, yet the classes share no
 * base type, so code handling both must treat them separately.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacBatteryPower
    {
        /// <summary>
        /// Backing fields are hidden from the debugger; inspect the properties instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string currentPowerSource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string systemSleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displaySleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string displaySleepUsesDim;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string diskSleepTimer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string reduceBrightness;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnClamshellOpen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string wakeOnACChange;

        public string CurrentPowerSource
        {
            get
            {
                return this.currentPowerSource;
            }
            set
            {
                this.currentPowerSource = value;
            }
        }

        /// <summary>
        /// Timer values are strings and are neither parsed nor range-checked, and both an empty
        /// string and null are stored as given.
        /// </summary>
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

        /// <summary>
        /// ReduceBrightness, like the other settings, is text rather than a bool, so its meaning
        /// depends on how the caller reads the string.
        /// </summary>
        public string ReduceBrightness
        {
            get
            {
                return this.reduceBrightness;
            }
            set
            {
                this.reduceBrightness = value;
            }
        }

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
        /// No field is set here, so all eight properties start null.
        /// </summary>
        public MacBatteryPower() : base()
        {
        }
    }
}
