/*
 * Models one network service entry. It holds text values such as name, service order, hardware,
 * BSD device name and type, plus nested objects for proxies, IPv4, IPv6, DNS, Ethernet, DHCP and
 * AppleTalk settings, each of which stays null until assigned. ToString builds a one-line summary
 * from the name and whichever of the IPv4, IPv6 and Ethernet parts are present.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ralvorix.Scanning.Mac.Model
{
	public class MacNetwork
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string serviceOrder;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string hardware;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bsdDeviceName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string type;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacProxies proxies;

		/// <summary>
		/// IPv4 and IPv6 share the MacIpvX type, so both carry an address list, a mask list, a
		/// router and a configuration method.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacIpvX ipv4;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacIpvX ipv6;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacDns dns;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacEthernet ethernet;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacDHCP dhcp;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MacAppleTalk appleTalk;

		/// <summary>
		/// This is an untyped ArrayList, created empty, that accepts items of any type. It is
		/// separate from the address lists inside IPv4 and IPv6, and ToString does not read it.
		/// </summary>
		public ArrayList IpAddresses = new ArrayList();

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

		public string ServiceOrder
		{
			get
			{
				return this.serviceOrder;
			}
			set
			{
				this.serviceOrder = value;
			}
		}

		public string Hardware
		{
			get
			{
				return this.hardware;
			}
			set
			{
				this.hardware = value;
			}
		}

		public string BSDDeviceName
		{
			get
			{
				return this.bsdDeviceName;
			}
			set
			{
				this.bsdDeviceName = value;
			}
		}

		public string Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public MacProxies Proxies
		{
			get
			{
				return this.proxies;
			}
			set
			{
				this.proxies = value;
			}
		}

		public MacIpvX IPv4
		{
			get
			{
				return this.ipv4;
			}
			set
			{
				this.ipv4 = value;
			}
		}

		public MacIpvX IPv6
		{
			get
			{
				return this.ipv6;
			}
			set
			{
				this.ipv6 = value;
			}
		}

		public MacDns Dns
		{
			get
			{
				return this.dns;
			}
			set
			{
				this.dns = value;
			}
		}

		public MacEthernet Ethernet
		{
			get
			{
				return this.ethernet;
			}
			set
			{
				this.ethernet = value;
			}
		}

		public MacDHCP Dhcp
		{
			get
			{
				return this.dhcp;
			}
			set
			{
				this.dhcp = value;
			}
		}

		public MacAppleTalk AppleTalk
		{
			get
			{
				return this.appleTalk;
			}
			set
			{
				this.appleTalk = value;
			}
		}

		/// <summary>
		/// Each section is appended only when its object is non-null, so a missing part adds
		/// nothing. The order is always name, then IPv4, then IPv6, then Ethernet.
		/// </summary>
		public override string ToString()
		{
			// string.Concat treats a null Name as empty text, so the summary still builds when no
			// name was set.
			string summary = this.Name;
			if (this.IPv4 != null)
			{
				summary = string.Concat(new object[]
				{
					summary,
					dk.azu(-1618115397),
					string.Join(dk.azu(-1618100523), this.IPv4.Addresses)
				});
			}
			if (this.IPv6 != null)
			{
				// The IPv6 part reuses the IPv4 separator but has its own label, so the two
				// address groups can be told apart in the output.
				summary = string.Concat(new object[]
				{
					summary,
					dk.azu(-1618115414),
					string.Join(dk.azu(-1618100523), this.IPv6.Addresses)
				});
			}
			if (this.Ethernet != null)
			{
				// Only the Ethernet MacAddress is appended; no other Ethernet value appears in the
				// summary.
				summary = string.Concat(new object[]
				{
					summary,
					dk.azu(-1618115431),
					this.Ethernet.MacAddress
				});
			}
			return summary;
		}
	}
}
