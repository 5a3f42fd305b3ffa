/*
 * Holds battery readings as nine strings (capacities, charge state, cycle count, health, installed
 * value, voltage and amperage) plus a MacBatteryModel object. Each sits behind a property that
 * stores and returns its value unchanged.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacPowerBatteryInfo
	{
		/// <summary>
		/// Capacity values are text, so a charge percentage must be derived by parsing both. With
		/// CurrentCapacity "4500" and MaxCapacity "5000", the percentage is 4500 / 5000 = 90
		/// percent.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string currentCapacity;

		/// <summary>
		/// FullyCharged, IsCharging and Installed are strings rather than bools, so their exact
		/// wording depends on whatever set them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string fullyCharged;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string isCharging;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string maxCapacity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string cycleCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string health;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string installed;

		/// <summary>
		/// Voltage and amperage are kept as text with no unit conversion.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string currentVoltage;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string currentAmperage;

		/// <summary>
		/// model is null until assigned, so callers reading details through Model must check it
		/// first.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacBatteryModel model;

		public string CurrentCapacity
		{
			get
			{
				return this.currentCapacity;
			}
			set
			{
				this.currentCapacity = value;
			}
		}

		public string FullyCharged
		{
			get
			{
				return this.fullyCharged;
			}
			set
			{
				this.fullyCharged = value;
			}
		}

		public string IsCharging
		{
			get
			{
				return this.isCharging;
			}
			set
			{
				this.isCharging = value;
			}
		}

		public string MaxCapacity
		{
			get
			{
				return this.maxCapacity;
			}
			set
			{
				this.maxCapacity = value;
			}
		}

		public string CycleCount
		{
			get
			{
				return this.cycleCount;
			}
			set
			{
				this.cycleCount = value;
			}
		}

		public string Health
		{
			get
			{
				return this.health;
			}
			set
			{
				this.health = value;
			}
		}

		public string Installed
		{
			get
			{
				return this.installed;
			}
			set
			{
				this.installed = value;
			}
		}

		public string CurrentVoltage
		{
			get
			{
				return this.currentVoltage;
			}
			set
			{
				this.currentVoltage = value;
			}
		}

		public string CurrentAmperage
		{
			get
			{
				return this.currentAmperage;
			}
			set
			{
				this.currentAmperage = value;
			}
		}

		public MacBatteryModel Model
		{
			get
			{
				return this.model;
			}
			set
			{
				this.model = value;
			}
		}
	}
}
