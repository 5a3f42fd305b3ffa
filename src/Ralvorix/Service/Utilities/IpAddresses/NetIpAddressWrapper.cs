/*
 * Abstract base for IP address wrappers. It keeps a non-null IPAddress for subclasses and returns
 * its standard text form from ToString. Numeric conversion and the private, loopback and
 * link-local tests are left to each address family.
 */
using System;
using System.Net;
using Ralvorix.Service.Utilities.IpAddresses;

namespace Ralvorix.Service.Utilities.IpAddresses
{
    public abstract class NetIpAddressWrapper : IIpAddressWrapper
    {
        protected readonly IPAddress _internalIp;

        protected NetIpAddressWrapper(IPAddress ip)
        {
            if (ip == null)
            {
                throw new ArgumentNullException(nameof(ip));
            }

             _internalIp = ip;
        }

        public override string ToString()
        {
            return _internalIp.ToString();
        }

        public abstract long? ToNumeric();

        public abstract bool IsPrivate();

        public abstract bool IsLoopback();
        
        public abstract bool IsLinkLocal();
    }
}
