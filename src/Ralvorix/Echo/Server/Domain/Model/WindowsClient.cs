/*
 * Client subtype whose constructor sets ClientType to the Windows operating system family.
 */
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class WindowsClient : Client
    {
        public WindowsClient()
        {
            ClientType = OperatingSystemFamily.Windows;
        }
    }
}
