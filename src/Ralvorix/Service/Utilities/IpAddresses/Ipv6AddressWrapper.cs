/*
 * Wraps an IPAddress that must be IPv6 and classifies it by testing its raw address bytes against
 * fixed prefixes: fc00::/7 for private, ::1 for loopback and fe80::/10 for link-local. It offers
 * no numeric form.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Ralvorix.Service.Utilities.IpAddresses
{
    public class Ipv6AddressWrapper : NetIpAddressWrapper
    {
        /// <summary>
        /// The base constructor runs first, so a null address throws ArgumentNullException there
        /// before the family check is reached.
        /// </summary>
        public Ipv6AddressWrapper(IPAddress ip) : base(ip)
        {
            if (ip.AddressFamily != AddressFamily.InterNetworkV6)
            {
                throw new ArgumentException("Not an IPv6 address", nameof(ip));
            }
        }

        /// <summary>
        /// An IPv6 address has 128 bits, which is more than a long holds, so no numeric form is
        /// returned.
        /// </summary>
        public override long? ToNumeric()
        {
            return null;
        }

        public override bool IsPrivate()
        {
            var bytes = _internalIp.GetAddressBytes();

            const int uniqueLocalNetwork = 0b11111100;

            // Clearing the lowest bit of the first byte makes 0xFC and 0xFD compare the same, so
            // the test matches fc00::/7. For example, 0xFD becomes 0xFC and counts as private,
            // while 0xFE does not.
            return (bytes[0] &= 0b11111110) == uniqueLocalNetwork;
        }

        public override bool IsLoopback()
        {
            var bytes = _internalIp.GetAddressBytes();

            // Loopback address is ::1
            for (var i = 0; i < bytes.Length - 1; i++)
            {
                if (bytes[i] != 0)
                {
                    return false;
                }
            }

            return bytes[bytes.Length - 1] == 1;
        }

        public override bool IsLinkLocal()
        {
            var bytes = _internalIp.GetAddressBytes();
            const int linkLocalFirstOctet = 254; //0b11111110;
            const int linkLocalSecondOctetMask = 192; //0b11000000;
            const int linkLocalSecondOctetSubnet = 128; //0b10000000;

            // The second byte's top two bits must be 10, so fe80 through febf match (0xBF & 0xC0 =
            // 0x80), while fec0 does not (0xC0 & 0xC0 = 0xC0).
            return (bytes[0] == linkLocalFirstOctet) && ((bytes[1] & linkLocalSecondOctetMask) == linkLocalSecondOctetSubnet);
        } 
    }
}
