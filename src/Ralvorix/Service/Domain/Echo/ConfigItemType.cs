/*
 * Members take the values General 0 to Url 5, in the same order as
 * Ralvorix.Echo.Server.Domain.Enum.ConfigItemType.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Echo
{
    [ComVisible(false)]
    public enum ConfigItemType
    {
        General,
        Trigger,
        RegistryKey,
        SerialKey,
        FileInfo,
        Url
    }
}
