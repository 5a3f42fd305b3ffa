namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Mirrors Ralvorix.Service.Domain.Echo.ConfigItemType member for member; both must keep the
    /// same order.
    /// </summary>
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
