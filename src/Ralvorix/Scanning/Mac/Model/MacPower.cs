/*
 * Combines a machine's power settings (MacPowerSettings) and battery details (MacPowerBatteryInfo)
 * with a UPS-installed value kept as text. Both nested objects are null until assigned, so readers
 * must check them before use.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacPower
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacPowerSettings settings;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacPowerBatteryInfo battery;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string upsInstalled;

		public MacPowerSettings Settings
		{
			get
			{
				return this.settings;
			}
			set
			{
				this.settings = value;
			}
		}

		public MacPowerBatteryInfo Battery
		{
			get
			{
				return this.battery;
			}
			set
			{
				this.battery = value;
			}
		}

		public string UPSInstalled
		{
			get
			{
				return this.upsInstalled;
			}
			set
			{
				this.upsInstalled = value;
			}
		}
	}
}
