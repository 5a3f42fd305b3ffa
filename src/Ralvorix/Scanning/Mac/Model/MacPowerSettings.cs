/*
 * Holds one scan's power settings as two parts, one for AC power and one for battery power, each
 * stored as given through a plain property with no checks.
 */
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacPowerSettings
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MacAcPower acPower;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MacBatteryPower batteryPower;

        /// <summary>
        /// Both parts stay at their type's default value until set, and the setters accept any
        /// value without checks.
        /// </summary>
        public MacAcPower ACPower
        {
            get
            {
                return acPower;
            }
            set
            {
                acPower = value;
            }
        }

        public MacBatteryPower BatteryPower
        {
            get
            {
                return batteryPower;
            }
            set
            {
                batteryPower = value;
            }
        }
    }
}
