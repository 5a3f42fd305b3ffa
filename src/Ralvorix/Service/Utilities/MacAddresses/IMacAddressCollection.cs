using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.MacAddresses
{
    /// <summary>
    /// Ordered list of an asset's MAC addresses.
    /// </summary>
    public interface IMacAddressCollection : IEnumerable<string>
    {
        void AddLast(string obj);
        string GetFirst();
        void AddFirst(string obj);
        void Remove(string obj);
    }
}
