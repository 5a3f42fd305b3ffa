/*
 * IpV4 is 0 and so the default; IpV6 is 1.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Enums
{
    [ComVisible(false)]
    public enum AwsIpAddressType
    {
        IpV4 = 0,
        IpV6 = 1
    }
}
