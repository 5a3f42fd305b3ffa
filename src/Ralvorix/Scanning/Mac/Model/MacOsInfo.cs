/*
 * Gathers operating-system details for one machine as nine strings: system and kernel versions,
 * boot volume and mode, computer and user name, uptime, and the secure virtual memory and 64-bit
 * kernel settings. Each sits behind a property that stores and returns it unchanged. A fresh
 * instance has every value null until set.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacOsInfo
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string systemVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string kernelVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bootVolume;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bootMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string computerName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string userName;

		/// <summary>
		/// upTime is text rather than a TimeSpan, so a caller that needs a duration must parse
		/// whatever format was stored.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string upTime;

		/// <summary>
		/// These last two settings are strings rather than bools, so their values keep the source's
		/// own wording.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string secureVirtualMemory;

		/// <summary>
		/// The field name spells out the number because a C# identifier cannot begin with a digit.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sixtyFourBitKernelAndExts;

		public string SystemVersion
		{
			get
			{
				return this.systemVersion;
			}
			set
			{
				this.systemVersion = value;
			}
		}

		public string KernelVersion
		{
			get
			{
				return this.kernelVersion;
			}
			set
			{
				this.kernelVersion = value;
			}
		}

		public string BootVolume
		{
			get
			{
				return this.bootVolume;
			}
			set
			{
				this.bootVolume = value;
			}
		}

		public string BootMode
		{
			get
			{
				return this.bootMode;
			}
			set
			{
				this.bootMode = value;
			}
		}

		public string ComputerName
		{
			get
			{
				return this.computerName;
			}
			set
			{
				this.computerName = value;
			}
		}

		public string UserName
		{
			get
			{
				return this.userName;
			}
			set
			{
				this.userName = value;
			}
		}

		public string UpTime
		{
			get
			{
				return this.upTime;
			}
			set
			{
				this.upTime = value;
			}
		}

		public string SecureVirtualMemory
		{
			get
			{
				return this.secureVirtualMemory;
			}
			set
			{
				this.secureVirtualMemory = value;
			}
		}

		public string SixtyFourBitKernelAndExts
		{
			get
			{
				return this.sixtyFourBitKernelAndExts;
			}
			set
			{
				this.sixtyFourBitKernelAndExts = value;
			}
		}
	}
}
