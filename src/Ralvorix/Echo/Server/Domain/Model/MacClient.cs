/*
 * Client subtype whose constructor sets ClientType to the Mac operating system family.
 */
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class MacClient : Client
    {
        public MacClient()
        {
            ClientType = OperatingSystemFamily.Mac;
        }
    }
}
