/*
 * Holds one network interface's attributes as strings, plus lists of connected device addresses
 * and VLANs, and derives IsUplink from those addresses. IsUplink passes each entry of
 * connectedDevices to IsUnknownDeviceConnected, which reduces the address to its first three
 * colon-separated groups and rejects a fixed set of nine prefixes. The interface counts as an
 * uplink once more than three entries are accepted.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Ralvorix.Service.Utilities.Strings;

namespace Ralvorix.Service.Utilities.BaseClasses
{
	public class InterfaceInfo
	{
		public string Index { get; set; }

		public string Descr { get; set; }

		public string Name { get; set; }

		public string Alias { get; set; }

		public string Type { get; set; }

		public string MTU { get; set; }

		public string Speed { get; set; }

		public string HighSpeed { get; set; }

		public string PhysAddress { get; set; }

		public string AdminStatus { get; set; }

		public string OperStatus { get; set; }

		public string DefaultGateway { get; set; }

		public string IpAddress { get; set; }

		public string Mask { get; set; }

		public List<string> connectedDevices { get; set; }
		
		public List<string> vlans { get; set; }

		/// <summary>
		/// Returns true as soon as a fourth accepted address is seen, so at least four are needed,
		/// not three. A null list, or any exception thrown while looping, yields false.
		/// </summary>
		public bool IsUplink
		{
			get
			{
				try
				{
					if (connectedDevices == null)
					{
						return false;
					}

					var cnt = 0;
					foreach (var device in connectedDevices)
					{
						if (IsUnknownDeviceConnected(device))
						{
							cnt = cnt + 1;
							if (cnt > 3)
							{
								return true;
							}
						}
					}
				}
				catch { }


				return false;
			}
		}
        
        /// <summary>
        /// Compares the first three octets found in the first eight characters after trimming, replacing spaces with colons
        /// and upper-casing. Null or blank input counts as not unknown.
        /// </summary>
        private bool IsUnknownDeviceConnected(string mac)
        {
            if (string.IsNullOrWhiteSpace(mac)) return false;
            
            mac = mac.Trim().Replace(' ', ':');
            
            mac = MyStrings.Left(mac, 8).ToUpperInvariant();
            var octets = mac.Split(':');
            // Example: "0 1 42 aa bb cc" becomes "0:1:42:aa:bb:cc", then "0:1:42:A" after taking
            // eight characters and upper-casing, then "0:1:42" after keeping three groups. That
            // matches the list, so the result is false.
            mac = string.Join(":", octets, 0, Math.Min(3, octets.Length));
            
            return mac != "0:1:42" &&
                   mac != "0:2:B3" &&
                   mac != "0:30:96" &&
                   mac != "0:30:95" &&
                   mac != "0:E6:E8" &&
                   mac != "0:E6:E7" &&
                   mac != "0:E0:4D" &&
                   mac != "0:E0:4C" &&
                   mac != "0:D0:C9";
        }
	}
}
