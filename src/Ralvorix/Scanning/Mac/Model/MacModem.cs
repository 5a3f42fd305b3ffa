/*
 * Holds seven text values describing a modem. Each is stored in a private field and exposed
 * through a get/set property that neither checks nor converts it. A new instance starts with every
 * value null until its property is set.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacModem
	{
		/// <summary>
		/// DebuggerBrowsable(Never) hides the backing fields from debugger views, so inspecting an
		/// instance shows only the properties.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string countryInfo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string driverInfo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string hwVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string interfaceType;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string model;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string modulation;

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string CountryInfo
		{
			get
			{
				return this.countryInfo;
			}
			set
			{
				this.countryInfo = value;
			}
		}

		public string DriverInfo
		{
			get
			{
				return this.driverInfo;
			}
			set
			{
				this.driverInfo = value;
			}
		}

		/// <summary>
		/// HwVersion and the later Model are free text with no enforced format, so any string,
		/// empty or null, is accepted.
		/// </summary>
		public string HwVersion
		{
			get
			{
				return this.hwVersion;
			}
			set
			{
				this.hwVersion = value;
			}
		}

		public string InterfaceType
		{
			get
			{
				return this.interfaceType;
			}
			set
			{
				this.interfaceType = value;
			}
		}

		public string Model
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

		public string Modulation
		{
			get
			{
				return this.modulation;
			}
			set
			{
				this.modulation = value;
			}
		}
	}
}
