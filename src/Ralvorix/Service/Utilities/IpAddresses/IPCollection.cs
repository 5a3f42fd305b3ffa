using System.Collections.Generic;
using System.Net;

namespace Ralvorix.Service.Utilities.IpAddresses
{
    /// <summary>
    /// Enumerates addresses as strings; the uint overload takes an IPv4 address in numeric form.
    /// </summary>
    public interface IPCollection : IEnumerable<string>
    {
        /// <summary>
        /// Checks whether given address is contained (within range) of this AddressCollection.
        /// </summary>
        /// <param name="ip">IP of address to check</param>
        /// <returns>True iff the IP was contained in this collection, false if not.</returns>
        bool In(IPAddress ip);

        /// <summary>
        /// Checks whether given address is contained (within range) of this AddressCollection.
        /// </summary>
        /// <param name="ip">IP (as ambiguously as possible) of address to check</param>
        /// <returns>True iff the IP was contained in this collection, false if not.</returns>
        bool In(string ip);

        /// <summary>
        /// Checks whether given address is contained (within range) of this AddressCollection.
        /// </summary>
        /// <param name="ip">IP (as ambiguously as possible) of address to check</param>
        /// <returns>True iff the IP was contained in this collection, false if not.</returns>
        bool In(uint ip);
    }
}
