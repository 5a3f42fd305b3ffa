/*
 * Client subtype whose constructor sets ClientType to the Linux operating system family.
 */
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class LinuxClient : Client
    {
        public LinuxClient()
        {
            ClientType = OperatingSystemFamily.Linux;
       }
    }
}
