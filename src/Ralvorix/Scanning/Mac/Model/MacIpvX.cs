/*
 * Describes one address family's settings for a network entry. The configuration method, interface
 * name and router are text values behind properties, and addresses and subnet masks are held in
 * two public lists.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacIpvX
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string configMethod;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string interfaceName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string router;

		/// <summary>
		/// Both lists are created empty with the object, so callers can add to them at once without
		/// a null check. Nothing here links an address to a mask by position.
		/// </summary>
		public List<string> Addresses = new List<string>();

		public List<string> SubnetMasks = new List<string>();

		public string ConfigMethod
		{
			get
			{
				return this.configMethod;
			}
			set
			{
				this.configMethod = value;
			}
		}

		public string InterfaceName
		{
			get
			{
				return this.interfaceName;
			}
			set
			{
				this.interfaceName = value;
			}
		}

		public string Router
		{
			get
			{
				return this.router;
			}
			set
			{
				this.router = value;
			}
		}
	}
}
