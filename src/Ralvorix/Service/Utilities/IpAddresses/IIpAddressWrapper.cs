/*
 * IP address queries: a nullable numeric form, plus private, loopback and link-local checks.
 */
namespace Ralvorix.Service.Utilities.IpAddresses
{
    public interface IIpAddressWrapper
    {
        long? ToNumeric();

        bool IsPrivate();

        bool IsLoopback();

        bool IsLinkLocal();
    }
}
