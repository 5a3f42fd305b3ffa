/*
 * Records one network volume as five text values: name, auto-mount value, fsmtnonname, fstypename
 * and the mount source. Each sits behind a get/set property with no checks.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacNetworkVolume
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		/// <summary>
		/// autoMounted is kept as text rather than a bool, so whatever form the source used is
		/// stored unchanged.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string autoMounted;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string fsmtnonname;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string fstypename;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mntFromName;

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

		public string AutoMounted
		{
			get
			{
				return this.autoMounted;
			}
			set
			{
				this.autoMounted = value;
			}
		}

		public string Fsmtnonname
		{
			get
			{
				return this.fsmtnonname;
			}
			set
			{
				this.fsmtnonname = value;
			}
		}

		public string Fstypename
		{
			get
			{
				return this.fstypename;
			}
			set
			{
				this.fstypename = value;
			}
		}

		/// <summary>
		/// This property is spelled mntfromname in lower case while its field is mntFromName. Code
		/// that refers to the member by name must use this exact spelling.
		/// </summary>
		public string mntfromname
		{
			get
			{
				return this.mntFromName;
			}
			set
			{
				this.mntFromName = value;
			}
		}
	}
}
