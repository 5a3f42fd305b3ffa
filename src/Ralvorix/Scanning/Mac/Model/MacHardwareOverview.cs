/*
 * Holds one machine's hardware summary as thirteen text values. Each value sits in a private field
 * and is read or replaced through a matching public property that has no other logic. Nothing is
 * parsed, converted or checked, so every value stays exactly as the caller gave it, including null
 * or empty text. The class has no constructor of its own, so a new instance starts with all
 * thirteen values null and fills in only as properties are set, in any order.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacHardwareOverview
	{
		/// <summary>
		/// Each backing field carries DebuggerBrowsable(Never), which hides it from debugger
		/// variable views so that only the public property is listed and each value does not appear
		/// twice.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string machineName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string machineModel;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string cpuType;

		/// <summary>
		/// Counts, speeds and sizes here are kept as strings rather than numbers, so a caller that
		/// needs arithmetic must parse them first, and a value with units or other text is kept
		/// unchanged.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string nrOfCPUs;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string cpuSpeed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string l2CachePerCPU;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string memory;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string busSpeed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bootROMVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string serialNumber;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string packages;

		/// <summary>
		/// platformUUID is also plain text rather than a Guid, so its format is not checked when
		/// set.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string platformUUID;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string smcVersionSystem;

		public string MachineName
		{
			get
			{
				return this.machineName;
			}
			// Setters assign directly with no null check or trimming, so assigning null replaces
			// any earlier value.
			set
			{
				this.machineName = value;
			}
		}

		public string MachineModel
		{
			get
			{
				return this.machineModel;
			}
			set
			{
				this.machineModel = value;
			}
		}

		public string CPUType
		{
			get
			{
				return this.cpuType;
			}
			set
			{
				this.cpuType = value;
			}
		}

		public string NrOfCPUs
		{
			get
			{
				return this.nrOfCPUs;
			}
			set
			{
				this.nrOfCPUs = value;
			}
		}

		public string CPUSpeed
		{
			get
			{
				return this.cpuSpeed;
			}
			set
			{
				this.cpuSpeed = value;
			}
		}

		public string L2CachePerCPU
		{
			get
			{
				return this.l2CachePerCPU;
			}
			set
			{
				this.l2CachePerCPU = value;
			}
		}

		public string Memory
		{
			get
			{
				return this.memory;
			}
			set
			{
				this.memory = value;
			}
		}

		public string BusSpeed
		{
			get
			{
				return this.busSpeed;
			}
			set
			{
				this.busSpeed = value;
			}
		}

		public string BootROMVersion
		{
			get
			{
				return this.bootROMVersion;
			}
			set
			{
				this.bootROMVersion = value;
			}
		}

		public string SerialNumber
		{
			get
			{
				return this.serialNumber;
			}
			set
			{
				this.serialNumber = value;
			}
		}

		public string Packages
		{
			get
			{
				return this.packages;
			}
			set
			{
				this.packages = value;
			}
		}

		public string PlatformUUID
		{
			get
			{
				return this.platformUUID;
			}
			set
			{
				this.platformUUID = value;
			}
		}

		public string SMCVersionSystem
		{
			get
			{
				return this.smcVersionSystem;
			}
			set
			{
				this.smcVersionSystem = value;
			}
		}
	}
}
