/*
 * Carries the per-address settings for one scan as public fields: the address to ping, the ping
 * timeout, SSH and SIP ports, skip flags, the chosen ScanMethod with its description, and a MAC
 * address.
 */
using System.Web.Script.Serialization;

namespace Ralvorix.Service.Utilities.BaseClasses
{
    public class IpAddressToScan
    {
        public bool Dontping;
        public bool IPIgnoreWindows;
        public bool IPIgnoreKnownWindows;
        public string IPToPing;
        public int PingTimeOut;
        public bool NoSsh;
        public int SshPort;
        public int SipPort;
        public bool SavePingedIP;
        public ScanMethod ScanMethod;
        public string ScanMethodDescription;
        public string MacAddress;        
    }
}
