using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace GARTATRO
{
    /// <summary>The IPv4 addresses from a start to an end address (as numbers, both included), in dotted form.</summary>
    public class IpEnumerable : IEnumerable<string>
    {
        private readonly uint _start;
        private readonly uint _end;

        public IpEnumerable(uint start, uint end)
        {
            _start = start;
            _end = end;
        }

        public IEnumerator<string> GetEnumerator()
        {
            for (ulong ip = _start; ip <= _end; ip++)
            {
                yield return new IPAddress(new[] { (byte)(ip >> 24), (byte)(ip >> 16), (byte)(ip >> 8), (byte)ip }).ToString();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
